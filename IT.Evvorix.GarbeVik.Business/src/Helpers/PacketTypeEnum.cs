/*
 * Kinds of packet, numbered 1 to 3, with 0 for an unrecognised one.
 */
namespace IT.Evvorix.GarbeVik.Business.Helpers
{
    public enum PacketTypeEnum
    {
        Unknown = 0x00,
        Realtime = 0x01,
        History = 0x02,
        Command = 0x03,
    }
}
