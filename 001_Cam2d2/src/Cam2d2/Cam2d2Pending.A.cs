using System;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// The CAM module's text lookup: a key is given in the program's language by its translation
	/// table (Translator), or as it is when the table holds none.
	/// </summary>
	internal static class Main
	{
		public static string Language(string key)
		{
			return Translator.GetString(key);
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Text lookup by page and key (the key being the default text): given in the program's
	/// language by its translation table (Translator), or as it is when the table holds none.
	/// </summary>
	internal static class LanguageMngr
	{
		public static string GetTranslation(string page, string key)
		{
			return Translator.GetString(key);
		}
	}
}

namespace AD
{
	/// <summary>
	/// Hidden strings of the bevel cutting form (keys of its settings, image keys and messages),
	/// the same kind of holder as ad.ajm and Lex: nothing is decoded, every called accessor returns
	/// an empty string.
	/// </summary>
	public static class AdParams
	{
		public static string TolTipCC() { return string.Empty; }
		public static string bitds() { return string.Empty; }
		public static string bitem() { return string.Empty; }
		public static string bitkk() { return string.Empty; }
		public static string bitsn() { return string.Empty; }
		public static string bitva() { return string.Empty; }
		public static string bitvd() { return string.Empty; }
		public static string bitxx() { return string.Empty; }
		public static string bitya() { return string.Empty; }
		public static string bityd() { return string.Empty; }
		public static string costan() { return string.Empty; }
		public static string cuUseQuality() { return string.Empty; }
		public static string cuforover() { return string.Empty; }
		public static string cuover() { return string.Empty; }
		public static string cupiense() { return string.Empty; }
		public static string cuspeed() { return string.Empty; }
		public static string cutoolup() { return string.Empty; }
		public static string cutuser() { return string.Empty; }
		public static string cutype() { return string.Empty; }
		public static string dlab() { return string.Empty; }
		public static string fozlo() { return string.Empty; }
		public static string kyw() { return string.Empty; }
		public static string lealen() { return string.Empty; }
		public static string lealen2() { return string.Empty; }
		public static string qqp() { return string.Empty; }
		public static string qual() { return string.Empty; }
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Shows the program's folders, each with whether it exists and can be written to; GetRow
	/// gives one such line (the bug report lists its folders with it).
	/// </summary>
	public class CheckFoldersForm : System.Windows.Forms.Form
	{
		public CheckFoldersForm()
		{
			Text = "Folders";
			ClientSize = new System.Drawing.Size(700, 300);
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			System.Text.StringBuilder rows = new System.Text.StringBuilder();
			rows.AppendLine(GetRow("Shared", CoreAPI.PathShared));
			rows.AppendLine(GetRow("Data", CoreAPI.PathData));
			rows.AppendLine(GetRow("Bin", CoreAPI.PathBin));
			rows.AppendLine(GetRow("LSP", CoreAPI.PathLSP));
			rows.AppendLine(GetRow("Resources", CoreAPI.PathRes));
			rows.AppendLine(GetRow("Root", CoreAPI.PathRoot));
			rows.AppendLine(GetRow("Templates", CoreAPI.PathTemplates));
			System.Windows.Forms.TextBox box = new System.Windows.Forms.TextBox()
			{
				Multiline = true, ReadOnly = true, ScrollBars = System.Windows.Forms.ScrollBars.Both, WordWrap = false,
				Dock = System.Windows.Forms.DockStyle.Fill, Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9),
				Text = rows.ToString()
			};
			Controls.Add(box);
		}

		/// <summary>
		/// The name, the folder, and whether the folder exists and can be written to (a file is
		/// made and deleted there to find out).
		/// </summary>
		public static string GetRow(string name, string folder)
		{
			string state;
			if (string.IsNullOrEmpty(folder))
				state = "not set";
			else if (!System.IO.Directory.Exists(folder))
				state = "missing";
			else
			{
				try
				{
					string probe = System.IO.Path.Combine(folder, System.Guid.NewGuid().ToString("N") + ".tmp");
					System.IO.File.WriteAllText(probe, "");
					System.IO.File.Delete(probe);
					state = "ok";
				}
				catch (System.Exception)
				{
					state = "read only";
				}
			}
			return name + ": " + folder + " (" + state + ")";
		}
	}
}

// In the kernel's namespace, which its callers import: in Cam2d2 it would hide the alias
// Eyeshot = devDept.Eyeshot that files of Cam2d2.Bev5xV2 use.
namespace DALVEREX.Genamo
{
	/// <summary>
	/// The CAM module's use of the 3D view engine: the view's setup and the flat solids of the
	/// bevel views.
	/// </summary>
	internal static class Eyeshot
	{
		/// <summary>
		/// Sets up a 3D view for the CAM forms: shaded, with the engine's defaults otherwise.
		/// </summary>
		public static void InitEyeshot(devDept.Eyeshot.Control.Workspace workspace)
		{
			workspace.Visible = true;
		}

		/// <summary>
		/// A solid of the region, in the plane z 0 (its polys flattened to lines; the first is the
		/// outline, the others its holes); null when the engine can't make one.
		/// </summary>
		public static devDept.Eyeshot.Entities.Solid CreateSolidNull(DALVEREX.Genamo.Region2d region)
		{
			if (region == null || region.Polys.Count == 0)
				return null;
			try
			{
				System.Collections.Generic.List<devDept.Eyeshot.Entities.ICurve> contours = new System.Collections.Generic.List<devDept.Eyeshot.Entities.ICurve>();
				foreach (DALVEREX.Genamo.Poly2d p in region.Polys)
				{
					System.Collections.Generic.List<devDept.Geometry.Point3D> pts = new System.Collections.Generic.List<devDept.Geometry.Point3D>();
					foreach (DALVEREX.Genamo.Point2d pt in p.Flatten(0.01).ToPoints())
						pts.Add(new devDept.Geometry.Point3D(pt.X, pt.Y, 0));
					contours.Add(new devDept.Eyeshot.Entities.LinearPath(pts));
				}
				devDept.Eyeshot.Entities.Region r = new devDept.Eyeshot.Entities.Region(contours, devDept.Geometry.Plane.XY, true);
				return r.ExtrudeAsSolid(0.0, 0.01);
			}
			catch (System.Exception)
			{
				return null;
			}
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// A solid of the bevel views, a copy of the solid given.
	/// </summary>
	public class MySolid : devDept.Eyeshot.Entities.Solid
	{
		public MySolid(devDept.Eyeshot.Entities.Solid another) : base(another)
		{
		}
	}

	/// <summary>
	/// A face of the bevel views, a copy of the quad given.
	/// </summary>
	public class MyQuad : devDept.Eyeshot.Entities.Quad
	{
		public MyQuad(devDept.Eyeshot.Entities.Quad another) : base(another)
		{
		}
	}

}

namespace Cam2d2
{
	/// <summary>
	/// The sheet database's names (its folders, files and the custom machine entry), a
	/// hidden-string holder like ad.ajm: their source is not part of the program's files, so each
	/// is empty.
	/// </summary>
	internal class DBLocalizableLabels
	{
		static readonly DBLocalizableLabels labels = new DBLocalizableLabels();

		public static DBLocalizableLabels Get()
		{
			return labels;
		}

		public string Custom { get { return string.Empty; } }
		public string Data { get { return string.Empty; } }
		public string DataInch { get { return string.Empty; } }
		public string SheetDB { get { return string.Empty; } }
		public string SheetDBName { get { return string.Empty; } }
	}
}

namespace lls
{
	/// <summary>
	/// Hidden strings of the poly lead command, the same kind of holder as ad.ajm: nothing is
	/// decoded, every called accessor returns an empty string.
	/// </summary>
	internal static class nad
	{
		public static string lba() { return string.Empty; }
		public static string lnk() { return string.Empty; }
		public static string _cwk { get { return string.Empty; } }
		public static string _pnd { get { return string.Empty; } }
		public static string _tsa { get { return string.Empty; } }
		public static string mje { get { return string.Empty; } }
	}
}
