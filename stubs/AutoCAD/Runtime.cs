// Stand-in for AutoCAD's Autodesk.AutoCAD.Runtime namespace: the command attribute, its flags and the
// interface through which AutoCAD starts a plug-in. AutoCAD can't run here; only the members this
// plug-in uses are written.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>
    /// How a command runs. Session runs it in the application context.
    /// </summary>
    [Flags]
    public enum CommandFlags
    {
        Modal = 0,
        Session = 0x200000
    }

    /// <summary>
    /// Marks a public method as the command of the given name. The console host finds commands by it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName, CommandFlags flags)
        {
            this.GlobalName = globalName;
            this.Flags = flags;
        }

        public string GlobalName { get; }
        public CommandFlags Flags { get; }
    }

    /// <summary>
    /// The class that AutoCAD creates when it loads the plug-in assembly.
    /// </summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }
}
