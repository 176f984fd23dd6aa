/*
 * Two unit systems; Metric is zero, so it is the default value.
 */
namespace DALVEREX.DORROTRA
{    
    public enum UnitSystem {Metric,USInch }
}
