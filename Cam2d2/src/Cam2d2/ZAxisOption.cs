namespace Cam2d2
{
	/// <summary>
	/// How the Z axis is run, the values Machine2.ZAxisOption gives: fixed 0, CNC controlled 1,
	/// height sensor 2, by measuring 3. The laser beam well is a way of measuring, tested only
	/// together with ZMeasure, so it has the measuring value.
	/// </summary>
	public enum ZAxisOption
	{
		FixedZAxis,
		CNCControlled,
		HeightSensor,
		ByMeasuring,
		ArgosLaserBeamWell = ByMeasuring
	}
}
