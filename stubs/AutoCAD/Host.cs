// Stand-in for AutoCAD's start of a plug-in: a console host. It loads the plug-in assembly named on
// its command line, creates each IExtensionApplication in it, calls Initialize(), prints the ribbon,
// then runs each command name typed on standard input through its [CommandMethod]. QUIT or the end
// of the input calls Terminate() and ends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.Ribbon;

namespace Autodesk.AutoCAD.Runtime
{
    public static class Host
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: mono Stubs.exe <plug-in assembly>");
                return 2;
            }
            // As AutoCAD does, the plug-in's own folder serves the assemblies it depends on.
            string pluginFolder = Path.GetDirectoryName(Path.GetFullPath(args[0]));
            AppDomain.CurrentDomain.AssemblyResolve += (sender, request) =>
            {
                string file = Path.Combine(pluginFolder, new AssemblyName(request.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            Assembly plugin = Assembly.LoadFrom(args[0]);
            List<IExtensionApplication> applications = plugin.GetTypes()
                .Where(type => typeof(IExtensionApplication).IsAssignableFrom(type) && !type.IsAbstract)
                .Select(type => (IExtensionApplication)Activator.CreateInstance(type))
                .ToList();
            applications.ForEach(application => application.Initialize());
            PrintRibbon();

            Console.Write("Command: ");
            string line;
            while ((line = Console.ReadLine()) != null && !line.Trim().Equals("QUIT", StringComparison.OrdinalIgnoreCase))
            {
                if (line.Trim().Length > 0)
                {
                    RunCommand(applications, line.Trim());
                }
                Console.Write("Command: ");
            }
            Console.WriteLine();
            applications.ForEach(application => application.Terminate());
            return 0;
        }

        private static void PrintRibbon()
        {
            foreach (RibbonTab tab in RibbonBar.Tabs)
            {
                Console.WriteLine("Ribbon tab: " + tab.Title);
                foreach (RibbonPanel panel in tab.Panels)
                {
                    Console.WriteLine("  Panel: " + panel.Title);
                    panel.Buttons.ForEach(button => Console.WriteLine("    " + button.Command + "  " + button.Text));
                }
            }
        }

        /// <summary>
        /// Runs the command of that name on the application that declares it, and prints why a
        /// command failed.
        /// </summary>
        private static void RunCommand(List<IExtensionApplication> applications, string name)
        {
            foreach (IExtensionApplication application in applications)
            {
                MethodInfo command = application.GetType().GetMethods().FirstOrDefault(method =>
                    string.Equals(method.GetCustomAttribute<CommandMethodAttribute>()?.GlobalName, name, StringComparison.OrdinalIgnoreCase));
                if (command != null)
                {
                    try
                    {
                        command.Invoke(application, null);
                    }
                    catch (TargetInvocationException failure)
                    {
                        Console.WriteLine(name + " failed: " + failure.InnerException.GetType().Name + ": " + failure.InnerException.Message);
                    }
                    return;
                }
            }
            Console.WriteLine("Unknown command: " + name);
        }
    }
}
