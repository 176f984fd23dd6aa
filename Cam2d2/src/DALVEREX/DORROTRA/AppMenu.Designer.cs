using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace DALVEREX.DORROTRA;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[DebuggerNonUserCode]
internal class AppMenu
{
	private static ResourceManager resourceMan;

	private static CultureInfo resourceCulture;

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	internal static ResourceManager ResourceManager
	{
		get
		{
			if (resourceMan == null)
			{
				resourceMan = new ResourceManager("DALVEREX.DORROTRA.AppMenu", typeof(AppMenu).Assembly);
			}
			return resourceMan;
		}
	}

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	internal static CultureInfo Culture
	{
		get
		{
			return resourceCulture;
		}
		set
		{
			resourceCulture = value;
		}
	}

	internal static Bitmap close => (Bitmap)ResourceManager.GetObject("close", resourceCulture);

	internal static Bitmap closeall => (Bitmap)ResourceManager.GetObject("closeall", resourceCulture);

	internal static Bitmap dumpimage => (Bitmap)ResourceManager.GetObject("dumpimage", resourceCulture);

	internal static Bitmap Open => (Bitmap)ResourceManager.GetObject("Open", resourceCulture);

	internal static Bitmap Open1 => (Bitmap)ResourceManager.GetObject("Open1", resourceCulture);

	internal static Bitmap preferences => (Bitmap)ResourceManager.GetObject("preferences", resourceCulture);

	internal static Bitmap print => (Bitmap)ResourceManager.GetObject("print", resourceCulture);

	internal static Bitmap quickmenu_open => (Bitmap)ResourceManager.GetObject("quickmenu_open", resourceCulture);

	internal static Bitmap SaveAs => (Bitmap)ResourceManager.GetObject("SaveAs", resourceCulture);

	internal static Bitmap status => (Bitmap)ResourceManager.GetObject("status", resourceCulture);

	internal AppMenu()
	{
	}
}
