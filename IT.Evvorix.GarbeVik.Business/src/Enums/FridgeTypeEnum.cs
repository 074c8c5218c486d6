/*
 * Fridge kind stored per device; Unknown is zero, so it is the default value.
 */
namespace IT.Evvorix.GarbeVik.Business.Enums
{
    public enum FridgeTypeEnum
    {
        Unknown,
        Bronze,
        Gold,
    }
}
