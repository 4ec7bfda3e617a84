// Stand-in for Windows.ApplicationModel and Windows.ApplicationModel.Core, which this machine
// lacks: the package is the running program, and there is no window.
using System;
using System.Reflection;
using Windows.Storage;

namespace Windows.ApplicationModel
{
    public sealed class Package
    {
        private Package()
        {
        }

        public static Package Current { get; } = new Package();

        /// <summary>The entry assembly's name.</summary>
        public string DisplayName { get; } = Assembly.GetEntryAssembly()?.GetName().Name ?? "unknown";

        /// <summary>The program's base folder, where its TaldeviaConfig.xml lies.</summary>
        public StorageFolder InstalledLocation { get; } = new StorageFolder(AppContext.BaseDirectory);
    }
}

namespace Windows.ApplicationModel.Core
{
    public static class CoreApplication
    {
        public static CoreApplicationView MainView
        {
            get { throw new InvalidOperationException("There is no main view: this process has no window."); }
        }
    }

    public sealed class CoreApplicationView
    {
        public global::Windows.UI.Core.CoreWindow CoreWindow { get; }
    }
}
