/*
 * Kinematic description modes; Not5Axis is 0 and the default.
 */
namespace Cam2d2.PostProcess
{
	public enum KinematicDescription
	{
		Not5Axis,
		ByMotorAxis,
		CuttingDirectionAndCuttingAngle,
		JetDirectionAndCuttingAngle
	}
}
