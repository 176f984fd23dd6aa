/*
 * Represents a stock sheet in a drawing: a region outline plus its name, notes, value, texture,
 * collar, clamp zones and locked-part labels. DirectDraw builds its paths lazily into cached
 * fields, and Uncache drops them so the next draw rebuilds them; Transform, Stretch and the text
 * property setters call Uncache. The sheet value is either a stored number or the result of a Lisp
 * script named by the machine settings, with weight times material cost as the fallback. The
 * script can call back into an inventory split that sums leftover rectangles by size group.
 * WriteToXml and ReadFromXml round-trip all state and share a texture table keyed by object id, so
 * a shared texture is stored once per document.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using System.Text;
using System.Xml;
using DORROTRA;
using DORROTRA.ILISP;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using Turtle;

namespace Cam2d2
{
	/// <summary>
	/// Both non-copy constructors and the XML reader set Z to -2. The class implements exploding
	/// into polylines and its own XML IO.
	/// </summary>
	public class EntitySheet : DALVEREX.DORROTRA.Entity, DALVEREX.DORROTRA.IExplodable, IDrawingXmlIO
	{
		/// <summary>
		/// Closed polys; outer boundaries have positive direction and holes have Direction.Hole,
		/// which Holes and the collar code rely on. The geometry is normalized when constructed and
		/// when read.
		/// </summary>
		public Region2d Geometry;
		public double GrainAngle;
		/// <summary>
		/// Backing field for CollarWidth; DirectDraw only builds a collar when this is above 0.001.
		/// </summary>
		private double collarwidth;
		public string Name;
		public string Info;
		public string Reference;
		public string Storage;
		public string User1;
		public string User2;
		public string User3;
		public string User4;
		public string User5;
		public DateTime Date;
		/// <summary>
		/// Offset of the name text from the bottom-left of the geometry extents. Transform
		/// recomputes it so the text stays put relative to the moved sheet.
		/// </summary>
		public DALVEREX.Genamo.Point2d RelTextPos;
		private double textheight;
		public double SubtextHeight;
		private bool showtext;
		private bool textbelow;
		private bool useclampzones;
		public double CostPerKg;
		public bool UseCostPerKg;

		public int DBID = -1;
		public int DBIDParent = -1;
		public List<string> Files = new List<string>();
		public List<EntityText> ExtraTexts = new List<EntityText>();
		public int Quantity = 1;
		/// <summary>
		/// Newline-separated LockedPartInfo.ToString entries, parsed back by GetLockedParts; an
		/// empty string means no entries.
		/// </summary>
		public string LockedParts="";
		/// <summary>
		/// When true, every GetSheetValue call reruns the value script and overwrites any value set
		/// by hand.
		/// </summary>
		public bool CalculateAutomatic=true;
		/// <summary>
		/// A negative value means no value has been computed or set yet.
		/// </summary>
		public double sheetValue    = -1;

		public Texture Texture;

		/// <summary>
		/// Product of every matrix passed to Transform. It maps the untransformed outline used for
		/// the texture onto the current geometry.
		/// </summary>
		public Matrix2d PatternTransform = new Matrix2d();

		#region sheetvalue
		/// <summary>
		/// Recomputes when the stored value is negative or automatic mode is on; otherwise it
		/// returns what SetSheetValue stored. For example, after SetSheetValue(120) with
		/// CalculateAutomatic false, it returns 120 without running the script.
		/// </summary>
		public double GetSheetValue(Material2 mat = null, Machine2 mac = null)
		{
			if (sheetValue < 0 || CalculateAutomatic) {
				sheetValue = RunSheetValueScript(mat, mac);
			}

			return sheetValue;
		}

		public void SetSheetValue(double v)
		{
			sheetValue = v;
		}

		/// <summary>
		/// If either argument is null, both are replaced by the defaults. It falls back to Weight
		/// times MatCost when the machine's SheetValueName is "none", when the script file is
		/// missing, or when the script returns something other than an int or double.
		/// </summary>
		public double RunSheetValueScript(Material2 mat, Machine2 mac)
		{
			if (mat == null || mac == null) CamAPI.GetMatMacOrDefault(out mat, out mac);

			string scr = mac.SheetValueFile;

			if (mac.SheetValueName=="none" || !File.Exists(scr)) {
				return Weight(mat) * MatCost(mat);
			}

			string script=File.ReadAllText(scr);
			DORROTRALispEngine L=new DORROTRALispEngine();

			// Lets the script ask for per-size-group weights of the sheet's leftover rectangles;
			// see LISPSheetInventory.
			L.Defun("sheet-inventory", LISPSheetInventory);

			L["mat-weight"]=Weight(mat);
			// Area is scaled by 1e-06, so a 1000 by 2000 outline gives 2.0.
			L["mat-area"]=Geometry.Area * 1e-06;
			L["mat-width"]=Extents.Width;
			L["mat-height"]=Extents.Height;
			// Lisp truth: TypeT.T for true, null for false.
			L["mat-rectangular"]=IsRectangular() ? TypeT.T : null;
			L["mat-name"]=Name;
			L["mat-info"]=Info;
			L["mat-reference"]=Reference;
			L["mat-storage"]=Storage;
			L["mat-density"]=mat.Density;
			L["mat-quality-name"]=mat.SelectedQuality.Name;
			L["mat-cost"]=MatCost(mat);
			L["mat-material-name"]=mat.Name;
			L["mat-thickness"]=mat.Thickness;
			L["inventory-small-width"]=CamAPI.SystemVariables.SheetInventorySmall;
			L["inventory-medium-width"]=CamAPI.SystemVariables.SheetInventoryMedium;
			L["inventory-large-width"]=CamAPI.SystemVariables.SheetInventoryLarge;
			L["inventory-small-factor"]=CamAPI.SystemVariables.SheetInventorySmallFactor;
			L["inventory-medium-factor"]=CamAPI.SystemVariables.SheetInventoryMediumFactor;
			L["inventory-large-factor"]=CamAPI.SystemVariables.SheetInventoryLargeFactor;
			L["inventory-scrap-factor"]=CamAPI.SystemVariables.SheetInventoryScrapFactor;

			// Only an int or double result is used. A null or any other type falls through to the
			// weight-times-cost value below.
			object res=L.DoString(script, "");
			if (res != null) {
				if (res is int) return (int)res;
				if (res is double) return (double)res;
			}

			return Weight(mat) * MatCost(mat);
		}

		/// <summary>
		/// Returns the per-sheet CostPerKg override when UseCostPerKg is set. Otherwise it uses the
		/// selected quality cost of the given material, or of the default material when none is
		/// given.
		/// </summary>
		public double MatCost(Material2 mat)
		{
			if (UseCostPerKg)
				return CostPerKg;
			else {
				if (mat == null) {
					Machine2 mac;
					CamAPI.GetMatMacOrDefault(out mat, out mac);
				}
				return mat.SelectedQuality.Cost;
			}
		}

		/// <summary>
		/// SheetInventoryForm.Calc fills rs with rectangles, and CalcGroup sorts each into group 0,
		/// 1 or 2, summed as small, medium and large areas. Other group indices are ignored, and
		/// the sums are raw geometry areas, not weights.
		/// </summary>
		public void CalcSheetInventory(out double areal, out double aream, out double areas)
		{
			var small=CamAPI.SystemVariables.SheetInventorySmall;
			var medium=CamAPI.SystemVariables.SheetInventoryMedium;
			var large=CamAPI.SystemVariables.SheetInventoryLarge;

			var rs=new List<Extents2d>();
			SheetInventoryForm.Calc(this, rs, small, medium, large);

			areal=0;
			aream=0;
			areas=0;

			foreach (var e in rs) {
				int index=SheetInventoryForm.CalcGroup(e, small, medium, large);
				if (index == 0) areas += e.Area;
				if (index == 1) aream += e.Area;
				if (index == 2) areal += e.Area;
			}
		}

		/// <summary>
		/// Lisp callback: up to three optional numbers replace the small, medium and large
		/// thresholds in that order, and CheckArgSentinel rejects any further arguments. It returns
		/// a list of weights in the order small, medium, large, which is the reverse of
		/// CalcSheetInventory's out parameters.
		/// </summary>
		private object LISPSheetInventory(LispEngine L, Cons args)
		{
			Material2 mat;
			Machine2 mac;
			CamAPI.GetMatMacOrDefault(out mat, out mac);
			var sheet=this;

			var small=CamAPI.SystemVariables.SheetInventorySmall;
			var medium=CamAPI.SystemVariables.SheetInventoryMedium;
			var large=CamAPI.SystemVariables.SheetInventoryLarge;

			// A call with no arguments keeps the system-variable thresholds.
			if (args != null) {
				L.GetNumberArg(ref args, ref small);
				L.GetNumberArg(ref args, ref medium);
				L.GetNumberArg(ref args, ref large);
			}
			L.CheckArgSentinel(args);

			var rs=new List<Extents2d>();
			SheetInventoryForm.Calc(sheet, rs, small, medium, large);

			double areal=0;
			double aream=0;
			double areas=0;

			foreach (var e in rs) {
				int index=SheetInventoryForm.CalcGroup(e, small, medium, large);
				// Same weight formula as Weight: an area of 1,000,000 with thickness 5 and density
				// 7850 gives 39.25.
				if (index == 0) areas += e.Area * mat.Thickness * mat.Density * 1e-9;
				if (index == 1) aream += e.Area * mat.Thickness * mat.Density * 1e-9;
				if (index == 2) areal += e.Area * mat.Thickness * mat.Density * 1e-9;
			}

			return LispEngine.ArrayToList(new List<object>() {areas, aream, areal});
		}
		#endregion
		public double CollarWidth {
			get { return collarwidth; }
			set { collarwidth = value; }
		}

		/// <summary>
		/// True only for a single poly with four edges whose area equals its bounding-box area
		/// within Calc.Equals tolerance. A rotated rectangle has a larger box area and so returns
		/// false.
		/// </summary>
		public bool IsRectangular()
		{
			if (Geometry.Count != 1) return false;
			if (Geometry[0].EdgeCount != 4) return false;
			if (!Calc.Equals(Geometry[0].Area, Geometry[0].Extents.Area)) return false;
			return true;
		}

		/// <summary>
		/// Caches are cleared only when the value actually changes, so setting the same value keeps
		/// the cached paths.
		/// </summary>
		public bool ShowText {
			get { return showtext; }
			set {
				if (value != showtext) {
					showtext = value;
					Uncache();
				}
			}
		}

		public bool TextBelow {
			get { return textbelow; }
			set {
				if (value != textbelow) {
					textbelow = value;
					Uncache();
				}
			}
		}

		public bool UseClampZones {
			get { return useclampzones; }
			set { useclampzones = value; }
		}

		public double TextHeight {
			get { return textheight; }
			set {
				if (value != textheight) {
					textheight = value;
					Uncache();
				}
			}
		}

		/// <summary>
		/// Runs once, when the type is first used, and hooks the system entity events so that
		/// adding, erasing or replacing a sheet notifies the docked browser.
		/// </summary>
		static EntitySheet()
		{
			SystemEvents.OnReplaceEntity += OnReplaceEnt;
			SystemEvents.OnEraseEntity += OnEraseEnt;
			SystemEvents.OnAddEntity += OnAddEnt;
		}

		private static void OnReplaceEnt(object sender, ReplaceEntityEventArgs e)
		{
			// A replace only counts when both the old and the new entity are sheets.
			if (e.OldEntity.Data is EntitySheet &&
				e.NewEntity is EntitySheet) {
					DockedBrowser.TriggerOnSheetModified();
			}
		}

		private static void OnEraseEnt(object sender, EraseEntityEventArgs e)
		{
			if (e.Deleted.Data is EntitySheet) {
				DockedBrowser.TriggerOnSheetModified();
			}
		}

		private static void OnAddEnt(object sender, AddEntityEventArgs e)
		{
			if (e.Added.Data is EntitySheet) {
				DockedBrowser.TriggerOnSheetModified();
			}
		}

		/// <summary>
		/// Each key casts value to the field's type, so a value of another type throws. Unknown
		/// keys go to the base class. "sheetvalue" goes through SetSheetValue, so with
		/// CalculateAutomatic on, the next GetSheetValue overwrites it.
		/// </summary>
		public override void SetAttribute(string which, object value)
		{
			if (which == "quantity") Quantity = (int)value;
			else if (which == "name") Name = (string)value;
			else if (which == "info") Info = (string)value;
			else if (which == "reference") Reference = (string)value;
			else if (which == "storage") Storage = (string)value;
			else if (which == "sheetvalue") SetSheetValue((double)value);
			else if (which == "date") Date = (DateTime)value;
			else if (which == "user1") User1 = (string)value;
			else if (which == "user2") User2 = (string)value;
			else if (which == "user3") User3 = (string)value;
			else if (which == "user4") User4 = (string)value;
			else if (which == "user5") User5 = (string)value;
			else base.SetAttribute(which, value);
		}

		/// <summary>
		/// Area times thickness times density times 1e-09. With no material given, it uses the
		/// default one.
		/// </summary>
		public double Weight(Material2 mat = null)
		{
			if (mat == null) {
				Machine2 mac;
				CamAPI.GetMatMacOrDefault(out mat, out mac);
			}
			return Geometry.Area * mat.Thickness * mat.Density * 1e-09;
		}

		/// <summary>
		/// "sheetvalue" may run the value script, and "area" uses the same 1e-06 scaling as the
		/// script's mat-area.
		/// </summary>
		public override object GetAttribute(string which)
		{
			if (which == "quantity") return Quantity;
			if (which == "name") return Name;
			if (which == "info") return Info;
			if (which == "reference") return Reference;
			if (which == "storage") return Storage;
			if (which == "sheetvalue") return GetSheetValue();
			if (which == "area") return Geometry.Area * 1e-06;
			if (which == "weight") return Weight();
			if (which == "date") return Date;
			if (which == "user1") return User1;
			if (which == "user2") return User2;
			if (which == "user3") return User3;
			if (which == "user4") return User4;
			if (which == "user5") return User5;
			return base.GetAttribute(which);
		}

		/// <summary>
		/// Returns copies of the hole polys, so changing the result leaves Geometry untouched.
		/// </summary>
		public List<Poly2d> Holes()
		{
			List<Poly2d> res=new List<Poly2d>();

			foreach (Poly2d p in Geometry.Polys) {
				if (p.Direction == Direction.Hole)
					res.Add(new Poly2d(p));
			}

			return res;
		}

		public Region2d CollarGeometry()
		{
			return ComputeCollarGeometry(CollarWidth);
		}

		/// <summary>
		/// Offsets each positive-direction poly longer than 0.001 by -w with round gaps and
		/// collects the results; holes are skipped. A poly whose offset throws contributes nothing,
		/// so the result can be empty.
		/// </summary>
		private Region2d ComputeCollarGeometry(double w)
		{
			Region2d reg=new Region2d();
			foreach (Poly2d ply in Geometry.Polys) {
				if (ply.Length < 0.001)
					continue;
				if (ply.Direction == Direction.Positive) {
					try {
						Region2d r=ply.OffsetUnion(-w, OffsetGapType.Round, 100);
						reg.Polys.AddRange(r);
					} catch (Exception) {
					}
				}
			}
			return reg;
		}

		/// <summary>
		/// Built lazily by DirectDraw and reset to null by Uncache.
		/// </summary>
		private GFXPath cached_geometry_path;
		private GFXPath cached_collar_path;
		private GFXPath cached_text_path;
		private GFXPath cached_clamps_path;
		/// <summary>
		/// Set on first draw to the geometry point closest to the extents' top-right corner.
		/// Uncache does not reset it.
		/// </summary>
		public Point2d cached_qty_pos;

		public EntitySheet()
		{
			Z=-2;
		}

		/// <summary>
		/// Copies and normalizes the given region. Text height starts at 10, and TextHeight is set
		/// before RelTextPos because the offset is half of it, giving (5,5).
		/// </summary>
		public EntitySheet(string name, Region2d geom, double collarwidth)
		{
			Geometry=new Region2d(geom);
			Geometry.Normalize();
			GrainAngle=0;
			CollarWidth=collarwidth;
			Name=name;
			Info="";
			Storage="";
			Reference="";
			Date=DateTime.Now;
			SetSheetValue(-1);
			CalculateAutomatic=true;
			Quantity=1;
			TextHeight=10;
			SubtextHeight=10;
			RelTextPos=new DALVEREX.Genamo.Point2d(TextHeight / 2, TextHeight / 2);
			ShowText=true;
			TextBelow=false;
			UseClampZones=false;
			Z=-2;
		}

		/// <summary>
		/// The texture is shared by reference, while geometry, matrix, file list and extra texts
		/// are copied. GetSheetValue on the source may run its script. Cached paths are not carried
		/// over, so the copy rebuilds them on first draw.
		/// </summary>
		public EntitySheet(EntitySheet tocopy) : base(tocopy)
		{
			PatternTransform=new Matrix2d(tocopy.PatternTransform);
			if (tocopy.Texture != null)
				Texture=tocopy.Texture;
			Geometry=new Region2d(tocopy.Geometry);
			GrainAngle=tocopy.GrainAngle;
			DBID=tocopy.DBID;
			DBIDParent=tocopy.DBIDParent;
			CollarWidth=tocopy.CollarWidth;
			Date=tocopy.Date;
			User1=tocopy.User1;
			User2=tocopy.User2;
			User3=tocopy.User3;
			User4=tocopy.User4;
			User5=tocopy.User5;
			Name=tocopy.Name;
			Info=tocopy.Info;
			Reference=tocopy.Reference;
			CostPerKg=tocopy.CostPerKg;
			UseCostPerKg=tocopy.UseCostPerKg;
			Storage=tocopy.Storage;
			SetSheetValue(tocopy.GetSheetValue());
			CalculateAutomatic=tocopy.CalculateAutomatic;
			Files=new List<string>(tocopy.Files);
			Quantity=tocopy.Quantity;
			RelTextPos=new Point2d(tocopy.RelTextPos);
			TextHeight=tocopy.TextHeight;
			SubtextHeight=tocopy.SubtextHeight;
			ShowText=tocopy.ShowText;
			TextBelow=tocopy.TextBelow;
			UseClampZones=tocopy.UseClampZones;
			LockedParts=tocopy.LockedParts;
			foreach (EntityText e in tocopy.ExtraTexts) {
				ExtraTexts.Add(e.Copy() as EntityText);
			}
		}

		public override bool Regenerate(Painter painter)
		{
			if (!base.Regenerate(painter))
				return false;

			return true;
		}

		/// <summary>
		/// The geometry mapped back through the inverse PatternTransform and compiled once. Drawing
		/// it under PatternTransform keeps the texture fixed to the sheet through moves and
		/// rotations.
		/// </summary>
		private CompiledGFXPath orig_compiled=null;

		/// <summary>
		/// First builds any missing cached paths, then draws the fill or texture, the collar, the
		/// outline, the clamp zones and the text, in that order. In Selected mode no colors are
		/// set, so the color from SetDirectPainterAttribs stays.
		/// </summary>
		public override void DirectDraw(Painter painter, DALVEREX.DORROTRA.RegenData regdata, DirectDrawMode drawmode, DALVEREX.DORROTRA.Drawing drw)
		{
			Regenerate(painter);

			SetDirectPainterAttribs(painter, regdata, drawmode);

			painter.LineWidth=0;

			if (cached_geometry_path == null) {
				cached_geometry_path=DirectDrawUtil.ToPath(Geometry);
			}

			if (orig_compiled == null) {
				Region2d orig_geometry=new Region2d(Geometry);
				orig_geometry.Transform(PatternTransform.Inverse);
				orig_compiled=painter.CompileRegion(orig_geometry, true);
			}

			// An empty collar leaves the cache null, so it is computed again on every draw.
			if (CollarWidth > 0.001 && cached_collar_path == null) {
				Region2d collar=ComputeCollarGeometry(CollarWidth);
				if (collar.Count > 0)
					cached_collar_path=DirectDrawUtil.ToPath(collar);
			}

			if (cached_qty_pos == null) {
				cached_qty_pos=Geometry.ClosestPoint(Extents.TopRight);
			}

			// The name goes at bottom-left plus RelTextPos, or with TextBelow at 1.1 times the
			// height below the extents; height 10 puts it 11 below the bottom edge. Extra texts
			// keep their own position, angle and justification but use SubtextHeight. The drawing
			// step below shows this path only when ShowText is on.
			if (cached_text_path == null) {
				Region2d textreg=new Region2d();
				if (ShowText && TextHeight > 0.001) {
					Extents2d extents=Geometry.Extents;
					Point2d p=extents.BottomLeft + RelTextPos;
					if (TextBelow) {
						p=extents.BottomLeft;
						p.y -= TextHeight * 1.1;
					}
					EntityText et = new EntityText(CoreAPI.SystemVariables.PartTextFont, Name, p, 0, TextHeight);
					textreg.Polys.AddRange(et.ToRegion().Polys);
				}
				foreach (Entity e in ExtraTexts) {
					EntityText t=e as EntityText;
					if (t != null) {
						EntityText et=new EntityText(CoreAPI.SystemVariables.PartTextFont, t.Text, t.Position, t.Angle, SubtextHeight, t.XJustify, t.YJustify, 0);
						textreg.Polys.AddRange(et.ToRegion().Polys);
					}
				}
				cached_text_path=DirectDrawUtil.ToPath(textreg);
			}

			// As with the collar, an empty result is recomputed on each draw.
			if (cached_clamps_path == null) {
				Region2d clamps=GetTrimmedClampZones();
				if (clamps.Count > 0)
					cached_clamps_path=DirectDrawUtil.ToPath(clamps);
			}

			if (cached_geometry_path != null) {
				// Fill only when filled sheets are switched on or a texture is present.
				if (CoreAPI.SystemVariables.FilledSheets || Texture!=null) {
					if (drawmode != DirectDrawMode.Selected)
						painter.Color=ColorUtil.DORROTRAIntToRGB(CoreAPI.SystemVariables.SheetColor);
					if (Texture == null || Texture.TexImage == null)
						painter.FillPathT(cached_geometry_path);
					else {
						// Transform and AntiGrain are saved and restored around the pattern render
						// so later outline and text draws are unaffected.
						Transform2 old=painter.Transform;
						bool old_ag=painter.AntiGrain;
						painter.Transform=DirectDrawUtil.MatrixToTransform(PatternTransform) * painter.Transform;
						painter.AntiGrain=true;
						painter.Pattern=Texture.TexImage;
						painter.RenderCompiledRegionT(orig_compiled);
						painter.Transform=old;
						painter.AntiGrain=old_ag;
					}
				}
				if (cached_collar_path != null) {
					if (drawmode != DirectDrawMode.Selected) {
						painter.Color=ColorUtil.DORROTRAIntToRGB(250);
					}
					painter.DrawPathT(cached_collar_path);
				}
				if (drawmode != DirectDrawMode.Selected) {
					painter.Color=ColorUtil.DORROTRAIntToRGB(CadColor.Magenta);
				}
				painter.DrawPathT(cached_geometry_path);
			}
			if (cached_clamps_path != null) {
				if (drawmode != DirectDrawMode.Selected) {
					// The fill color is picked by the lightness of the background gradient's top
					// color.
					if (ColorUtil.IsLightColor(CoreAPI.SystemVariables.RGBGradientTop))
						painter.Color=8388736;
					else
						painter.Color=16776960;
				}
				// Clamp zones are filled at 10% opacity, which is reset to 1 before the text is
				// drawn.
				painter.Opacity=0.1;
				painter.FillPathT(cached_clamps_path);
				painter.Opacity=1;
			}
			if (cached_text_path != null && ShowText && TextHeight > 0.001) {
				if (drawmode != DirectDrawMode.Selected) {
					painter.Color=ColorUtil.DORROTRAIntToRGB(-39168);
				}
				painter.DrawPathT(cached_text_path);
			}
		}

		/// <summary>
		/// All zeros when clamp zones are off. Otherwise it returns the machine's four clamp
		/// depths, without checking mac.UseClamps.
		/// </summary>
		public void GetClamps(out double l, out double r, out double b, out double t)
		{
			l=r=b=t=0;
			if (!UseClampZones)
				return;

			Machine2 mac;
			Material2 mat;
			CamAPI.GetMatMacOrDefault(out mat, out mac);

			l=mac.ClampLeft;
			r=mac.ClampRight;
			b=mac.ClampBottom;
			t=mac.ClampTop;
		}

		/// <summary>
		/// Returns the plain extents when clamp zones are off, when the machine does not use
		/// clamps, or when no clamp depth is positive.
		/// </summary>
		public Extents2d GetClampedExtents()
		{
			Extents2d res=Geometry.Extents;

			if (!UseClampZones)
				return res;

			Machine2 mac;
			Material2 mat;
			CamAPI.GetMatMacOrDefault(out mat, out mac);

			if (mac.UseClamps) {
				if (mac.ClampLeft>0 || mac.ClampRight>0 ||
						mac.ClampBottom>0 || mac.ClampTop>0) {
					// Each active clamp side shrinks the usable box by the clamp depth less the
					// collar width, which the callers then take off all round. For example, with a
					// left clamp of 50 and a collar of 10, Left moves by 40.
					if (mac.ClampLeft>0) res.Left += mac.ClampLeft - CollarWidth;
					if (mac.ClampRight>0) res.Right -= mac.ClampRight - CollarWidth;
					if (mac.ClampBottom>0) res.Bottom += mac.ClampBottom - CollarWidth;
					if (mac.ClampTop>0) res.Top -= mac.ClampTop - CollarWidth;
				}
			}

			return res;
		}

		/// <summary>
		/// Intersects the clamp strips with the geometry flattened at 0.1, so only strips over
		/// material are shaded. It returns an empty region when there are no strips.
		/// </summary>
		public Region2d GetTrimmedClampZones()
		{
			Region2d res=new Region2d();
			foreach (Poly2d p in GetClampZones()) {
				res.Add(p);
			}
			if (res.Count > 0) {
				res=ClipperBoolean.Intersect(Geometry.Flatten(0.1), res);
			}
			return res;
		}

		/// <summary>
		/// One rectangle for each side with a positive clamp depth, spanning the full extents along
		/// that side; adjacent strips overlap at the corners. With extents 0..3000 by 0..1500 and a
		/// left clamp of 50, the left strip is 0..50 by 0..1500.
		/// </summary>
		public List<Poly2d> GetClampZones()
		{
			List<Poly2d> res=new List<Poly2d>();

			if (!UseClampZones)
				return res;

			Machine2 mac;
			Material2 mat;
			CamAPI.GetMatMacOrDefault(out mat, out mac);

			if (mac.UseClamps) {
				if (mac.ClampLeft>0 || mac.ClampRight>0 ||
						mac.ClampBottom>0 || mac.ClampTop>0) {
					Extents2d ext=Geometry.Extents;

					if (mac.ClampLeft>0) {
						Extents2d clampl=new Extents2d(ext.Left, ext.Bottom, ext.Left + mac.ClampLeft, ext.Top);
						res.Add(clampl.ToPoly());
					}

					if (mac.ClampRight>0) {
						Extents2d clampr=new Extents2d(ext.Right - mac.ClampRight, ext.Bottom, ext.Right, ext.Top);
						res.Add(clampr.ToPoly());
					}

					if (mac.ClampBottom>0) {
						Extents2d clampb=new Extents2d(ext.Left, ext.Bottom, ext.Right, ext.Bottom + mac.ClampBottom);
						res.Add(clampb.ToPoly());
					}

					if (mac.ClampTop>0) {
						Extents2d clampt=new Extents2d(ext.Left, ext.Top - mac.ClampTop, ext.Right, ext.Top);
						res.Add(clampt.ToPoly());
					}
				}
			}

			return res;
		}

		/// <summary>
		/// Clears every draw cache, including the compiled texture region, so the next DirectDraw
		/// rebuilds them.
		/// </summary>
		public override void Uncache()
		{
			base.Uncache();

			cached_collar_path=null;
			cached_geometry_path=null;
			cached_text_path=null;
			cached_clamps_path=null;
			orig_compiled=null;
		}

		/// <summary>
		/// Grip 0 at the start of the first poly moves the whole sheet, which requires at least one
		/// poly. Grip 1 at the text anchor exists only when text is shown.
		/// </summary>
		public override void GetGripPoints(List<Grip> grips)
		{
			if (Geometry != null) {
				Point2d p=new Point2d(Geometry[0].Start.x, Geometry[0].Start.y);
				grips.Add(new Grip(0, p));
			}
			if (ShowText && TextHeight > 0.001) {
				grips.Add(new Grip(1, Geometry.Extents.BottomLeft + RelTextPos));
			}
		}

		/// <summary>
		/// The text anchor is taken to world coordinates before the transform and made relative to
		/// the new extents afterwards. Non-uniform matrices would turn bulge arcs into ellipses, so
		/// the geometry is flattened at 0.01 first and arc-fitted at 0.05 afterwards. Mirroring
		/// reverses the polys to restore the outer and hole orientation.
		/// </summary>
		public override void Transform(Matrix2d matrix)
		{
			Uncache();
			PatternTransform *= matrix;
			if (Geometry != null) {
				Extents2d ext=Extents;
				Point2d relpos=new Point2d(ext.Left + RelTextPos.x, ext.Bottom + RelTextPos.y);
				relpos.Transform(matrix);
				if (!matrix.IsUniform()) {
					Geometry=Geometry.Flatten(0.01);
				}
				Geometry.Transform(matrix);
				if (!matrix.IsUniform()) {
					Geometry=Geometry.ArcFit(0.05);
				}
				if (matrix.IsMirroring()) {
					Geometry.ReversePolys();
				}
				ext=Extents;
				RelTextPos=new Point2d(relpos.x - ext.Left, relpos.y - ext.Bottom);
				foreach (EntityText et in ExtraTexts) {
					et.Transform(matrix);
				}
				// The locked-part positions are transformed, then ExtraTexts and LockedParts are
				// emptied and rebuilt by AppendLockedParts. After this, ExtraTexts holds only
				// locked-part labels.
				List<LockedPartInfo> parts=GetLockedParts();
				foreach (LockedPartInfo pi in parts) {
					pi.Pos.Transform(matrix);
				}
				ExtraTexts.Clear();
				LockedParts="";
				AppendLockedParts(parts);
			}
			GrainAngle=Calc.TransformAngle(GrainAngle, matrix);
		}

		public override Entity Copy()
		{
			return new EntitySheet(this);
		}

		public override DALVEREX.Genamo.Extents2d Extents {
			get {
				if (Geometry != null) {
					return Geometry.Extents;
				} else {
					return new Extents2d();
				}
			}
		}

		/// <summary>
		/// A preview matching Stretch: grip 0, or both grips, draws the translated outline; grip 1
		/// alone draws the name text at its moved position.
		/// </summary>
		public override void SketchStretched(XORDrawer s, List<Grip> grips, Vector2d stretch)
		{
			if (grips.Count == 2 || (grips.Count == 1 && grips[0].ID == 0)) {
				if (Geometry != null) {
					Region2d temp=new Region2d(Geometry);
					temp.Translate(stretch);
					foreach (Poly2d p in temp.Polys) {
						s.DrawWorldPoly(p);
					}
				}
			} else if (grips.Count == 1 && grips[0].ID == 1) {
				Point2d pos=Geometry.Extents.BottomLeft + RelTextPos;
				EntityText et=new EntityText(CoreAPI.SystemVariables.PartTextFont, Name, pos, 0, TextHeight);
				et.Transform(Matrix2d.CreateTranslation(stretch.x, stretch.y));
				et.DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
			}
		}

		public override void Stretch(List<Grip> grips, Vector2d stretch)
		{
			Uncache();
			if (grips.Count == 2 || (grips.Count == 1 && grips[0].ID == 0)) {
				Geometry.Translate(stretch);
			} else if (grips.Count == 1 && grips[0].ID == 1) {
				RelTextPos+=stretch;
			}
		}

		public override DALVEREX.Genamo.Region2d ToRegion(double tolerance)
		{
			if (Geometry != null) {
				return new Region2d(Geometry);
			} else {
				return new Region2d();
			}
		}

		/// <summary>
		/// Snapping considers both the outline and the collar polys; the poly closest to the pick
		/// is wrapped as an EntityPoly to reuse its snap logic.
		/// </summary>
		public override bool ResolveIntersectionSnap(Entity otherent, Point2d pickpos, Point2d otherpickpos, List<Point2d> intpts)
		{
			Region2d reg=new Region2d(Geometry);
			reg.Polys.AddRange(ComputeCollarGeometry(CollarWidth).Polys);
			return new EntityPoly(reg.ClosestPoly(pickpos)).ResolveIntersectionSnap(otherent, pickpos, otherpickpos, intpts);
		}

		public override bool ResolveSnap(ObjectSnapType type, Point2d pickpoint, Point2d lastpoint, ref Point2d result)
		{
			Region2d reg=new Region2d(Geometry);
			reg.Polys.AddRange(ComputeCollarGeometry(CollarWidth).Polys);
			return new EntityPoly(reg.ClosestPoly(pickpoint)).ResolveSnap(type, pickpoint, lastpoint, ref result);
		}

		/// <summary>
		/// Keeps the existing string as the first entry and adds one line per part. Each part with
		/// a non-blank name also gets a magenta label at SubtextHeight, floored at 0.001. For
		/// example, an existing "A" plus two parts becomes three newline-joined lines.
		/// </summary>
		public void AppendLockedParts(List<LockedPartInfo> toadd)
		{
			List<string> res=new List<string>();
			if (LockedParts != "")
				res.Add(LockedParts);
			foreach (LockedPartInfo pi in toadd) {
				string which=pi.Name.Trim();
				if (which != "") {
					EntityText etext=new EntityText(CoreAPI.SystemVariables.PartTextFont, which, Point2d.Origo, 0, Math.Max(0.001, SubtextHeight));
					etext.Transform(Matrix2d.CreateTranslation(pi.Pos.x, pi.Pos.y));
					etext.Color=CadColor.Magenta;
					ExtraTexts.Add(etext);
				}
				res.Add(pi.ToString());
			}
			LockedParts=String.Join("\n", res);
		}

		/// <summary>
		/// Empty lines are dropped, so an empty LockedParts gives an empty list.
		/// </summary>
		public List<LockedPartInfo> GetLockedParts()
		{
			string[] strs=LockedParts.Split(new char[] {'\n'}, StringSplitOptions.RemoveEmptyEntries);
			List<LockedPartInfo> res=new List<LockedPartInfo>();
			foreach (string s in strs) {
				LockedPartInfo pi=LockedPartInfo.Parse(s);
				res.Add(pi);
			}
			return res;
		}

		/// <summary>
		/// Each poly becomes an EntityPoly that converts itself through matrix into result.
		/// </summary>
		public ActionBehaviour Explode(List<Entity> result, Matrix2d matrix, bool recursive)
		{
			if (Geometry == null) {
				return ActionBehaviour.Done;
			}
			foreach (Poly2d ply in Geometry) {
				EntityPoly ep=new EntityPoly(ply);
				ep.TransformConvert(matrix, result);
			}
			return ActionBehaviour.Done;
		}

		public override void OnDoubleClick(LinkListNode<Entity> self)
		{
			EditSheet(self);
		}

		/// <summary>
		/// Edits a copy so that cancelling leaves the drawing unchanged. The original is deselected
		/// first and replaced by the copy only when the dialog returns OK.
		/// </summary>
		public static void EditSheet(LinkListNode<Entity> sheetnode)
		{
			sheetnode.Data.Selected=false;

			EntitySheet current = new EntitySheet(sheetnode.Data as EntitySheet);

			using (var csf = new CreateSheetForm(current, true, -1, null, null)) {
				csf.Text=LTF.EditSheet;
				csf.UseTextAsName.Enabled=false;
				if (csf.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
					current.Uncache();
					CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, sheetnode, current);
				}
			}
		}

		/// <summary>
		/// The value line calls GetSheetValue, which may run the value script.
		/// </summary>
		public override void WriteInfo()
		{
			CoreAPI.WriteInfoLine(LTF.Sheet.ToUpper());
			Drawing drw=CoreAPI.CurrentDrawing;
			base.WriteInfo();

			CoreAPI.WriteInfoLine(LTF.Name + ": " + Name);
			CoreAPI.WriteInfoLine(LTF.Info + ": " + Info);
			CoreAPI.WriteInfoLine(LTF.Storage + ": " + Storage);
			CoreAPI.WriteInfoLine(LTF.Reference + ": " + Reference);
			CoreAPI.WriteInfoLine(LTF.Value + ": " + GetSheetValue().ToString());

			CoreAPI.WriteInfoLine(LTF.Area + ": " + DALVEREX.DORROTRA.Format.AreaToString(drw, Geometry.Area, false, true));
			CoreAPI.WriteInfoLine(LTF.Length + ": " + DALVEREX.DORROTRA.Format.DistToString(drw, Geometry.Length, false, true));
			CoreAPI.WriteInfoLine(LTF.CollarWidth + ": " + DALVEREX.DORROTRA.Format.DistToString(drw, CollarWidth, false, true));
			foreach (string s in Files) {
				CoreAPI.WriteInfoLine(LTF.Files + ": " + s);
			}

			Extents2d extents=Geometry.Extents;
			CoreAPI.WriteInfoLine(LTF.DX + ": " + DALVEREX.DORROTRA.Format.DistToString(drw, extents.Width, false, true));
			CoreAPI.WriteInfoLine(LTF.DY + ": " + DALVEREX.DORROTRA.Format.DistToString(drw, extents.Height, false, true));
			CoreAPI.WriteInfoLine("DB: " + DBID.ToString() + " of " + DBIDParent.ToString() + ",");
		}
		/// <summary>
		/// Geometry is written as one comma list: for each poly its node count, then x, y and bulge
		/// for each node. A four-node poly adds 13 entries. ReadFromXml parses the same layout.
		/// </summary>
		public override void WriteToXml(DIGWriterData wd, ref XmlNode where)
		{
			base.WriteToXml(wd, ref where);
			List<string> strl=new List<string>();
			foreach (Poly2d ply in Geometry) {
				strl.Add(ply.NodeCount.ToString());
				foreach (PolyPoint2d p in ply.Points) {
					strl.Add(Format.RealToStringExact(p.x));
					strl.Add(Format.RealToStringExact(p.y));
					strl.Add(Format.RealToStringExact(p.Bulge));
				}
			}
			wd.WriteString(where, "geometry", String.Join(",", strl.ToArray()));
			wd.WriteReal(where, "grainangle", GrainAngle);
			wd.WriteReal(where, "collarwidth", CollarWidth);
			wd.WriteString(where, "name", Name);
			wd.WriteString(where, "info", Info);
			wd.WriteString(where, "reference", Reference);
			wd.WriteString(where, "storage", Storage);
			wd.WriteString(where, "date", Date.ToString(CultureInfo.InvariantCulture));
			wd.WriteString(where, "user1", User1);
			wd.WriteString(where, "user2", User2);
			wd.WriteString(where, "user3", User3);
			wd.WriteString(where, "user4", User4);
			wd.WriteString(where, "user5", User5);
			wd.WriteReal(where, "sheetvalue", GetSheetValue());
			wd.WriteBool(where, "calcvalue", CalculateAutomatic);
			wd.WriteReal(where, "reltextposx", RelTextPos.X);
			wd.WriteReal(where, "reltextposy", RelTextPos.Y);
			wd.WriteReal(where, "textheight", TextHeight);
			wd.WriteReal(where, "subtextheight", SubtextHeight);
			wd.WriteBool(where, "showtext", ShowText);
			wd.WriteBool(where, "textbelow", TextBelow);
			wd.WriteBool(where, "useclampzones", UseClampZones);
			wd.WriteInteger(where, "extratexts", ExtraTexts.Count);
			wd.WriteInteger(where, "dbid", DBID);
			wd.WriteInteger(where, "dbidparent", DBIDParent);
			wd.WriteInteger(where, "quantity", Quantity);
			wd.WriteReal(where, "costperkg", CostPerKg);
			wd.WriteBool(where, "usecostperkg", UseCostPerKg);
			// Stays -1 when there is no texture, which tells the reader to skip texture lookup.
			int texnode = -1;
			if (Texture != null) {
				Picture soft = Texture.TexImage;
				XmlNode texnodes=wd.Root["textures"];
				if (texnodes == null) {
					texnodes=wd.Document.CreateElement("textures");
					wd.Root.AppendChild(texnodes);
				}
				// The object cache makes sheets that share one Texture write it once under the
				// root "textures" node and reuse its id. A solid texture stores its color text; an
				// image is stored as line-broken Base64 JPEG.
				if (!wd.ObjectCache.TryGetValue(Texture, out texnode)) {
					XmlNode curnode=wd.CreateFIDObject(texnodes, "texture", Texture, out texnode);
					wd.WriteBool(curnode, "Solid", soft == null ? true : false);
					wd.WriteReal(curnode, "Angle", Texture.Angle);
					wd.WriteReal(curnode, "Scale", Texture.Scale);
					wd.WriteReal(curnode, "TransX", Texture.TransX);
					wd.WriteReal(curnode, "TransY", Texture.TransY);
					string data="";
					if (soft == null) {
						data=Texture.SolidColor.ToString();
					} else {
						using (MemoryStream ms=new MemoryStream()) {
							using (Turtle.PictureGDIPlus img = new Turtle.PictureGDIPlus(soft.ToSoftPicture())) {
								img.Image.Save(ms, ImageFormat.Jpeg);
							}
							data=Convert.ToBase64String(ms.ToArray(), Base64FormattingOptions.InsertLineBreaks);
						}
					}
					wd.WriteString(curnode, "Data", data);
				}
				if (texnode >= 0) {
					wd.WriteInteger(where, "texture", texnode);
				}
			}
			wd.WriteInteger(where, "oldtextureselection", texnode);
			wd.WriteMatrix(where, "patterntransform", PatternTransform);
			if (Files.Count > 0) {
				wd.WriteInteger(where, "files", Files.Count);
				for (int i=0; i < Files.Count; i++) {
					wd.WriteString(where, "file_" + i.ToString(), Files[i]);
				}
			}
			if (LockedParts != "") {
				wd.WriteString(where, "lockedparts", LockedParts);
			}
			StringBuilder sb=new StringBuilder();
			int cnt=0;
			// Extra texts become child objects e_0, e_1 and so on, in list order, matching the
			// count written as "extratexts".
			foreach (Entity e in ExtraTexts) {
				int enti;
				XmlNode xnode2=wd.CreateFIDObject(where, "e_" + cnt.ToString(), e, out enti);
				e.WriteToXml(wd, ref xnode2);
				sb.Append(enti);
				sb.Append(' ');
				cnt++;
			}
		}

		/// <summary>
		/// Maps the machine's default zero corner to that corner of the extents. Any other value
		/// gives the bottom-left.
		/// </summary>
		public Point2d GetDefaultSheetCorner(Machine2 mac)
		{
			switch (mac.DefaultZeroCorner) {
			case SheetCorner.LowerLeft:
				return Geometry.Extents.BottomLeft;
			case SheetCorner.LowerRight:
				return Geometry.Extents.BottomRight;
			case SheetCorner.UpperLeft:
				return Geometry.Extents.TopLeft;
			case SheetCorner.UpperRight:
				return Geometry.Extents.TopRight;
			}
			return Geometry.Extents.BottomLeft;
		}

		public override void ReadFromXml(DIGReaderData rd, XmlNode where)
		{
			base.ReadFromXml(rd, where);
			// overwrite z for old files
			Z=-2;
			// Each count is followed by that many x, y, bulge triples parsed with the invariant
			// culture. Every poly is closed and added raw, and the region is normalized once at
			// the end.
			string geostr=rd.ReadString(where, "geometry");
			Geometry=new Region2d();
			string[] geoms=geostr.Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries);
			int i=0;
			while (i < geoms.Length) {
				int cnt=int.Parse(geoms[i++]);
				Poly2d cp=new Poly2d();
				for (int j=0; j < cnt; j++) {
					double x=double.Parse(geoms[i++], CultureInfo.InvariantCulture);
					double y=double.Parse(geoms[i++], CultureInfo.InvariantCulture);
					double bulge=double.Parse(geoms[i++], CultureInfo.InvariantCulture);
					cp.Add(x, y, bulge);
				}
				cp.Closed=true;
				Geometry.AddRaw(cp);
			}
			Geometry.Normalize();
			GrainAngle=rd.ReadReal(where, "grainangle");
			CollarWidth=rd.ReadReal(where, "collarwidth");
			Name=rd.ReadString(where, "name");
			Info=rd.ReadString(where, "info", "");
			Reference=rd.ReadString(where, "reference", "");
			Storage=rd.ReadString(where, "storage", "");
			// When no date is stored, the load time is used.
			Date=DateTime.Now;
			string sdate=rd.ReadString(where, "date", "");
			if (sdate !="") {
				Date=DateTime.Parse(sdate, CultureInfo.InvariantCulture);
			}
			User1=rd.ReadString(where, "user1", "");
			User2=rd.ReadString(where, "user2", "");
			User3=rd.ReadString(where, "user3", "");
			User4=rd.ReadString(where, "user4", "");
			User5=rd.ReadString(where, "user5", "");
			SetSheetValue(rd.ReadReal(where, "sheetvalue", -1));
			CalculateAutomatic=rd.ReadBool(where, "calcvalue", true);
			CostPerKg=rd.ReadReal(where, "costperkg", 0);
			UseCostPerKg=rd.ReadBool(where, "usecostperkg", false);
			double relx=rd.ReadReal(where, "reltextposx");
			double rely=rd.ReadReal(where, "reltextposy");
			RelTextPos=new Point2d(relx, rely);
			TextHeight=rd.ReadReal(where, "textheight");
			SubtextHeight=rd.ReadReal(where, "subtextheight", 10);
			ShowText=rd.ReadBool(where, "showtext");
			TextBelow=rd.ReadBool(where, "textbelow", false);
			UseClampZones=rd.ReadBool(where, "useclampzones", false);

			int extratexts=rd.ReadInteger(where, "extratexts", 0);
			DBID=rd.ReadInteger(where, "dbid", -1);
			DBIDParent=rd.ReadInteger(where, "dbidparent", -1);
			Quantity=rd.ReadInteger(where, "quantity", 0);
			PatternTransform=rd.ReadMatrix(where, "patterntransform", new Matrix2d());
			// A texture id is first looked up in the object cache. Otherwise the root "textures"
			// children are scanned for the matching id attribute, and the built texture is cached
			// for later sheets. A missing textures node throws.
			int texref=rd.ReadInteger(where, "oldtextureselection", -1);
			if (texref >= 0) {
				object o;
				if (!rd.ObjectCache.TryGetValue(texref, out o) || (Texture=o as Texture) == null) {
					XmlElement texnodes=rd.Document.DocumentElement["textures"];
					if (texnodes == null)
						throw new Exception("Texture node not found: "
							+ texref.ToString());
					string fileid=texref.ToString().Trim();
					foreach (XmlNode c in texnodes.ChildNodes) {
						XmlAttribute fida=c.Attributes[Drawing.XmlNodeID];
						if (fida != null && fida.Value == fileid) {
							if (rd.ReadBool(c, "Solid", true)) {
								Texture=new Texture(rd.ReadInteger(c, "Data", 0xFF0000));
							} else {
								// Drawing the decoded image into a fresh bitmap gives one that
								// does not depend on the memory stream, which GDI+ needs kept open
								// for a stream-loaded bitmap.
								MemoryStream ms=new MemoryStream(Convert.FromBase64String(rd.ReadString(c, "Data")));
								System.Drawing.Bitmap hard=new System.Drawing.Bitmap(ms);
								System.Drawing.Bitmap hard2=new System.Drawing.Bitmap(hard.Width, hard.Height);
								using (System.Drawing.Graphics g=System.Drawing.Graphics.FromImage(hard2)) {
									g.DrawImage(hard, 0, 0, hard.Width, hard.Height);
								}
								Texture=new Texture(hard2);
								ms.Dispose();
								hard.Dispose();
								hard2.Dispose();
							}
							Texture.Angle=rd.ReadReal(c, "Angle", 0);
							Texture.Scale=rd.ReadReal(c, "Scale", 1);
							Texture.TransX=rd.ReadReal(c, "TransX", 0);
							Texture.TransY=rd.ReadReal(c, "TransY", 0);
							rd.ObjectCache[texref]=Texture;
						}
					}
				}
			}
			int sheetfilecnt=rd.ReadInteger(where, "files", 0);
			for (int j=0; j<sheetfilecnt; j++)
				Files.Add(rd.ReadString(where, "file_" + j.ToString(), ""));
			LockedParts=rd.ReadString(where, "lockedparts", "");

			// Reads back the e_0, e_1 ... children written by WriteToXml, up to the stored count.
			for (int i1=0; i1<extratexts; i1++) {
				string what="e_" + i1.ToString();
				EntityText et=new EntityText();
				et.ReadFromXml(rd, where[what]);
				ExtraTexts.Add(et);
			}
		}

		/// <summary>
		/// Counts parts whose sample point lies inside both the extents and the geometry of this
		/// sheet, skipping void parts. The sample point is the midpoint of the first arc offset by
		/// -0.001, or the first point when the poly has no edges. Each matching part adds its Tools
		/// count, area and bounding box.
		/// </summary>
		internal void Utils(out int partcnt, out double partarea, out Extents2d partbox)
		{
			var parts=CamAPI.FindAllParts(false);
			Extents2d bx=new Extents2d();
			Extents2d ext=Extents;
			double area=0;
			partcnt=0;
			foreach (LinkListNode<Entity> e in parts) {
				EntityPart ep=e.Data as EntityPart;
				Region2d reg=ep.ToRegion();
				if (reg.Count > 0 && !ep.Part.Part.VoidPart) {
					Point2d sp=reg.Polys[0].Points[0];
					if (reg.Polys[0].EdgeCount > 0) {
						sp=reg.Polys[0].Arc(0).Offset(-0.001).MidPoint;
					}
					if (ext.Contains(sp) && Geometry.Contains(sp)) {
						partcnt+=ep.Tools.Count;
						bx.Append(reg.Extents);
						area+=reg.Area;
					}
				}
			}

			partarea=area;
			partbox=bx;
		}
	}
}
