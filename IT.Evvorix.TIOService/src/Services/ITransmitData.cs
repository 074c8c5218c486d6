/*
 * Pull-style chunker: Set loads a buffer, then GetNextChunk is called while HasDataToSend to take
 * one chunk at a time.
 */
namespace IT.Evvorix.TIOService.Services
{
    public interface ITransmitData
    {
        byte RemoteCharacteristicSize
        {
            get;
            set;
        }

        void Set(byte[] data);
        byte[] GetNextChunk();

        bool HasDataToSend
        {
            get;
        }

        int BytesLeft
        {
            get;
        }
    }
}
