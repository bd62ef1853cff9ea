/*
 * Tests Updater.IsNewerVersionPublished against a manifest in the Updates folder beside the
 * plug-in, and the InstallerFile path it takes from that manifest.
 */
using System;
using System.IO;
using Xunit;

namespace BelviLix.Plugins.Updater
{
    public class UpdaterTests
    {
        [Fact]
        public void IsNewerVersionPublished_ComparesTheManifestWithTheRunningVersion()
        {
            // A fresh folder name for each run, not yet created, so the first check finds no
            // manifest.
            string pluginFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var updater = new Updater(pluginFolder, "mcaca", "Plugin", "", false);

            // No manifest in the Updates folder beside the plug-in: nothing is published.
            Assert.False(updater.IsNewerVersionPublished(new Version(1, 0, 0, 0)));

            Directory.CreateDirectory(Path.Combine(pluginFolder, "Updates"));
            File.WriteAllText(Path.Combine(pluginFolder, "Updates", "mcaca.xml"), "<update><version>1.2.0.0</version><installer>setup.msi</installer></update>");

            Assert.True(updater.IsNewerVersionPublished(new Version(1, 0, 0, 0)));
            // The installer name from the manifest is joined to the Updates folder.
            Assert.Equal(Path.Combine(pluginFolder, "Updates", "setup.msi"), updater.InstallerFile);
            // Only a strictly newer manifest version counts: equal and older running versions both
            // give false.
            Assert.False(updater.IsNewerVersionPublished(new Version(1, 2, 0, 0)));
            Assert.False(updater.IsNewerVersionPublished(new Version(2, 0, 0, 0)));
            Directory.Delete(pluginFolder, true);
        }
    }
}
