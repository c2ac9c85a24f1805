// Stand-in for Windows.Foundation (event handlers, ValueSet, deferrals) and the WinRT-to-.NET extensions that 003 calls
// (AsTask, OpenStreamForReadAsync). The stand-in's asynchronous operations are plain Tasks.
namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    public sealed class Deferral
    {
        public bool Completed { get; private set; }
        public void Complete() => Completed = true;
    }
}

namespace Windows.Foundation.Collections
{
    public sealed class ValueSet : Dictionary<string, object> { }
}

namespace System
{
    public static class WindowsRuntimeSystemExtensions
    {
        public static Task<T> AsTask<T>(this Task<T> operation) => operation;
    }
}

namespace System.IO
{
    public static class WindowsRuntimeStorageExtensions
    {
        public static async Task<Stream> OpenStreamForReadAsync(this global::Windows.Storage.StorageFolder folder, string relativePath)
            => File.OpenRead((await folder.GetFileAsync(relativePath)).Path);
    }
}
