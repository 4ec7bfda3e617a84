using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using PCLStorage;
using static System.StringComparison;
using FileSystem = PCLStorage.FileSystem;
using Exceptions = PCLStorage.Exceptions;
using Common = Taldevia.PCL.Common;

namespace Taldevia.PCL.Core.Utils
{
    /// <summary>This is a singleton class that provides global settings for near any library method.</summary>
    internal sealed class Settings
    {
        public Settings()
        {
            // Loading here means a missing, unparsable or wrong-version factory file makes the
            // Settings constructor throw.
            FactoryRoot = GetFactorySettingsRoot();
        }

        /// <summary>Gets the folder containing the global 'factory' Settings.xml.</summary>
        /// <value>An <see cref="IFile"/> instance representing the global 'factory' Settings.xml.</value>
        private static IFile FactorySettingsIFile => FactorySettingsIFileLazy.Value;

        private static IFolder LocalSettingsIFolder => LocalSettingsIFolderLazy.Value;

        /// <summary>Gets the XML 'root' from the global configuration XML file.</summary>
        /// <value>The result of loading the global configuration XML file.</value>
        private XElement FactoryRoot { get; }

        /// <summary>Gets the local representation of 'TaldeviaLocalSettings.xml'.</summary>
        /// <value>
        /// The loaded XML document 'TaldeviaLocalSettings.xml'.
        /// </value>
        private static XElement LocalRoot => LocalRootLazy.Value;

        /// <summary>
        /// Gets the value indicating if the settings was modified
        /// since it has been loaded (used verify if saving to disk
        /// is needed).
        /// </summary>
        public bool Modified { get; private set; }

        /// <summary>Gets a value indicating the name of the subfolder to the Local Settings folder containing TALDEVIA Local Settings</summary>
        /// <value>
        /// 'TaldeviaLocalSettings.xml' will be read/written in the 'TALDEVIA' subfolder in this subfolder if this property is set/stored;
        /// otherwise the file is read/written in the IXVEVO/TALDEVIA folder in the Local Settings folder
        /// </value>
        /// <exception cref="System.InvalidOperationException">
        /// Attempt to change LocalSettingsSubFolder after the local settings are loaded
        /// </exception>
        public static string LocalSettingsSubfolder
        {
            get
            {
                return _localSettingsSubfolder;
            }
            set
            {
                // Once the local root has been loaded, the folder path is fixed, so only a value
                // equal to the current one, ignoring case, may still be set.
                if (LocalRootLazy.IsValueCreated && !string.Equals(_localSettingsSubfolder, value, CurrentCultureIgnoreCase))
                {
                    throw new InvalidOperationException("Too late to change the subfolder. Make sure this is the first call you make");
                }
                // The new value is checked for null before it is stored.
                _localSettingsSubfolder = Common.ThrowIf.PropNull(value, nameof(LocalSettingsSubfolder));
            }
        }

