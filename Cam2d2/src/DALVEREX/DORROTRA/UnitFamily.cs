/*
 * Physical quantity families, with None as the zero default.
 */
namespace DALVEREX.DORROTRA
{
    public enum UnitFamily {None, Acceleration, Angle, Area, Density, Energy, Distance, Power, Speed, Pressure, Temperature, Volume, Mass, Time}
}
