/*
 * Reads and writes preferences by string key, as strings or typed values; only the string setter
 * takes a sharedName.
 */
namespace Alvono.Forms.Interfaces
{
    public interface ILocalPreferences
    {
        string Get(string key);
        void Set(string key, string value, string sharedName = null);
        T Get<T>(string key);
        void Set<T>(string key, T value);
    }
}
