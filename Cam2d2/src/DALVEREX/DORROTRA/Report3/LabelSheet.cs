namespace DALVEREX.DORROTRA.Report3
{
    /// <summary>
    /// A sheet of labels, in millimetres: the labels across, each label's size, the space between
    /// two labels and the page margins.
    /// </summary>
    internal class LabelSheet
    {
        public int Columns { get; set; } = 3;
        public double Width { get; set; } = 70;
        public double Height { get; set; } = 37;
        public double Space { get; set; }
        public double Left { get; set; }
        public double Right { get; set; }
        public double Top { get; set; }
        public double Bottom { get; set; }
    }
}
