/*
 * Reads and writes text, bytes and JSON objects under a base directory, and can list files and
 * report free disk space. Every file path is built as Path.Combine(BaseDirectory, name), so a
 * rooted name replaces the base. Each write first calls CheckDirectory to create the parent
 * folders. Read and Write build on ReadString and WriteString, with Newtonsoft.Json converting
 * between objects and text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alvono.Forms.Interfaces;
using Newtonsoft.Json;

namespace Alvono.Forms.Services
{
    public class FileService : IFileService
    {
        /// <summary>
        /// With the default empty root, relative names resolve against the process's current
        /// directory.
        /// </summary>
        public FileService(string rootDirectory = "")
        {
            BaseDirectory = rootDirectory;
        }

        public Environment.SpecialFolder SpecialFolder { get; }
        public string BaseDirectory { get; }

        /// <summary>
        /// Takes a full file path and creates its parent folder; Directory.CreateDirectory also
        /// creates any missing intermediate levels.
        /// </summary>
        void CheckDirectory(string fileName)
        {
            var path = Path.GetDirectoryName(fileName);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        public string ReadString(string fileName)
        {
            var fileText = "";
            var fullPath = Path.Combine(BaseDirectory, fileName);
            // A missing file yields an empty string rather than an exception.
            if (File.Exists(fullPath))
            {
                using (var source = new FileStream(fullPath, FileMode.Open, FileAccess.Read))
                {
                    using (var sourceReader = new StreamReader(source))
                    {
                        fileText = sourceReader.ReadToEnd();
                    }
                }
            }
            return fileText;
        }

        public string WriteBytes(string fileName, byte[] content)
        {
            var fullPath = Path.Combine(BaseDirectory, fileName);
            CheckDirectory(fullPath);
            // FileMode.Create truncates an existing file, so old bytes beyond the new length do
            // not remain.
            using (var target = new FileStream(fullPath,
                FileMode.Create, FileAccess.ReadWrite))
            {
                target.Write(content, 0, content.Length);
            }
            return fullPath;
        }

        public string WriteString(string fileName, string text)
        {
            var fullPath = Path.Combine(BaseDirectory, fileName);
            CheckDirectory(fullPath);
            using (var target = new FileStream(fullPath,
                FileMode.Create, FileAccess.ReadWrite))
            {
                using (var targetWriter = new StreamWriter(target))
                {
                    // WriteLine adds a line terminator after the text, so the file holds text plus
                    // a newline; JSON written by Write still parses.
                    targetWriter.WriteLine(text);
                }
            }
            return fullPath;
        }

        public void AppendString(string fileName, string text, bool newLine)
        {
            var fullPath = Path.Combine(BaseDirectory, fileName);
            CheckDirectory(fullPath);
            // File.AppendText creates the file if it does not exist yet.
            using (StreamWriter sw = File.AppendText(fullPath))
            {
                if (newLine)
                {
                    sw.WriteLine(text);
                }
                else
                {
                    sw.Write(text);
                }
            }
        }

        public T Read<T>(string fileName)
        {
            var json = ReadString(fileName);
            // A missing or empty file gives default(T), for example null for a class or 0 for an
            // int.
            if (string.IsNullOrEmpty(json))
            {
                return default;
            }
            return JsonConvert.DeserializeObject<T>(json);
        }

        public string Write<T>(string fileName, T serializableObject)
        {
            var json = JsonConvert.SerializeObject(serializableObject);
            return WriteString(fileName, json);
        }

        public IEnumerable<FileInfo> GetFiles(string relativePath)
        {
            var result = new List<FileInfo>();
            // Directory.GetFiles returns full paths of files directly in that folder, not in
            // subfolders.
            var dir = Directory.GetFiles(Path.Combine(BaseDirectory, relativePath));
            foreach (var file in dir)
            {
                var info = new FileInfo(file);
                result.Add(info);
            }
            return result;
        }

        /// <summary>
        /// Reports the free bytes of whichever drive DriveInfo.GetDrives lists first.
        /// </summary>
        public long GetAvailableFreeSpace()
        {
            // On UNIX DotNet returns Linux fs id in Name => order is not deterministic. You need to select correctly by formats.
            return DriveInfo.GetDrives().FirstOrDefault().AvailableFreeSpace;
        }
    }
}
