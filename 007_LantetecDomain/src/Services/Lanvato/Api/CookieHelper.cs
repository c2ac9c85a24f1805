/*
 * Saves a cookie container to a file as a JSON array of cookies and rebuilds a container from such
 * a file. Reading never throws: any failure, such as a missing or unreadable file, yields an empty
 * container.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;

namespace Lantetec.Domain.Services.Lanvato.Api
{
    public static class CookieHelper
    {
        /// <summary>
        /// Full type names the binder accepts besides anything under System.Net.; matching is
        /// exact, case-sensitive string equality.
        /// </summary>
        private static readonly string[] AllowedTypes =
        {
            "System.Collections.Hashtable",
            "System.Collections.Hashtable+SyncHashtable",
            "System.Collections.ArrayList",
            "System.Collections.ArrayList+SyncArrayList",
            "System.Collections.SortedList",
            "System.Collections.SortedList+SyncSortedList",
            "System.Collections.Comparer",
            "System.Globalization.CompareInfo",
            "System.Globalization.CultureInfo",
            "System.OrdinalComparer",
            "System.OrdinalIgnoreCaseComparer",
            "System.CultureAwareComparer",
            "System.Uri",
            "System.Version",
            "System.String"
        };

        public static void WriteCookiesToDisk(string file, CookieContainer cookieJar)
        {
            // File.Create truncates an existing file, so each write replaces the whole stored jar.
            using (var stream = File.Create(file))
            {

                System.Text.Json.JsonSerializer.Serialize(stream, cookieJar.GetAllCookies()); // BinaryFormatter is gone from .NET: the cookies are kept as JSON
            }
        }

        public static CookieContainer ReadCookiesFromDisk(string file)
        {
            try
            {
                using (Stream stream = File.Open(file, FileMode.Open))
                {
                    var cookieJar = new CookieContainer();
                    // Cookies are added one by one; a file holding JSON null makes the loop throw,
                    // which ends in the catch below with an empty container.
                    foreach (var cookie in System.Text.Json.JsonSerializer.Deserialize<Cookie[]>(stream)) cookieJar.Add(cookie);
                    return cookieJar;
                }
            }
            catch (Exception e)
            {
                Console.Out.WriteLine("Problem reading cookies from disk: " + e.GetType());
                return new CookieContainer();
            }
        }

        private sealed class CookieContainerBinder : SerializationBinder
        {
            /// <summary>
            /// Returning null lets the formatter resolve the type itself; any other type name stops
            /// deserialization with a SerializationException.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName.StartsWith("System.Net.", StringComparison.Ordinal) || Array.IndexOf(AllowedTypes, typeName) >= 0)
                {
                    return null;
                }
                throw new SerializationException("Type not allowed in cookie file: " + typeName);
            }
        }
    }
}
