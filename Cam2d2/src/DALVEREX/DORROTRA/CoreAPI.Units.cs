/*
 * Maps a length unit to the matching area unit, first turning DefaultLinearUnits into
 * UnitConverter's current default.
 */
namespace DALVEREX.DORROTRA
{
    public static partial class CoreAPI
    {
        /// <summary>
        /// The area unit of a length unit (mm gives mm², in gives in²); None for other units.
        /// </summary>
        public static UnitType CorrespondingAreaUnit(UnitType linear)
        {
            // Resolving first means DefaultLinearUnits follows the setting: with a default of Inch
            // it gives SquareInch. Units not listed give None.
            switch (UnitConverterResolve(linear))
            {
                case UnitType.Millimeter: return UnitType.SquareMillimeter;
                case UnitType.Centimeter: return UnitType.SquareCentimeter;
                case UnitType.Decimeter: return UnitType.SquareDecimeter;
                case UnitType.Meter: return UnitType.SquareMeter;
                case UnitType.Inch: return UnitType.SquareInch;
                case UnitType.Foot: return UnitType.SquareFoot;
                case UnitType.MilliInch: return UnitType.SquareMilliInches;
                default: return UnitType.None;
            }
        }

        /// <summary>
        /// Every unit except DefaultLinearUnits passes through unchanged.
        /// </summary>
        static UnitType UnitConverterResolve(UnitType unit)
        {
            return unit == UnitType.DefaultLinearUnits ? UnitConverter.DefaultLinearUnits : unit;
        }
    }
}
