/*
 * Builds storage paths inside the app's local data folder, reports the free space of that folder's
 * volume and reads image bytes shipped in the app package. Every path property derives from the
 * local folder path, and logs and order records sit in subfolders. Image loading blocks on the
 * async file API and returns null when the file cannot be found or read.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using GallaVel.UWP.DependencyServices;
using Windows.Storage;
using Windows.Storage.Streams;
using Alvono.Forms.Interfaces;

namespace GallaVel.UWP.DependencyServices
{
    public class UwpStorageService : IStorageService
    {
        #region Properties
        public string MyDocumentsPath
        {
            get
            {
                return ApplicationData.Current.LocalFolder.Path;
            }
        }

        public string LogDirectory
        {
            get
            {                
                return Path.Combine(ApplicationData.Current.LocalFolder.Path, "Logs");
            }
        }

        public string PosTicketRecordsDatabasePath
        {
            get
            {
                // This path derives from MyDocumentsPath, so changing that property also moves the
                // orders folder.
                return Path.Combine(MyDocumentsPath, "Orders");
            }
        }

        #endregion

        public string GetMyDocumentsPath(string fileName)
        {
            return Path.Combine(MyDocumentsPath, fileName);
        }

        public async Task<ulong> GetFreeSpace()
        {
            System.Collections.Generic.IDictionary<string, object> retrievedProperties = await ApplicationData.Current.LocalFolder.Properties.RetrievePropertiesAsync(new[] { "System.FreeSpace" });
            // The property value arrives as an object and is unboxed to ulong; a missing key makes
            // the indexer throw.
            return (ulong)retrievedProperties["System.FreeSpace"];
        }

        public byte[] GetImageFromAsset(string imageName, string CountryISOCode)
        {
            byte[] array = null;

            // A name with no dot gets .bmp appended, so logo becomes logo.bmp, while a.b stays as
            // it is.
            if (!imageName.Contains("."))
            {
                imageName += ".bmp";
            }

            // With code DE, logo.bmp becomes Assets\Images\DE\logo.bmp; without a code, the name
            // is resolved from the install root as given.
            if (!string.IsNullOrEmpty(CountryISOCode))
            {
                imageName = Path.Combine("Assets", "Images", CountryISOCode, imageName);
            }

            try
            {
                // Result blocks the calling thread until the lookup finishes; a missing file
                // surfaces as an exception, which the catch below swallows.
                var storageFile = Windows.ApplicationModel.Package.Current.InstalledLocation.GetFileAsync(imageName).AsTask().Result;
                var value = Windows.Storage.FileIO.ReadBufferAsync(storageFile).AsTask().Result;
                using (DataReader dataReader = DataReader.FromBuffer(value))
                {
                    // The buffer length sizes the array exactly, so ReadBytes fills it completely.
                    byte[] array2 = new byte[(int)value.Length];
                    dataReader.ReadBytes(array2);
                    array = array2;
                }
            }
            catch (Exception)
            { }
            // Null when any step failed.
            return array;
        }
    }
}
