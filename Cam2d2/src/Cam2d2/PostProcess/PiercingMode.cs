/*
 * PointMarking is -2, Etching -1 and Blind 0, then Linear 1 through User 6.
 */
using System.ComponentModel.Design;

namespace Cam2d2.PostProcess
{
	public enum PiercingMode
	{
		PointMarking = -2,
		Etching = -1,
		Blind = 0,
		Linear = 1,
		Stationary = 2,
		Circular = 3,
		Drilling = 4,
		AirStart = 5,
		User = 6
	}
}
