/*
 * Maps each UnitType to a UnitLogic holding its symbol and factor. A value is converted by taking
 * it to the base of its kind with the source unit's ToBase and out again with the target's
 * FromBase. The two Default unit types are resolved through callbacks stored in static fields;
 * these are read on every call, so they follow whatever the setter last installed, and a null
 * callback falls back to a fixed default. Kinds are told apart by the UnitType value divided by
 * 100, and compound conversion builds on the simple one.
 */
using System;
using System.Collections.Generic;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Converts values between units. The default linear and angular units, their decimals and
    /// the unit system are those of the current drawing, given by callbacks that the main window
    /// sets; without them, millimetres, degrees, 2 decimals and metric.
    /// </summary>
    public static class UnitConverter
    {
        /// <summary>
        /// Each UnitType may appear only once: a duplicate key makes Add throw during type
        /// initialization, and every later use of the class fails. Within a kind, the factor is the
        /// unit's size in the factor-1 unit, so an inch is 25.4 mm and a minute 60000 ms. Clockwise
        /// angle units carry the negated factor of their counter-clockwise twin. Only Celcius,
        /// Farenheit and Reaumur carry a third argument.
        /// </summary>
        public static readonly Dictionary<UnitType, UnitLogic> Units = new Dictionary<UnitType, UnitLogic>
        {
            { UnitType.None, new UnitLogic("", 1) },
            { UnitType.Millimeter, new UnitLogic("mm", 1) },
            { UnitType.Centimeter, new UnitLogic("cm", 10) },
            { UnitType.Decimeter, new UnitLogic("dm", 100) },
            { UnitType.Meter, new UnitLogic("m", 1000) },
            { UnitType.Inch, new UnitLogic("in", 25.4) },
            { UnitType.Foot, new UnitLogic("ft", 304.8) },
            { UnitType.MilliInch, new UnitLogic("mil", 0.0254) },
            { UnitType.Millisecond, new UnitLogic("ms", 1) },
            { UnitType.Second, new UnitLogic("s", 1000) },
            { UnitType.Minute, new UnitLogic("min", 60000) },
            { UnitType.Hour, new UnitLogic("h", 3600000) },
            { UnitType.SquareMillimeter, new UnitLogic("mm²", 1) },
            { UnitType.SquareCentimeter, new UnitLogic("cm²", 100) },
            { UnitType.SquareDecimeter, new UnitLogic("dm²", 1e4) },
            { UnitType.SquareMeter, new UnitLogic("m²", 1e6) },
            { UnitType.SquareInch, new UnitLogic("in²", 645.16) },
            { UnitType.SquareFoot, new UnitLogic("ft²", 92903.04) },
            { UnitType.SquareMilliInches, new UnitLogic("mil²", 0.00064516) },
            { UnitType.CubicMillimeter, new UnitLogic("mm³", 1) },
            { UnitType.CubicCentimeter, new UnitLogic("cm³", 1e3) },
            { UnitType.CubicDecimeter, new UnitLogic("dm³", 1e6) },
            { UnitType.CubicMeter, new UnitLogic("m³", 1e9) },
            { UnitType.CubicInch, new UnitLogic("in³", 16387.064) },
            { UnitType.CubicFoot, new UnitLogic("ft³", 28316846.592) },
            { UnitType.Liter, new UnitLogic("l", 1e6) },
            { UnitType.Gallon, new UnitLogic("gal", 3785411.784) },
            { UnitType.DegreesCCW, new UnitLogic("°", Math.PI / 180) },
            { UnitType.DegreesCW, new UnitLogic("°", -Math.PI / 180) },
            { UnitType.RadiansCCW, new UnitLogic("rad", 1) },
            { UnitType.RadiansCW, new UnitLogic("rad", -1) },
            { UnitType.GradiansCCW, new UnitLogic("gon", Math.PI / 200) },
            { UnitType.GradiansCW, new UnitLogic("gon", -Math.PI / 200) },
            { UnitType.MillimeterPerSquareSecond, new UnitLogic("mm/s²", 1) },
            { UnitType.CentimeterPerSquareSecond, new UnitLogic("cm/s²", 10) },
            { UnitType.DecimeterPerSquareSecond, new UnitLogic("dm/s²", 100) },
            { UnitType.MeterPerSquareSecond, new UnitLogic("m/s²", 1000) },
            { UnitType.InchPerSquareSecond, new UnitLogic("in/s²", 25.4) },
            { UnitType.FootPerSquareSecond, new UnitLogic("ft/s²", 304.8) },
            { UnitType.Joule, new UnitLogic("J", 1) },
            { UnitType.Calory, new UnitLogic("cal", 4.184) },
            { UnitType.WattHour, new UnitLogic("Wh", 3600) },
            { UnitType.KiloWattHour, new UnitLogic("kWh", 3.6e6) },
            { UnitType.WattSecond, new UnitLogic("Ws", 1) },
            { UnitType.NewtonMeter, new UnitLogic("Nm", 1) },
            { UnitType.Watt, new UnitLogic("W", 1) },
            { UnitType.KiloWatt, new UnitLogic("kW", 1e3) },
            { UnitType.MegaWatt, new UnitLogic("MW", 1e6) },
            { UnitType.HorsePower, new UnitLogic("hp", 745.69987158227022) },
            { UnitType.Pascal, new UnitLogic("Pa", 1) },
            { UnitType.Bar, new UnitLogic("bar", 1e5) },
            { UnitType.KiloBar, new UnitLogic("kbar", 1e8) },
            { UnitType.NewtonPerSquareMeter, new UnitLogic("N/m²", 1) },
            { UnitType.PoundsPerSquareInch, new UnitLogic("psi", 6894.757293168361) },
            { UnitType.KiloPoundsPerSquareInch, new UnitLogic("ksi", 6894757.293168361) },
            { UnitType.Kelvin, new UnitLogic("K", 1) },
            { UnitType.Celcius, new UnitLogic("°C", 1, 273.15) },
            { UnitType.Farenheit, new UnitLogic("°F", 5.0 / 9.0, 459.67) },
            { UnitType.Rankine, new UnitLogic("°R", 5.0 / 9.0) },
            { UnitType.Reaumur, new UnitLogic("°Ré", 1.25, 218.52) },
            { UnitType.KiloGram, new UnitLogic("kg", 1) },
            { UnitType.Gram, new UnitLogic("g", 0.001) },
            { UnitType.USPound, new UnitLogic("lb", 0.45359237) },
            { UnitType.Ounce, new UnitLogic("oz", 0.028349523125) },
        };

        /// <summary>
        /// Null until a setter runs; each setter replaces the previous callback, and passing null
        /// restores the built-in default.
        /// </summary>
        static UnitDecimalsDelegate angulardecimals;
        static UnitDecimalsDelegate lineardecimals;
        static UnitTypeDelegate angularunits;
        static UnitTypeDelegate linearunits;
        static UnitSystemDelegate unitsystem;

        public static void SetAngularDecimalsCallback(UnitDecimalsDelegate d) { angulardecimals = d; }
        public static void SetLinearDecimalsCallback(UnitDecimalsDelegate d) { lineardecimals = d; }
        public static void SetAngularUnitsCallback(UnitTypeDelegate d) { angularunits = d; }
        public static void SetLinearUnitsCallback(UnitTypeDelegate d) { linearunits = d; }
        public static void SetUnitSystemCallback(UnitSystemDelegate d) { unitsystem = d; }

        /// <summary>
        /// The callback is invoked on every read, not cached, so a changed drawing or setting shows
        /// at once.
        /// </summary>
        public static UnitType DefaultLinearUnits
        {
            get { return linearunits == null ? UnitType.Millimeter : linearunits(); }
        }

        public static UnitType DefaultAngularUnits
        {
            get { return angularunits == null ? UnitType.DegreesCCW : angularunits(); }
        }

        public static UnitSystem UnitSystem
        {
            get { return unitsystem == null ? UnitSystem.Metric : unitsystem(); }
        }

        /// <summary>
        /// Both decimal counts default to 2 when no callback is set.
        /// </summary>
        public static int GetLinearDecimalPlaces()
        {
            return lineardecimals == null ? 2 : lineardecimals();
        }

        public static int GetAngularDecimalPlaces()
        {
            return angulardecimals == null ? 2 : angulardecimals();
        }

        /// <summary>
        /// The default linear and angular units stand for the current ones.
        /// </summary>
        static UnitType Resolve(UnitType unit)
        {
            // Resolves one step only, so a callback must itself return a unit listed in Units, or
            // the later lookup throws KeyNotFoundException.
            if (unit == UnitType.DefaultLinearUnits)
                return DefaultLinearUnits;
            if (unit == UnitType.DefaultAngularUnits)
                return DefaultAngularUnits;
            return unit;
        }

        public static UnitLogic GetLogic(UnitType unit)
        {
            // Throws KeyNotFoundException for a UnitType missing from Units.
            return Units[Resolve(unit)];
        }

        /// <summary>
        /// A value in one unit in another of the same kind; None on either side leaves it as it
        /// is.
        /// </summary>
        public static double Convert(double value, UnitType from, UnitType to)
        {
            // Resolved before comparing, so DefaultLinearUnits and the unit it stands for count as
            // equal and return the value untouched.
            from = Resolve(from);
            to = Resolve(to);
            // Checked before the kind test, so None never throws, whatever the kind of the other
            // unit.
            if (from == to || from == UnitType.None || to == UnitType.None)
                return value;
            // Units share a kind only when their UnitType values have the same quotient by 100
            // (105 and 142 both give 1, for example). A new unit must therefore be numbered inside
            // its kind's block of a hundred.
            if ((int)from / 100 != (int)to / 100)
                throw new ArgumentException("Cannot convert " + from + " to " + to);
            return Units[to].FromBase(Units[from].ToBase(value));
        }

        /// <summary>
        /// A value per unit (e.g. mm/s) in other units of the same kinds (e.g. in/min).
        /// A value of a compound unit (per unit, as kg/m3 or mm/min) in another: from per
        /// fromper to to per toper.
        /// </summary>
        public static double Convert(double value, UnitType from, UnitType fromper, UnitType to, UnitType toper)
        {
            // The per part is converted as a single unit and divided out. For mm/s to mm/min,
            // Convert(1.0, Second, Minute) is 1/60, since a second is 1000 ms and a minute 60000
            // ms, so 1 mm/s becomes 60 mm/min. A None per unit on either side makes the divisor 1.
            return Convert(value, from, to) / Convert(1.0, fromper, toper);
        }
    }
}
