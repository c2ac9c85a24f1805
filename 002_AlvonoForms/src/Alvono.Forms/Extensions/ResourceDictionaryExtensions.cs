/*
 * Helpers on ResourceDictionary: one looks a key up and returns its value, the other builds a new
 * dictionary from XAML stored as an embedded resource.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alvono.Forms.Extensions
{
    public static class ResourceDictionaryExtensions
    {
        public static object GetResourceValue(this ResourceDictionary self, string keyName)
        {
            try
            {
                var val = new object();
                // The out argument replaces the initial object, so a missing key returns what
                // TryGetValue assigns rather than that object.
                self.TryGetValue(keyName, out val);
                return val;

            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public static ResourceDictionary GetResourceDictionary(this ResourceDictionary self, string embeddedResourceName)
        {
            var rd = new ResourceDictionary();
            // This is the assembly of the method that called this one, so the resource name must
            // exist in the caller's assembly.
            var assembly = Assembly.GetCallingAssembly();
            using (Stream stream = assembly.GetManifestResourceStream(embeddedResourceName))
            using (StreamReader sr = new StreamReader(stream))
            {
                string resource = sr.ReadToEnd();
                // Self is left unchanged; the caller must merge or assign the returned dictionary.
                rd.LoadFromXaml(resource);
            }
            return rd;
        }
    }
}
