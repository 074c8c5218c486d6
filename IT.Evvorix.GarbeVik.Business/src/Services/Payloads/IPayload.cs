namespace IT.Evvorix.GarbeVik.Business.Services.Payloads
{
    /// <summary>
    /// Marks what a state decodes from the received bytes.
    /// </summary>
    public interface IPayload
    {
    }
}
