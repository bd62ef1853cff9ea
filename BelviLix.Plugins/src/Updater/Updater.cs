using System;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace BelviLix.Plugins.Updater
{
    /// <summary>
    /// Finds a published update of the plug-in and starts its installer. An update is published as
    /// the manifest &lt;productCode&gt;.xml in the update folder, beside its installer:
    /// &lt;update&gt;&lt;version&gt;1.2.0.0&lt;/version&gt;&lt;installer&gt;setup.msi&lt;/installer&gt;&lt;/update&gt;
    /// </summary>
    public class Updater
    {
        /// <param name="pluginFolder">Folder of the plug-in assembly.</param>
        /// <param name="productCode">Name of the manifest file.</param>
        /// <param name="pluginName">Name shown to the user.</param>
        /// <param name="updateSource">Update folder; empty: the Updates folder beside the plug-in.</param>
        /// <param name="forceUpdate">True: a published update must be installed before any command runs.</param>
        public Updater(string pluginFolder, string productCode, string pluginName, string updateSource, bool forceUpdate)
        {
            this.UpdateFolder = string.IsNullOrEmpty(updateSource) ? Path.Combine(pluginFolder, "Updates") : updateSource;
            this.ManifestFile = Path.Combine(this.UpdateFolder, productCode + ".xml");
            this.PluginName = pluginName;
            this.ForceUpdate = forceUpdate;
        }

        #region Properties
        public string UpdateFolder { get; }
        public string ManifestFile { get; }
        public string PluginName { get; }
        public bool ForceUpdate { get; }
        /// <summary>
        /// Read from the manifest by IsNewerVersionPublished.
        /// </summary>
        public Version PublishedVersion { get; private set; }
        public string InstallerFile { get; private set; }
        #endregion

        /// <summary>
        /// Reads the manifest, if there is one, and tells whether it publishes a version newer than
        /// the running one.
        /// </summary>
        public bool IsNewerVersionPublished(Version runningVersion)
        {
            if (!File.Exists(this.ManifestFile))
            {
                return false;
            }
            var manifest = new XmlDocument();
            manifest.Load(this.ManifestFile);
            this.PublishedVersion = new Version(manifest.SelectSingleNode("/update/version").InnerText.Trim());
            this.InstallerFile = Path.Combine(this.UpdateFolder, manifest.SelectSingleNode("/update/installer").InnerText.Trim());
            return this.PublishedVersion > runningVersion;
        }

        public void StartInstaller()
        {
            Process.Start(this.InstallerFile);
        }
    }
}