        /// <summary>Gets a string setting value from the global factory configuration XML file.</summary>
        /// <param name="key">The XML element name containing the requested value.</param>
        /// <param name="defaultValue">The value to return of the XML element is not found.</param>
        /// <returns>The string setting value from the global factory configuration XML file.</returns>
        public string GetFactoryValue(string key, string defaultValue = null)
        {
            try
            {
                var setting = FactoryRoot.Element(key);
                if (setting != null)
                {
                    return setting.Value;
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Unable to get value of factory setting '{0}'", key);
                Log.Warn(ex);
                // Any failure while reading a factory value is logged and the default is returned,
                // so callers never see an exception.
                if (Debugger.IsAttached) Debugger.Break();
            }
            return defaultValue;
        }

        /// <summary>Gets a string setting value from the local configuration XML file.</summary>
        /// <param name="key">The XML element name containing the requested value.</param>
        /// <param name="defaultValue">The value to return of the XML element is not found.</param>
        /// <returns>The string setting value from the local configuration XML file.</returns>
        public string GetLocalValue(string key, string defaultValue = null)
        {
            try
            {
                // Element(key) throws for a name that is not valid XML, and that case is handled
                // by the catch below; the first use of LocalRoot also loads the file, so load
                // errors land there too.
                var setting = LocalRoot.Element(key);
                if (setting != null)
                {
                    return setting.Value;
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Unable to get value of local setting '{0}'", key);
                Log.Warn(ex);
                if (Debugger.IsAttached) Debugger.Break();
            }
            return defaultValue;
        }

        /// <summary>Gets a string setting value from the factory configuration XML file if no
        /// local value for it exists.
        /// </summary>
        /// <param name="key">The XML element name containing the requested value.</param>
        /// <param name="defaultValue">The value to return of the XML element is not found.</param>
        /// <returns>The string setting value either from the factory or local configuration XML file.</returns>
        public string GetValue(string key, string defaultValue = null)
        {
            // The local default is null on purpose, so a missing local value falls through to the
            // factory value, and defaultValue applies only when neither file has the key.
            return GetLocalValue(key) ?? GetFactoryValue(key, defaultValue);
        }

        /// <summary>Updates or adds a setting in the LOCAL config file.</summary>
        /// <param name="key">The 'key'; i.e. the XML element name of the setting.</param>
        /// <param name="value">The value to set.</param>
        /// <returns>'true' if the XML document needed to be modified; otherwise 'false'.</returns>
        public bool SetLocalValue(string key, string value)
        {
            // Only direct children of the root are searched, and the first match is the one
            // updated.
            var setting = LocalRoot.Elements().FirstOrDefault(element => element.Name == key);
            var currentValue = default(string);

            if (setting != null)
            {
                currentValue = setting.Value;
                setting.Value = value;
            }
            else
            {
                // A new element starts with a null current value, so adding a key always marks the
                // settings as modified, even when the value is empty.
                LocalRoot.Add(new XElement(key) { Value = value });
            }
            // The flag stays true after later calls that change nothing, until the settings are
            // saved; the result tells only whether this call changed the value.
            Modified |= currentValue != value;
            return currentValue != value;
        }

        /// <summary>Saves the local settings file to persistent storage.</summary>
        public void SaveLocalSettings()
        {
            // The existing file is replaced and rewritten in full from memory; .Result blocks on
            // the async PCLStorage calls.
            using (var localFileStream =
                LocalSettingsIFolder.CreateFileAsync(LocalSettingsFilename,
                CreationCollisionOption.ReplaceExisting).Result.OpenAsync(PCLStorage.FileAccess.ReadAndWrite).Result)
            {
                LocalRoot.Document.Save(localFileStream);
            }
            // The flag is cleared only after a save that did not throw.
            Modified = false;
        }

        private static XElement GetFactorySettingsRoot()
        {
            XDocument factoryDoc;
            XAttribute versionAttr;
            try
            {
                // FactorySettingsIFile is created lazily on first use here, and its own
                // FileNotFoundException falls into the catch-all below.
                factoryDoc = XDocument.Load(FactorySettingsIFile.Path);
            }
            catch (FileNotFoundException fnf)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw new FileNotFoundException("Factory settings file not found", fnf.FileName);
            }
            catch (XmlException xex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw new FileFormatException(new Uri(FactorySettingsIFile.Path), "Error parsing factory settings file", xex);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                // Any other load failure is rethrown as FileNotFoundException with only the
                // message, so the original exception is not kept.
                throw new FileNotFoundException(ex.Message);
            }

            var root = factoryDoc.Element(RootElement);
            if (root == null)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw new FileFormatException(new Uri(FactorySettingsIFile.Path), "Expected root element <TaldeviaConfig> not found in factory settings file");
            }

            versionAttr = root.Attribute(SchemaVersionAttribute);
            if (versionAttr == null)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw new FileFormatException(new Uri(FactorySettingsIFile.Path), $"Expected 'version=\"...\"' attribute on root element not found in factory settings file");
            }
            // The version must match exactly as a string, so "4" or "4.00" is rejected.
            if (versionAttr.Value != CurrentSchemaVersion)
            {
                if (Debugger.IsAttached) Debugger.Break();
                throw new FileFormatException(new Uri(FactorySettingsIFile.Path), "Factory settings version mismatch; expected: '4.0', actual: '" + versionAttr.Value + "'");
            }
            return root;
        }

        private static XElement GetLocalSettingsRoot()
        {
            XDocument localDoc;
            // When there is no local file, an empty root element with the current version is built
            // in memory; nothing is written until SaveLocalSettings is called.
            if (LocalSettingsIFolder.CheckExistsAsync(LocalSettingsFilename).Result == ExistenceCheckResult.FileExists)
            {
                var localFilePath = System.IO.Path.Combine(LocalSettingsIFolder.Path, LocalSettingsFilename);
                try
                {
                    localDoc = XDocument.Load(localFilePath);
                }
                catch (XmlException xex)
                {
                    Log.Warn("Unable to get path of local setting '{0}'", localFilePath);
                    Log.Warn(xex);
                    throw new FileFormatException(new Uri(localFilePath), "Error parsing local settings file", xex);
                }
            }
            else
            {
                var localRoot = new XElement(RootElement);
                localRoot.SetAttributeValue(SchemaVersionAttribute, CurrentSchemaVersion);
                localDoc = new XDocument(localRoot);
            }
            // The local file's version is not checked, and a file whose root has a different name
            // gives null here.
            return localDoc.Element(RootElement);
        }

