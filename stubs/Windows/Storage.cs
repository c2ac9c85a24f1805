// Stand-in for Windows.Storage: the app's folders are folders of this machine, laid out as Windows lays them out
// (<app-data>/Packages/<package family name>/LocalState); the installed location is the program's own folder.
using Windows.Storage.Streams;

namespace Windows.Storage
{
    public enum CreationCollisionOption { GenerateUniqueName, ReplaceExisting, FailIfExists, OpenIfExists }

    public sealed class ApplicationData
    {
        public static ApplicationData Current { get; } = new ApplicationData();

        public StorageFolder LocalFolder => new StorageFolder(Directory.CreateDirectory(PackageFolder(Windows.ApplicationModel.Package.Current)).FullName);

        internal static string PackageFolder(Windows.ApplicationModel.Package package)
            => Path.Combine(Windows.ApplicationModel.Package.PackagesFolder, package.Id.FamilyName, "LocalState");
    }

    public static class KnownFolders
    {
        /// <summary>
        /// No documentsLibrary capability is needed here, unlike Windows, which denies access
        /// without it.
        /// </summary>
        public static StorageFolder DocumentsLibrary => new StorageFolder(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create));
        public static StorageFolder AppCaptures => new StorageFolder(Path.Combine(DocumentsLibrary.Path, "Captures"));
    }

    public sealed class StorageFolder
    {
        public StorageFolder(string path) { Path = global::System.IO.Path.GetFullPath(path); }

        public string Path { get; }
        public StorageItemContentProperties Properties => new StorageItemContentProperties(Path);

        public Task<StorageFile> GetFileAsync(string name)
        {
            var path = global::System.IO.Path.Combine(Path, name);
            return File.Exists(path) ? Task.FromResult(new StorageFile(path)) : Task.FromException<StorageFile>(new FileNotFoundException(path));
        }

        public Task<StorageFile> CreateFileAsync(string name, CreationCollisionOption option)
        {
            var path = global::System.IO.Path.Combine(Directory.CreateDirectory(Path).FullName, name);
            if (File.Exists(path) && option == CreationCollisionOption.FailIfExists) return Task.FromException<StorageFile>(new IOException($"{path} exists"));
            // With GenerateUniqueName an existing file is returned unchanged, whereas Windows
            // would create a new file under a numbered name.
            if (!File.Exists(path) || option == CreationCollisionOption.ReplaceExisting) File.WriteAllBytes(path, Array.Empty<byte>());
            return Task.FromResult(new StorageFile(path));
        }
    }

    public sealed class StorageItemContentProperties
    {
        readonly string _path;
        internal StorageItemContentProperties(string path) { _path = path; }

        /// <summary>Only System.FreeSpace: the free bytes of the drive that holds the folder.</summary>
        public Task<IDictionary<string, object>> RetrievePropertiesAsync(IEnumerable<string> names)
        {
            var values = new Dictionary<string, object>();
            if (names.Contains("System.FreeSpace")) values["System.FreeSpace"] = (ulong)new DriveInfo(Directory.CreateDirectory(_path).FullName).AvailableFreeSpace;
            return Task.FromResult<IDictionary<string, object>>(values);
        }
    }

    public sealed class StorageFile
    {
        internal StorageFile(string path) { Path = path; }

        public string Path { get; }

        /// <summary>ms-appx:/// is the program's own folder.</summary>
        public static Task<StorageFile> GetFileFromApplicationUriAsync(Uri uri)
            => Windows.ApplicationModel.Package.Current.InstalledLocation.GetFileAsync(Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
    }

    public static class FileIO
    {
        public static Task AppendTextAsync(StorageFile file, string contents) => File.AppendAllTextAsync(file.Path, contents);
        public static Task WriteBytesAsync(StorageFile file, byte[] buffer) => File.WriteAllBytesAsync(file.Path, buffer);
        public static async Task<IBuffer> ReadBufferAsync(StorageFile file) => new Streams.Buffer(await File.ReadAllBytesAsync(file.Path));
    }
}

namespace Windows.Storage.Streams
{
    public interface IBuffer
    {
        uint Length { get; }
    }

    public sealed class Buffer : IBuffer
    {
        /// <summary>
        /// Windows' Buffer is created from a capacity and has a settable Length; this one wraps the
        /// given array, and Length is that array's length.
        /// </summary>
        public Buffer(byte[] bytes) { Bytes = bytes; }
        internal byte[] Bytes { get; }
        public uint Length => (uint)Bytes.Length;
    }

    public sealed class DataReader : IDisposable
    {
        readonly byte[] _bytes;
        int _position;
        DataReader(byte[] bytes) { _bytes = bytes; }

        /// <summary>
        /// Only this stub's Buffer is accepted, and any other IBuffer fails the cast, unlike
        /// Windows, which reads from any IBuffer.
        /// </summary>
        public static DataReader FromBuffer(IBuffer buffer) => new DataReader(((Buffer)buffer).Bytes);
        public uint UnconsumedBufferLength => (uint)(_bytes.Length - _position);

        public void ReadBytes(byte[] value)
        {
            if (value.Length > UnconsumedBufferLength) throw new InvalidOperationException("The buffer holds fewer bytes.");
            Array.Copy(_bytes, _position, value, 0, value.Length);
            _position += value.Length;
        }

        public void Dispose() { }
    }
}
