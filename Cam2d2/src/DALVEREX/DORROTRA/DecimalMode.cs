/*
 * Three sources for the number of decimals: explicit places, linear units or angular units.
 */
using System.Drawing.Design;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{
    public enum DecimalMode { FromDecimalPlaces, LinearUnits, AngularUnits }
}