        private const string CurrentSchemaVersion = "4.0";
        private const string FactorySettingsFilename = "TaldeviaConfig.xml";
        private const string LocalSettingsFilename = "TaldeviaLocalSettings.xml";
        private const string RootElement = "TaldeviaConfig";
        private const string SchemaVersionAttribute = "version";
        private static string _localSettingsSubfolder;
        private static readonly Core.Logging.LogHelper Log = new Core.Logging.LogHelper(typeof(Settings).FullName);

        private static readonly Lazy<IFile> FactorySettingsIFileLazy = new Lazy<IFile>(() =>
        {
            string physicalFolderPath = OsSpecificGlobal.Instance.GetConfigFilePath();
            IFolder folder = FileSystem.Current.GetFolderFromPathAsync(physicalFolderPath).Result;

            IFile rtn = null;
            try
            {
                // A settings file named after the executable comes first; the shared
                // TaldeviaConfig.xml is used only when it is not found.
                rtn = folder.GetFileAsync(OsSpecificGlobal.Instance.GetExecutableName() + ".TaldeviaConfig.xml").Result;
            }
            catch (AggregateException x)
            {
                #region if
                // A missing file is expected and ignored quietly; any other failure breaks into an
                // attached debugger and then still falls back.
                if (x.InnerException.GetType() != typeof(Exceptions.FileNotFoundException))
                {
                    if (Debugger.IsAttached) Debugger.Break();
                }
                #endregion
            }
            if (rtn == null)
            {
                try
                {
                    rtn = folder.GetFileAsync(FactorySettingsFilename).Result;
                }
                catch (AggregateException x)
                {
                    #region if
                    if (x.InnerException.GetType() != typeof(Exceptions.FileNotFoundException))
                    {
                        if (Debugger.IsAttached) Debugger.Break();
                    }
                    #endregion
                }
                #region if
                if (rtn == null)
                {
                    throw new FileNotFoundException($"No factory settings file found in {physicalFolderPath}");
                }
                #endregion
            }
            Log.Debug("FactorySettingsPath is '{0}'", rtn.Path);
            return rtn;
        });

        private static readonly Lazy<IFolder> LocalSettingsIFolderLazy = new Lazy<IFolder>(() =>
        {
            try
            {
                string physicalFolderPath = OsSpecificGlobal.Instance.GetLocalSettingsFolder();
                IFolder rtn = FileSystem.Current.GetFolderFromPathAsync(physicalFolderPath).Result;
                #region if
                if (rtn != null)
                {
                    // PCLStorage implmentations don't handle hidden folders. So, first let's create the
                    // the required IXVEVO folder (which is hidden on Windows) as the parent folder
                    rtn = rtn.CreateFolderAsync("IXVEVO", CreationCollisionOption.OpenIfExists).Result;
                    // The subfolder path is read here, which is why it must be set before the
                    // local settings are first loaded.
                    if (!string.IsNullOrEmpty(LocalSettingsSubfolder))
                    {
                        // Empty segments are dropped, so leading, trailing or doubled separators
                        // do not create empty folder names.
                        foreach (var subfolder in LocalSettingsSubfolder.Split(new[] { PortablePath.DirectorySeparatorChar },
                            StringSplitOptions.RemoveEmptyEntries))
                        {
                            rtn = rtn.CreateFolderAsync(subfolder, CreationCollisionOption.OpenIfExists).Result;
                        }
                    }

                    // The TALDEVIA folder is always the innermost one, under the optional subfolders.
                    rtn = rtn.CreateFolderAsync("TALDEVIA", CreationCollisionOption.OpenIfExists).Result;
                    Log.Debug("LocalSettingsPath is '{0}'", rtn.Path);
                    return rtn;
                }
                #endregion
                Log.Error("Cannot get LocalSettingsIFolderLazy. GAD='{0}'", physicalFolderPath);
                if (Debugger.IsAttached) Debugger.Break();
            }
            catch (AggregateException x)
            {
                #region if / else
                if (x.InnerException.GetType() != typeof(Exceptions.FileNotFoundException))
                {
                    if (Debugger.IsAttached) Debugger.Break();
                }
                else
                {
                    Log.Debug(x);
                }
                #endregion
                // The original exception is rethrown after logging, so the Lazy holds that
                // exception and throws it again on later accesses.
                throw;
            }
            // A null folder from the platform produces a null result, and later folder calls then
            // fail with NullReferenceException.
            return null;
        });

        /// <summary>
        /// The local XML is loaded once per process and shared by every Settings instance, because
        /// it is static.
        /// </summary>
        private static readonly Lazy<XElement> LocalRootLazy = new Lazy<XElement>(GetLocalSettingsRoot);
    }
}
