using System;

namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Marks a field or property of the toolpath data as part of its saved settings.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class XmlMemberAttribute : Attribute
	{
	}
}
