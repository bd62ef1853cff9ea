/*
 * Tests SiemensShuntApplication as AutoCAD loads it. After Initialize, the ribbon panel it adds
 * must hold one button per command method, in the order reflection lists them, and the application
 * must report its customer data and plugin version. A second test checks that CheckForUpdates
 * gives false when the manifest names the running version.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Runtime;
using Xunit;

namespace BelviLix.Plugins.AutoCAD.Siemens
{
    public class SiemensShuntApplicationTests
    {
        /// <summary>
        /// Loading as AutoCAD does it: the application is created and initialized, and each
        /// ribbon button runs one of its commands.
        /// </summary>
        [Fact]
        public void Initialize_BuildsAPanelWithAButtonForEachCommand()
        {
            var application = new SiemensShuntApplication();

            ((IExtensionApplication)application).Initialize();

            // Single fails unless exactly one tab has panels, and the panel checked is the last
            // one on that tab.
            RibbonPanel panel = RibbonBar.Tabs.Single(tab => tab.Panels.Count > 0).Panels.Last();
            // The command names are the GlobalName of each public method's CommandMethodAttribute;
            // methods without the attribute are dropped.
            string[] commands = typeof(SiemensShuntApplication).GetMethods()
                .Select(method => method.GetCustomAttribute<CommandMethodAttribute>()?.GlobalName)
                .Where(name => name != null).ToArray();
            Assert.Equal(new[] { "SIE_INSERT", "SIE_COPY", "SIE_UPDATE", "SIE_RECALC", "SIE_MIRROR", "SIE_VIEW" }, commands);
            Assert.Equal(commands, panel.Buttons.Select(button => button.Command));
            Assert.All(panel.Buttons, button => Assert.Equal(32, button.LargeImage.Width));
            Assert.Equal("BelviLix.Plugins.AutoCAD.Siemens", application.CustomerData.ApplicationName);
            Assert.Equal("Siemens BelviLix Plugin for AutoCAD", application.CustomerData.XRecordApplicationName);
            Assert.NotNull(application.CustomerData.Logo);
            Assert.Equal(new Version(1, 0, 0, 0), application.PluginVersion);
        }

        [Fact]
        public void CheckForUpdates_IsFalseWhenNoNewerVersionIsPublished()
        {
            string updateFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(updateFolder);
            File.WriteAllText(Path.Combine(updateFolder, "mcaca.xml"), "<update><version>1.0.0.0</version><installer>setup.msi</installer></update>");
            var application = new SiemensShuntApplication();

            Assert.False(application.CheckForUpdates(new Updater.Updater("", "mcaca", "Plugin", updateFolder, true)));
            Directory.Delete(updateFolder, true);
        }
    }
}
