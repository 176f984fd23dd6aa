using System;

namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Marks a field or property holding an object whose own members are saved with the settings.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class XmlObjectMemberAttribute : Attribute
	{
	}
}
