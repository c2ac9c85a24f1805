/*
 * Reads an embedded resource as a stream by file name and loads configuration from a named config
 * file.
 */
using System.IO;

namespace Lantetec.Domain.Interfaces
{
    public interface ISalePageConfig
    {
        Stream GetManifestResourceStream(string embeddedFileName);
        void LoadConfiguration(string configFileName);
    }
}
