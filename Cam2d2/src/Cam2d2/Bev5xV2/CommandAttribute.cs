using System;

namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Marks a static method without arguments as the editor command of the given name;
	/// B3D5XV2Form.RegisterCommands finds these methods and RunCommand invokes them by name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public class CommandAttribute : Attribute
	{
		public string CommandName { get; private set; }

		public CommandAttribute(string commandName)
		{
			CommandName = commandName;
		}
	}
}
