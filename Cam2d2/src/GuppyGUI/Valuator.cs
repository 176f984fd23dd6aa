/*
 * Maps a track bar's integer positions 0 to 1000 onto a floating-point range between Min and Max,
 * so the slider always has 1000 steps whatever the range.
 */
using System;
using System.Windows.Forms;

namespace GuppyGUI
{
    /// <summary>
    /// A slider over a range of numbers.
    /// </summary>
    public class Valuator : Widget
    {
        TrackBar bar;
        const int Steps = 1000;
        double min = 0, max = 1;

        public Valuator(CompositeWidget parent, bool vertical) : base(parent, new TrackBar { Minimum = 0, Maximum = Steps, TickStyle = TickStyle.None })
        {
            bar = (TrackBar)NativeObject;
            if (vertical)
                bar.Orientation = Orientation.Vertical;
            bar.ValueChanged += delegate { RaiseChanged(); };
        }

        /// <summary>
        /// Changing a bound keeps the current value and re-places the thumb; example: at 0.5 in
        /// 0..1 (position 500), setting Max to 2 moves the thumb to 250.
        /// </summary>
        public double Min { get { return min; } set { double v = Value; min = value; Value = v; } }
        public double Max { get { return max; } set { double v = Value; max = value; Value = v; } }

        public double Value
        {
            // Example: with Min 0 and Max 10, position 250 reads as 2.5.
            get { return min + (max - min) * bar.Value / Steps; }
            set
            {
                // An empty or inverted range maps every value to position 0; values outside the
                // range are clamped to the ends, so 12 in 0..10 gives 1000.
                double f = max > min ? (value - min) / (max - min) : 0;
                bar.Value = (int)Math.Round(Math.Max(0, Math.Min(1, f)) * Steps);
            }
        }
    }
}
