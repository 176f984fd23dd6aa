namespace Cam2d2.PostProcess
{
	/// <summary>
	/// The machine's OutputUnit setting as the post-processor reads it: 0 millimetres, 1 inches;
	/// any other value (the third entry of the machine form's list) follows the drawing.
	/// </summary>
	public enum OutputUnits
	{
		Millimeters,
		Inches
	}
}
