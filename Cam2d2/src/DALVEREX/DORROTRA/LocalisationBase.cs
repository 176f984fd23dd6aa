/*
 * Delegate shapes for unit conversion, decimal count and unit system lookups.
 */
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    public delegate double UnitConvertDelegate(double val);
    public delegate int UnitDecimalsDelegate();
    public delegate UnitSystem UnitSystemDelegate();
}
