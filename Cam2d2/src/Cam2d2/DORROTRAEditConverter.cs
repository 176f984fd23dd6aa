using System;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
    /// <summary>
    /// The unit conversion an edit field uses for a DORROTRAEditorAttribute value: the stored
    /// (metric) unit, optionally per a second unit, the unit shown, and the decimals shown.
    /// </summary>
    class DORROTRAEditConverter
    {
        public readonly UnitType Value, ValuePer, Display, DisplayPer;
        public readonly int Decimals;

        public DORROTRAEditConverter(UnitType value, UnitType display, int decimals)
            : this(value, UnitType.None, display, UnitType.None, decimals)
        {
        }

        public DORROTRAEditConverter(UnitType value, UnitType valuePer, UnitType display, UnitType displayPer, int decimals)
        {
            Value = value;
            ValuePer = valuePer;
            Display = display;
            DisplayPer = displayPer;
            Decimals = decimals;
        }
    }
}
