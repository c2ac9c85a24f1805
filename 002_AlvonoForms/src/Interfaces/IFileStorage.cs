using System.Threading.Tasks;
using Environment = System.Environment;

namespace Alvono.Forms.Interfaces
{
    public interface IFileStorage
    {
        /// <summary>
        /// fileName:
        /// data/data/com.xamarin.photorecipes/files/filename
        ///
        /// Read as string from file
        /// Search for file with filename parameter in... if found read and return as string
        /// data/data/com.xamarin.photorecipes/files/
        /// data/data/com.xamarin.photorecipes/
        /// 
        /// If fail, throw exception
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        Task<string> ReadAsString(string filename);
        /// <summary>
        /// Same as ReadAsString, but it looks in the given special folder.
        /// </summary>
        Task<string> ReadAsStringFromSpecialFolder(string filename, Environment.SpecialFolder specialFolder);
        /// <summary>
        /// Reads from external storage, inside folderName.
        /// </summary>
        Task<string> ReadAsStringFromExternalStorage(string filename, string folderName);

        /// <summary>
        /// Writes string to a file
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        Task<bool> WriteStringAsync(string filename, string content);

        /// <summary>
        /// Writes bytes to a file
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        Task<bool> WriteBytesAsync(string filename, byte[] content);
        /// <summary>
        /// The returned Stream is IDisposable; the caller owns it once it is returned.
        /// </summary>
        Task<System.IO.Stream> ReadAsStreamAsync(string filename, System.Environment.SpecialFolder specialFolder);
    }
}
