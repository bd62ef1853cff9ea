namespace BelviLix.Plugins.AutoCAD.Shunt
{
    /// <summary>
    /// One pipe selection: its prompt, and what was read from the selected pipe.
    /// </summary>
    public class PipeSelectionData
    {
        public PipeSelectionData(string prompt)
        {
            this.Prompt = prompt;
        }

        public string Prompt { get; }
        public string SystemID { get; set; }
        public double Pressure { get; set; }
        public double Temperature { get; set; }
        public double Flow { get; set; }
    }
}
