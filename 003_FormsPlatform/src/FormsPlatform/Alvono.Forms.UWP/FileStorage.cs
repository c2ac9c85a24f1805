/*
 * Provides UWP file access for the shared IFileStorage contract: it opens streams from the app's
 * local data folder, reads text from package or library files, and writes bytes into local
 * storage. The string readers go through the private ReadAsBytes, which locates the file, loads it
 * whole into memory and hands back the bytes for UTF-8 decoding. Writes and stream reads always
 * use ApplicationData.Current.LocalFolder.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using Alvono.Forms.Interfaces;

namespace Alvono.Forms.UWP
{
    public class FileStorage : IFileStorage
    {
        /// <summary>
        /// Only ApplicationData maps to a folder, the app's local folder. Any other special folder,
        /// or any exception while opening (for example a missing file), returns null instead of
        /// throwing.
        /// </summary>
        public async Task<Stream> ReadAsStreamAsync(string filename, Environment.SpecialFolder specialFolder)
        {
            try
            {
                StorageFolder folder = null;
                if (specialFolder == Environment.SpecialFolder.ApplicationData)
                {
                    folder = Windows.Storage.ApplicationData.Current.LocalFolder;
                }
                else
                {
                    return null;
                }

                // The caller owns the returned stream and must dispose it.
                var stream = await folder.OpenStreamForReadAsync(filename);
                return stream;
            }
            catch(Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// No folder is passed, so the file is read from the app package through an ms-appx URI,
        /// not from local storage.
        /// </summary>
        public async Task<string> ReadAsString(string filename)
        {
            var buffer = await this.ReadAsBytes(filename);
            return Encoding.UTF8.GetString(ByteHelper.CleanByteOrderMark(buffer));
        }

        public Task<string> ReadAsStringFromExternalStorage(string filename, string folderName)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Blocks the calling thread until the asynchronous read finishes. The path is treated as a
        /// package-relative name, the same way ReadAsString treats it.
        /// </summary>
        public string ReadAsStringFromFolder(string path)
        {
            var buffer = ReadAsBytes(path).GetAwaiter().GetResult();
            return Encoding.UTF8.GetString(ByteHelper.CleanByteOrderMark(buffer));
        }

        public Task<string> ReadAsStringFromSpecialFolder(string filename, Environment.SpecialFolder specialFolder)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// ReplaceExisting overwrites any earlier file of the same name. The result is true once
        /// the write completes, and failures surface as exceptions, never as false.
        /// </summary>
        public async Task<bool> WriteBytesAsync(string filename, byte[] content)
        {
            var file = await Windows.Storage.ApplicationData.Current.LocalFolder.CreateFileAsync(filename, CreationCollisionOption.ReplaceExisting);
            await Windows.Storage.FileIO.WriteBytesAsync(file, content);
            return true;
        }

        Task<bool> IFileStorage.WriteStringAsync(string filename, string content)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A null or empty folder reads from the app package. Any other value resolves a known
        /// library folder and looks the file up there.
        /// </summary>
        private async Task<byte[]> ReadAsBytes(string filename, string folder = null)
        {
            // Retrieve embedded file
            StorageFile file;
            if (string.IsNullOrEmpty(folder))
            {
                file = await StorageFile.GetFileFromApplicationUriAsync(new Uri("ms-appx:///" + filename));
            }
            else
            {
                StorageFolder rootFolder;
                // "mydocuments" and any unrecognised value both resolve to DocumentsLibrary, and
                // "downloads" resolves to AppCaptures.
                switch (folder)
                {
                    case "mydocuments":
                        rootFolder = KnownFolders.DocumentsLibrary;
                        break;

                    case "downloads":
                        rootFolder = KnownFolders.AppCaptures;
                        break;
                    default:
                        rootFolder = KnownFolders.DocumentsLibrary;
                        break;
                }

                file = await rootFolder.GetFileAsync(filename);
            }

            // Read file content
            using (DataReader dataReader = DataReader.FromBuffer(await FileIO.ReadBufferAsync(file)))
            {
                // The array is sized to the whole unconsumed buffer, so a single ReadBytes call
                // copies the entire file.
                byte[] bytes = new byte[dataReader.UnconsumedBufferLength];
                dataReader.ReadBytes(bytes);

                return bytes;
            }
        }
    }
}
