// Stand-in for AutoCAD's ribbon: its tabs, their panels and the panels' buttons, each button with the
// command it runs, its texts and bitmaps. AutoCAD can't run here; the console host prints it.
using System.Collections.Generic;
using System.Drawing;

namespace Autodesk.AutoCAD.Ribbon
{
    public static class RibbonBar
    {
        public static List<RibbonTab> Tabs { get; } = new List<RibbonTab>();
    }

    public class RibbonTab
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public List<RibbonPanel> Panels { get; } = new List<RibbonPanel>();
    }

    public class RibbonPanel
    {
        public string Title { get; set; }
        public List<RibbonButton> Buttons { get; } = new List<RibbonButton>();
    }

    public class RibbonButton
    {
        /// <summary>
        /// The command name that a click on the button runs.
        /// </summary>
        public string Command { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
        public string ToolTip { get; set; }
        public Bitmap LargeImage { get; set; }
        public Bitmap Image { get; set; }
        public Bitmap ToolTipImage { get; set; }
    }
}
