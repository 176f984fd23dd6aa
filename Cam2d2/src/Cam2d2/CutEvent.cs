using System;

namespace Cam2d2
{
    /// <summary>
    /// Names a cut event and orders events by their double parameter, e.g. Par 2.5 sorts before 10.
    /// </summary>
    public class CutEvent : IComparable
    {
        public double Par;
        public string Name;
        public CutEvent(string name)
        {
            Name = name;
            Par = 0;
        }
        public CutEvent(string name, double par)
        {
            Name = name;
            Par = par;
        }
        public override string ToString()
        {
            return Name;
        }

        public int CompareTo(object obj)
        {
            // Only another CutEvent is a valid argument.
            return Par.CompareTo((obj as CutEvent).Par);
        }
    }
}
