/*
 * Quality form actions numbered None 0 through Clone 9.
 */
namespace Cam2d2
{
	internal enum QualityFormAction
	{
		None,
		Paint,
		Fence,
		OtherParts,
		OnPart,
		InObject,
		PaintLead,
		Holes,
		Filter,
		Clone
	}
}
