/*
 * Holds one ribbon button's definition, set once in the constructor and read-only after.
 * CreateRibbonPanel maps it onto a RibbonButton: Title becomes Text, SmallImage becomes Image and
 * CustomerLogo becomes ToolTipImage.
 */
using System.Drawing;

namespace BelviLix.Plugins.AutoCAD.Common
{
    /// <summary>
    /// The definition of one ribbon button: the command it runs, its texts and images.
    /// </summary>
    public class RibbonCommandData
    {
        /// <summary>
        /// Each argument is stored as given, with no check for null.
        /// </summary>
        public RibbonCommandData(string command, string title, string description, string tooltip, Bitmap largeImage, Bitmap smallImage, Bitmap customerLogo)
        {
            this.Command = command;
            this.Title = title;
            this.Description = description;
            this.Tooltip = tooltip;
            this.LargeImage = largeImage;
            this.SmallImage = smallImage;
            this.CustomerLogo = customerLogo;
        }

        public string Command { get; }
        public string Title { get; }
        public string Description { get; }
        public string Tooltip { get; }
        public Bitmap LargeImage { get; }
        public Bitmap SmallImage { get; }
        public Bitmap CustomerLogo { get; }
    }
}
