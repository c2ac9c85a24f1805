namespace Lantetec.Domain.Interfaces
{
    /// <summary>
    /// The Fiskaly client of the first (deprecated) TSS version, which FiskalyService asks off UWP to find and disable
    /// a V1 TSS of this device; the platform hands in its implementation.
    /// </summary>
    public interface IFiskalyV1Client
    {
        void Init(string apiKey, string apiSecret);

        T Request<T>(string method, string path, byte[] payload);
    }
}
