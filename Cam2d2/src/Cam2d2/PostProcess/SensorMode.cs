/*
 * Sensor modes; NoSensor is -1, so the default value is Sheetwise.
 */
namespace Cam2d2.PostProcess
{
	public enum SensorMode
	{
		NoSensor = -1,
		Sheetwise,
		Partwise,
		Dragging,
		Stamping
	}
}
