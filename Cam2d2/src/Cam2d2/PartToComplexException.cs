using System;

namespace Cam2d2
{
	/// <summary>
	/// Thrown by the bevel poly generator when a part's geometry is too complex to bevel.
	/// </summary>
	public class PartToComplexException : Exception
	{
		public PartToComplexException(string message)
			: base(message)
		{
		}
	}
}
