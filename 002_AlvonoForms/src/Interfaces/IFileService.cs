/*
 * File helpers under BaseDirectory: text append, read and write, object read and write by file
 * name, listing files under a relative path, and free space.
 */
using System.Collections.Generic;
using System.IO;

namespace Alvono.Forms.Interfaces
{
    public interface IFileService
    {
        string BaseDirectory { get; }
        void AppendString(string fileName, string text, bool newLine);
        IEnumerable<FileInfo> GetFiles(string relativePath);
        string ReadString(string fileName);
        string WriteString(string fileName, string text);
        T Read<T>(string fileName);
        string Write<T>(string fileName, T serializableObject);
        long GetAvailableFreeSpace();
    }
}
