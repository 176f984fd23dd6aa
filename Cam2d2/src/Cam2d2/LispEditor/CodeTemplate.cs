/*
 * Holds a code snippet with its function name and tooltip text, all set by the constructor.
 */
using DALVEREX;
namespace Cam2d2.LispEditor
{
	public struct CodeTemplate
	{
		public string Code;

		public string FuncName;

		public string ToolTip;

		public CodeTemplate(string code, string funcname, string tooltip)
		{
			Code = code;
			FuncName = funcname;
			ToolTip = tooltip;
		}
	}
}
