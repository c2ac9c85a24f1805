namespace Lantetec.Domain.Interfaces
{
    /// <summary>Images embedded in the domain assembly by country (ImageLoaderService).</summary>
    public interface IImageLoaderService
    {
        byte[] GetImage(string imageName, string countryISOCode);
    }
}
