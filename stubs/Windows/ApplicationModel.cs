// Stand-in for Windows.ApplicationModel and Windows.Management.Deployment: the running program is the current package
// (its name and version are the entry assembly's); a package is installed when its folder exists under
// <app-data>/Packages, as on Windows. Launching an app prints it. AppServiceConnection reaches the companion apps that
// this stand-in plays (see AppServices.cs).
using System.Reflection;
using Windows.ApplicationModel.Core;
using Windows.Storage;

namespace Windows.ApplicationModel
{
    public struct PackageVersion
    {
        public ushort Major, Minor, Build, Revision;
    }

    public sealed class PackageId
    {
        public string Name { get; internal set; }
        public string FamilyName { get; internal set; }
        public PackageVersion Version { get; internal set; }
    }

    public sealed class Package
    {
        internal static string PackagesFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Packages");

        static Package _current;
        public static Package Current => _current ??= Create(Assembly.GetEntryAssembly()?.GetName() ?? new AssemblyName("app"));

        static Package Create(AssemblyName assembly)
        {
            var v = assembly.Version ?? new Version(1, 0, 0, 0);
            // The family name ends in "_local" where a Windows family name ends in the publisher
            // id.
            return new Package(assembly.Name + "_local", AppContext.BaseDirectory)
            {
                Id = { Name = assembly.Name, Version = new PackageVersion { Major = (ushort)v.Major, Minor = (ushort)v.Minor, Build = (ushort)Math.Max(0, v.Build), Revision = (ushort)Math.Max(0, v.Revision) } }
            };
        }

        internal Package(string familyName, string location)
        {
            Id = new PackageId { FamilyName = familyName, Name = familyName.Split('_')[0] };
            InstalledLocation = new StorageFolder(location);
        }

        public PackageId Id { get; }
        public StorageFolder InstalledLocation { get; }

        /// <summary>
        /// This gives exactly one entry for the package, whatever its manifest declares, while
        /// Windows returns one entry per declared application.
        /// </summary>
        public Task<IReadOnlyList<AppListEntry>> GetAppListEntriesAsync() => Task.FromResult<IReadOnlyList<AppListEntry>>(new[] { new AppListEntry(this) });
    }
}

namespace Windows.ApplicationModel.Core
{
    public sealed class AppListEntry
    {
        readonly Package _package;
        internal AppListEntry(Package package) { _package = package; }

        public Task<bool> LaunchAsync()
        {
            Console.WriteLine($"[launch] {_package.Id.FamilyName}");
            return Task.FromResult(true);
        }
    }
}

namespace Windows.Management.Deployment
{
    public sealed class PackageManager
    {
        /// <summary>The current package, or the package whose folder exists under &lt;app-data&gt;/Packages.</summary>
        public IEnumerable<Windows.ApplicationModel.Package> FindPackagesForUser(string userSecurityId, string packageFamilyName)
        {
            // userSecurityId is ignored here, while Windows reads it and takes an empty one to
            // mean the current user.
            if (packageFamilyName == Windows.ApplicationModel.Package.Current.Id.FamilyName) return new[] { Windows.ApplicationModel.Package.Current };
            var folder = Path.Combine(Windows.ApplicationModel.Package.PackagesFolder, packageFamilyName);
            return Directory.Exists(folder) ? new[] { new Windows.ApplicationModel.Package(packageFamilyName, folder) } : Array.Empty<Windows.ApplicationModel.Package>();
        }
    }
}
