/*
 * Describes, as an attribute, the metric and imperial units and decimal places for an edited
 * value. It builds from them a bracketed unit suffix and a DORROTRAEditConverter. Both properties
 * read the static UnitConverter.UnitSystem on every get, so switching the unit system changes
 * their later results without building a new attribute. ValuePer decides whether plain units or
 * rate units are used.
 */
using System;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
    [Serializable]
    class DORROTRAEditorAttribute : Attribute
    {
        public UnitType Value = UnitType.Millimeter;
        public UnitType Imperial = UnitType.Inch;
        /// <summary>
        /// ValuePer equal to UnitType.None selects a plain unit; any other value selects a rate
        /// unit such as Value/ValuePer.
        /// </summary>
        public UnitType ValuePer;
        /// <summary>
        /// Read only when ValuePer is not None and the unit system is not Metric; it forms the
        /// denominator of the imperial rate unit.
        /// </summary>
        public UnitType ImperialPer;

        /// <summary>
        /// Decimal places passed to the converter: DecMetric under Metric, DecImperial otherwise.
        /// </summary>
        public int DecMetric = 3;
        public int DecImperial = 4;

        public DORROTRAEditorAttribute()
        {
            
        }

        public DORROTRAEditorAttribute(UnitType Value, UnitType Imperial, int DecMetric, int DecImperial)
        {
            this.Value = Value;
            this.Imperial = Imperial;
            this.DecMetric = DecMetric;
            this.DecImperial = DecImperial;
        }
        /// <summary>
        /// Rate form: for example, Value over ValuePer under Metric, and Imperial over ImperialPer
        /// otherwise.
        /// </summary>
        public DORROTRAEditorAttribute(UnitType Value, UnitType ValuePer, UnitType Imperial, UnitType ImperialPer, int DecMetric, int DecImperial)
        {
            this.Value = Value;
            this.ValuePer = ValuePer;
            this.Imperial = Imperial;
            this.ImperialPer = ImperialPer;
            this.DecMetric = DecMetric;
            this.DecImperial = DecImperial;
        }

        public string Unit
        {
            get
            {
                string Unit = "";
                if (ValuePer == UnitType.None)
                {
                    Unit = (UnitConverter.UnitSystem == UnitSystem.Metric) ? UnitConverter.GetLogic(Value).Symbol : UnitConverter.GetLogic(Imperial).Symbol;
                }
                else if (UnitConverter.UnitSystem == UnitSystem.Metric)
                {
                    // A rate joins the two symbols with a slash, so symbols a and b give "a/b".
                    Unit = UnitConverter.GetLogic(Value).Symbol + "/" +  UnitConverter.GetLogic(ValuePer).Symbol;
                }
                else
                {
                    Unit = UnitConverter.GetLogic(Imperial).Symbol + "/" +  UnitConverter.GetLogic(ImperialPer).Symbol;
                }

                // An empty symbol gives no suffix at all, rather than empty brackets.
                if (Unit != "")
                {
                    return " [" + Unit +"]";
                }

                return "";
            }
        }

        public DORROTRAEditConverter Converter
        {
            get
            {
                if (ValuePer == UnitType.None)
                {
                    if (UnitConverter.UnitSystem == UnitSystem.Metric)
                    {
                        // Under Metric, Value is passed as both unit arguments.
                        return new DORROTRAEditConverter(Value, Value, DecMetric);
                    }
                    else
                    {
                        // The first argument stays Value in either system; only the second
                        // argument and the decimals follow the unit system.
                        return new DORROTRAEditConverter(Value, Imperial, DecImperial);
                    }
                }

                if (UnitConverter.UnitSystem == UnitSystem.Metric)
                {
                    return new DORROTRAEditConverter(Value, ValuePer, Value, ValuePer, DecMetric);
                }
                else
                {
                    // As for plain units, the first pair stays Value and ValuePer, and only the
                    // second pair becomes imperial.
                    return new DORROTRAEditConverter(Value, ValuePer, Imperial, ImperialPer, DecImperial);
                }
            }
        }
    }
}
