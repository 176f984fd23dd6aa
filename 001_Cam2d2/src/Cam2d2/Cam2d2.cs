using System.Windows.Forms;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using DALVEREX.Genamo;
using System.Collections.Generic;
using System.Reflection;
using System.Globalization;

namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class A
	{
		public static class TVr
		{
			public const string DWA = "";
			public const string DWB = "";
			public const string DWC = "";
			public const string DWD = "";
			public const string DWE = "";
			public const string DWF = "";
			public const string DWG = "";
			public const string DWH = "";
			public const string DWI = "";
			public const string DWJ = "";
			public const string DWK = "";
			public const string DWL = "";
			public const string DWM = "";
			public const string DWN = "";
			public const string DWO = "";
			public const string DWP = "";
			public const string DWQ = "";
			public const string DWR = "";
			public const string DWS = "";
			public const string DWT = "";
			public const string DWU = "";
			public const string DWV = "";
			public const string DWW = "";
			public const string DWX = "";
			public const string DWY = "";
			public const string DWZ = "";
			public const string DWe = "";
			public const string DWf = "";
			public const string DWg = "";
			public const string DWh = "";
			public const string DWi = "";
			public const string DWj = "";
			public const string DWk = "";
			public const string DWl = "";
			public const string DWm = "";
			public const string DWn = "";
			public const string DWo = "";
			public const string DWp = "";
			public const string DWq = "";
			public const string DWr = "";
			public const string DWs = "";
			public const string DWt = "";
			public const string DWu = "";
			public const string DWv = "";
			public const string DWw = "";
			public const string DWx = "";
			public const string DWy = "";
			public const string DWz = "";
			public const string DXa = "";
			public const string DXb = "";
			public const string DXc = "";
			public const string DXd = "";
			public const string DXe = "";
			public const string DXf = "";
			public const string DXg = "";
			public const string DXh = "";
			public const string DXi = "";
			public const string DXj = "";
			public const string DXk = "";
			public const string DXl = "";
			public const string DXm = "";
			public const string DXn = "";
			public const string DXo = "";
			public const string DXp = "";
			public const string DXq = "";
			public const string DXr = "";
			public const string DXs = "";
			public const string DXt = "";
			public const string DXu = "";
			public const string DXv = "";
			public const string DXw = "";
			public const string DXx = "";
			public const string DXy = "";
			public const string DXz = "";
			public const string DYa = "";
			public const string DYb = "";
			public const string DYc = "";
			public const string DYd = "";
			public const string DYe = "";
			public const string DYf = "";
			public const string DYg = "";
			public const string DYh = "";
			public const string DYi = "";
			public const string DYj = "";
			public const string DYk = "";
			public const string DYl = "";
			public const string DYm = "";
			public const string DYn = "";
			public const string DYo = "";
			public const string DYp = "";
			public const string DYq = "";
			public const string DYr = "";
			public const string DYs = "";
			public const string DYt = "";
			public const string DYu = "";
			public const string DYv = "";
			public const string DYw = "";
			public static string RDr(object p0) => string.Empty;
			public static class DZr
			{
				public static string JPr(int p0, int p1) => string.Empty;
			}
		}
	}
}

namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class CAM
	{
		public static class ap
		{
			public static string tcv() => string.Empty;
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// The folders under the shared folder where the material files and the AWJ speed copies are
	/// kept, metric and inch apart; each ends with a backslash so a file name can follow.
	/// </summary>
	public static class Cam2WPF
	{
		public const string LoadMatDir = "Materials\\";
		public const string LoadMatDirInch = "MaterialsInch\\";
		public const string AWJSpeedValuesDir = "AWJSpeedValues\\";
		public const string AWJSpeedValuesDirInch = "AWJSpeedValuesInch\\";
	}
}

namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty (bs, n, r and draj are searched for with
	// String.Replace, which takes no empty string, so each gets one zero char).
	internal static class CamStrings
	{
		public const string C = "";
		public const string CreatingReports = "";
		public const string DQ = "";
		public const string Doesnotexist = "";
		public const string ErrorRunningPreparationSNowResetting = "";
		public const string Filen = "";
		public const string GSQ = "";
		// The master password is hidden too; null, so no entry (an empty one neither) matches it.
		public const string HARDHAT = null;
		public const string I = "";
		public const string LT = "";
		public const string LTGSPSBGT = "";
		public const string N = "";
		public const string Noarrayxmarrayempty = "";
		public const string PreparationFile = "";
		public const string ProducingReportsNow = "";
		public const string RTRT = "";
		public const string RTlb = "";
		public const string RealFormat = "";
		public const string Report = "";
		public const string Report1 = "";
		public const string ReportFolderNotCreated = "";
		public const string SLTN = "";
		public const string TheReportFilename2 = "";
		public const string TheReportFilenameCost = "";
		public const string ThereSProblemWithTheMachine = "";
		public const string bs = "\0";
		public const string bsbs = "";
		public const string bsdd = "";
		public const string bsn = "";
		public const string bsr = "";
		public const string bst = "";
		public const string draj = "\0";
		public const string h6 = "";
		public const string isconly2AndCost = "";
		public const string job = "";
		public const string n = "\0";
		public const string pleaseUseCtrlF5ToCorrectLast = "";
		public const string r = "\0";
		public const string sb = "";
		public const string sc = "";
		public const string sd = "";
		public const string squotelb = "";
		public const string xxx = "";
	}
}

namespace AutoRes
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex (MachineForm2.2.cs names it as
	// `ad`); its strings are not in the sources, so each one that the callers name is empty.
	internal static class CamStrings1
	{
		public const string NoneStr = "";
		public const string defval = "";
		public const string javamac = "";
		// The file patterns (layoutfilt, lsps, lspsi2, thsfilt): Mono refuses an empty pattern (Windows
		// finds no file for it), so each hidden pattern is one control character that matches no file.
		public const string layoutfilt = "\u0001";
		public const string leadalgfolder = "";
		public const string lsps = "\u0001";
		public const string lspsi2 = "\u0001";
		public const string muheadfolder = "";
		public const string orgenamac = "";
		public const string ppfolder = "";
		public const string somedirjavamac = "";
		public const string somedirmachine = "";
		public const string somedirorgenamac = "";
		public const string staticheadfile = "";
		public const string staticheadfolder = "";
		public const string thsfilt = "\u0001";
		public const string thsnone = "";
		public const string thssheetrequired = "";
		public const string thssheetvaluedir = "";
		public const string unitclose = "";
		public const string unitopen = "";
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Asks for the quality the chain cutting command cuts with.
	/// </summary>
	public class ChainCuttingForm : Form
	{
		private QualityCombo qualityCombo1;

		public ChainCuttingForm()
		{
			Text = "Chain cutting";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(224, 76);

			qualityCombo1 = new QualityCombo() { Left = 8, Top = 8, Width = 208 };
			qualityCombo1.SelectedQuality = Quality.Medium;
			Button ok = new Button() { Text = "OK", Left = 56, Top = 44, Width = 75, DialogResult = DialogResult.OK };
			Button cancel = new Button() { Text = "Cancel", Left = 141, Top = 44, Width = 75, DialogResult = DialogResult.Cancel };
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange(new Control[] { qualityCombo1, ok, cancel });
		}

		public Quality Quality
		{
			get { return qualityCombo1.SelectedQuality; }
		}
	}
}

namespace Cam2d2
{
    /// <summary>
    /// A part's date as the property grid shows it (date only) and DateEditor edits it.
    /// </summary>
    public class Date
    {
        public DateTime dt;

        public Date(DateTime dt)
        {
            this.dt = dt;
        }

        public override string ToString()
        {
            return dt.ToShortDateString();
        }
    }
}

namespace Cam2d2
{
    /// <summary>
    /// Drops a calendar under a Date property; the picked day keeps the time of day of the old
    /// value.
    /// </summary>
    public class DateEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService svc = provider == null ? null :
                (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            Date date = value as Date;
            if (svc == null || date == null) return value;
            MonthCalendar cal = new MonthCalendar() { MaxSelectionCount = 1 };
            cal.SetDate(date.dt);
            cal.DateSelected += delegate { svc.CloseDropDown(); };
            svc.DropDownControl(cal);
            return new Date(cal.SelectionStart.Date + date.dt.TimeOfDay);
        }
    }
}

namespace Cam2d2
{
	/// <summary>
	/// An edge of a contour in the bevel definition tree with the chamfer being edited for it;
	/// contour and idx are the indices of the contour and the edge in the part geometry.
	/// </summary>
	public class EdgeNode : TreeNode
	{
		public Arc2d a;
		public ChamferInfo chamfer;
		public int contour;
		public int idx;

		public EdgeNode(Arc2d a, ChamferInfo chamfer, int contour, int idx)
			: base("Edge " + (idx + 1))
		{
			this.a = a;
			this.chamfer = chamfer;
			this.contour = contour;
			this.idx = idx;
		}
	}
}

namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class Extensions
	{
		public static string jiv() => string.Empty;
		public static string vfp() => string.Empty;
		public static string vfr() => string.Empty;
		public static string vfs() => string.Empty;
		public static string vfu() => string.Empty;
		public static string vgb() => string.Empty;
		public static string vgd() => string.Empty;
		public static string zel() => string.Empty;
		public static string zfn() => string.Empty;
		public static string zfo() => string.Empty;
		public static string zfp() => string.Empty;
		public static string zfq() => string.Empty;
		public static string zfr() => string.Empty;
		public static string zfs() => string.Empty;
		public static string zft() => string.Empty;
		public static string zfu() => string.Empty;
		public static string zfv() => string.Empty;
		public static string zfw() => string.Empty;
		public static string zfx() => string.Empty;
		public static string zfy() => string.Empty;
		public static string zfz() => string.Empty;
		public static string zga() => string.Empty;
		public static string zgb() => string.Empty;
		public static string zgc() => string.Empty;
		public static string zgd() => string.Empty;
	}
}

namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class IGFORMAT
	{
		public const string AUTOTOOLCENTERPOINT = "";
		public const string CUTORDEREXTENTS = "";
		public const string GANTRYOVERLAP = "";
		public const string HEAD6AXIS = "";
		public const string HEADCLEARMAX = "";
		public const string HEADDRILLLIMIT = "";
		public const string HEADDRILLMAX = "";
		public const string HEADDRILLSAFEHEIGHTMIN = "";
		public const string HEADTOGETHER = "";
		public const string IGEMSDATE = "";
		public const string LASEROPTIMIZEDIAMETER = "";
		public const string MATERIALLENGTH = "";
		public const string MATERIALNAME = "";
		public const string MATERIALQUANTITY = "";
		public const string MATERIALWIDTH = "";
		public const string MAXGANTRYDIFF = "";
		public const string MINGANTRYCLEARANCE = "";
		public const string MOVETOSAFEHEIGHT = "";
		public const string NESTDISTANCE = "";
		public const string PARTLIST = "";
		public const string PFILEDATE = "";
		public const string PROGSTOP = "";
		public const string SHARDLIST = "";
		public const string SHTRDISTMIN = "";
		public const string TILESCOLS = "";
		public const string TILESDX = "";
		public const string TILESDY = "";
		public const string TILESROWS = "";
		public const string UNITSYSTEM = "";
		public const string USERTUBEMODE = "";
		public const string XMAXORDER = "";
		public const string ZEROPOINT = "";
	}
}

namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class KaoAp
	{
		public static class vr
		{
			public const string zr = "";
		}
	}
}

namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class KeyValues
	{
		public const string NO_NAME = "";
		public const string PARTID_ALTERNATIVECOLOR = "";
		public const string PARTID_COMMONCUT = "";
		public const string PARTID_CUSTOMERNAME = "";
		public const string PARTID_DATENAME = "";
		public const string PARTID_DBIDNAME = "";
		public const string PARTID_FILLER = "";
		public const string PARTID_GUIDNAME = "";
		public const string PARTID_HASALTERNATIVECOLOR = "";
		public const string PARTID_NAMENAME = "";
		public const string PARTID_PRIORITY = "";
		public const string PARTID_QUANTITYNAME = "";
		public const string PARTID_ROT = "";
		public const string PARTID_USEHOLES = "";
		public const string PARTID_USER1 = "";
		public const string PARTID_USER2 = "";
		public const string PARTID_USER3 = "";
		public const string PARTID_USER4 = "";
		public const string PARTID_USER5 = "";
	}
}

namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class LayoutResourceExtensions
	{
		public static string AutomaticToolSelection() => string.Empty;
		public static string AxisDirection() => string.Empty;
		public static string AxisDirectionItem1() => string.Empty;
		public static string AxisDirectionItem2() => string.Empty;
		public static string AxisDirectionItem3() => string.Empty;
		public static string AxisDirectionItem4() => string.Empty;
		public static string AxisDirectionItem5() => string.Empty;
		public static string AxisDirectionItem6() => string.Empty;
		public static string AxisDirectionItem7() => string.Empty;
		public static string AxisDirectionItem8() => string.Empty;
		public static string BarLength() => string.Empty;
		public static string Button1() => string.Empty;
		public static string Button2() => string.Empty;
		public static string Button3() => string.Empty;
		public static string Button5() => string.Empty;
		public static string ByHeightSensor1() => string.Empty;
		public static string ByHeightSensor2() => string.Empty;
		public static string ByHeightSensor3() => string.Empty;
		public static string CNCMovableToolDistance() => string.Empty;
		public static string ClampBottom() => string.Empty;
		public static string ClampLeft() => string.Empty;
		public static string ClampRight() => string.Empty;
		public static string ClampTop() => string.Empty;
		public static string ClosestToolSpacing() => string.Empty;
		public static string ComboBox1() => string.Empty;
		public static string ComboBox1Item1() => string.Empty;
		public static string ComboBox1Item2() => string.Empty;
		public static string ComboBox1Item3() => string.Empty;
		public static string ComboBox1Item4() => string.Empty;
		public static string CoordinateToFirst() => string.Empty;
		public static string CoordinateToUsed() => string.Empty;
		public static string DrillAdjustableOffsets() => string.Empty;
		public static string DrillOffsetCNC() => string.Empty;
		public static string DrillOffsetController() => string.Empty;
		public static string DrillOnAll() => string.Empty;
		public static string DrillOnFirst() => string.Empty;
		public static string DrillToolPos() => string.Empty;
		public static string DrillXOffset() => string.Empty;
		public static string DrillYOffset() => string.Empty;
		public static string DrillZOffset() => string.Empty;
		public static string DrillingExtraDelay() => string.Empty;
		public static string FixedSpeed() => string.Empty;
		public static string FixedZAxis() => string.Empty;
		public static string GridDist() => string.Empty;
		public static string GridHor() => string.Empty;
		public static string GridVer() => string.Empty;
		public static string GroupBox1() => string.Empty;
		public static string GroupBox13() => string.Empty;
		public static string GroupBox6() => string.Empty;
		public static string HasDrillingTools() => string.Empty;
		public static string InkjetSpeed() => string.Empty;
		public static string Label10() => string.Empty;
		public static string Label100() => string.Empty;
		public static string Label101() => string.Empty;
		public static string Label102() => string.Empty;
		public static string Label103() => string.Empty;
		public static string Label11() => string.Empty;
		public static string Label13() => string.Empty;
		public static string Label14() => string.Empty;
		public static string Label145() => string.Empty;
		public static string Label146() => string.Empty;
		public static string Label147() => string.Empty;
		public static string Label148() => string.Empty;
		public static string Label149() => string.Empty;
		public static string Label150() => string.Empty;
		public static string Label16() => string.Empty;
		public static string Label17() => string.Empty;
		public static string Label172() => string.Empty;
		public static string Label18() => string.Empty;
		public static string Label19() => string.Empty;
		public static string Label2() => string.Empty;
		public static string Label20() => string.Empty;
		public static string Label24() => string.Empty;
		public static string Label25() => string.Empty;
		public static string Label26() => string.Empty;
		public static string Label27() => string.Empty;
		public static string Label28() => string.Empty;
		public static string Label3() => string.Empty;
		public static string Label30() => string.Empty;
		public static string Label31() => string.Empty;
		public static string Label4() => string.Empty;
		public static string Label5() => string.Empty;
		public static string Label6() => string.Empty;
		public static string Label62() => string.Empty;
		public static string Label7() => string.Empty;
		public static string Label75() => string.Empty;
		public static string Label76() => string.Empty;
		public static string Label77() => string.Empty;
		public static string Label78() => string.Empty;
		public static string Label79() => string.Empty;
		public static string Label8() => string.Empty;
		public static string Label89() => string.Empty;
		public static string Label9() => string.Empty;
		public static string Lbl1() => string.Empty;
		public static string Lbl2() => string.Empty;
		public static string Lbl3() => string.Empty;
		public static string Lbl4() => string.Empty;
		public static string ManualMovableToolDistance() => string.Empty;
		public static string MarkToolPos() => string.Empty;
		public static string MarkXOffset() => string.Empty;
		public static string MarkYOffset() => string.Empty;
		public static string MarkZOffset() => string.Empty;
		public static string MarkingCuttingTool() => string.Empty;
		public static string MarkingFontLabel() => string.Empty;
		public static string MarkingLabelDir() => string.Empty;
		public static string MarkingLabelDirItem1() => string.Empty;
		public static string MarkingLabelDirItem2() => string.Empty;
		public static string MarkingLabelDirItem3() => string.Empty;
		public static string MarkingLabelHeight() => string.Empty;
		public static string MarkingOffsetCNC() => string.Empty;
		public static string MarkingOffsetController() => string.Empty;
		public static string MarkingSelectFontBtn() => string.Empty;
		public static string MarkingSpecial() => string.Empty;
		public static string MaxToolDistance() => string.Empty;
		public static string MeasureOffsetbyCNC() => string.Empty;
		public static string MeasureOffsetbyController() => string.Empty;
		public static string MinToolDistance() => string.Empty;
		public static string MovableZ1() => string.Empty;
		public static string MovableZ2() => string.Empty;
		public static string MovableZ3() => string.Empty;
		public static string MovableZAxis() => string.Empty;
		public static string MovingSpeed() => string.Empty;
		public static string NumberOfTools() => string.Empty;
		public static string NumberOfZAxis() => string.Empty;
		public static string Panel12() => string.Empty;
		public static string Panel15() => string.Empty;
		public static string Panel16() => string.Empty;
		public static string Panel17() => string.Empty;
		public static string Panel18() => string.Empty;
		public static string Panel19() => string.Empty;
		public static string Panel20() => string.Empty;
		public static string Panel25() => string.Empty;
		public static string Panel26() => string.Empty;
		public static string Panel27() => string.Empty;
		public static string Panel33() => string.Empty;
		public static string Panel5() => string.Empty;
		public static string ParkNonUsedTools() => string.Empty;
		public static string PictureBox1() => string.Empty;
		public static string PictureBox10() => string.Empty;
		public static string PictureBox2() => string.Empty;
		public static string SimBottom() => string.Empty;
		public static string SimHeight() => string.Empty;
		public static string SimLeft() => string.Empty;
		public static string SimRight() => string.Empty;
		public static string SimTop() => string.Empty;
		public static string SimUse() => string.Empty;
		public static string SimWidth() => string.Empty;
		public static string SizeInX() => string.Empty;
		public static string SizeInY() => string.Empty;
		public static string SpeedInterpolationCNC() => string.Empty;
		public static string SpeedInterpolationMachine() => string.Empty;
		public static string SwapG2G3() => string.Empty;
		public static string TabControl1() => string.Empty;
		public static string TabPage1() => string.Empty;
		public static string TabPage1Tag() => string.Empty;
		public static string TabPage2() => string.Empty;
		public static string TabPage2Tag() => string.Empty;
		public static string TabPage3() => string.Empty;
		public static string ToolDistance() => string.Empty;
		public static string ToolOutsideDiameter() => string.Empty;
		public static string UseClamps() => string.Empty;
		public static string ZAxisAcceleration() => string.Empty;
		public static string ZAxisMeasure() => string.Empty;
		public static string ZAxisPneumaticStroke() => string.Empty;
		public static string ZAxisSensor() => string.Empty;
		public static string ZAxisSpeed() => string.Empty;
		public static string ZMeasureMaxPoints() => string.Empty;
		public static string ZMeasureStartDistance() => string.Empty;
		public static string ZMeasureXOffset() => string.Empty;
		public static string ZMeasureYOffset() => string.Empty;
		public static string ZPiercingCNC() => string.Empty;
		public static string ZPiercingSensor() => string.Empty;
	}
}

namespace Cam2d2
{
	/// <summary>
	/// A loop stored on a cut: the corner where it goes and its radius (0 means no loop).
	/// </summary>
	public class LoopInfo
	{
		public double Radius;
		public Point2d Pos;

		public LoopInfo(double radius, Point2d pos)
		{
			Radius = radius;
			Pos = pos;
		}

		public LoopInfo(LoopInfo tocopy)
		{
			Radius = tocopy.Radius;
			Pos = new Point2d(tocopy.Pos);
		}
	}
}

namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty (ier, ies, iej and iet are searched for
	// with String.Replace, which takes no empty string, so each gets one zero char, as in ad.ajm).
	internal static class M
	{
		public static string dkb() => string.Empty;
		public static string edn() => string.Empty;
		public static string iej() => "\0";
		public static string ier() => "\0";
		public static string ies() => "\0";
		public static string iet() => "\0";
		public static string jqa() => string.Empty;
		public static string ksa() => string.Empty;
		public static string ktp() => string.Empty;
		public static string spd() => string.Empty;
		public static string spe() => string.Empty;
		public static string spg() => string.Empty;
		public static string sph() => string.Empty;
	}
}

namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class MapMessages
	{
		public const string Message150293 = "";
		public const string Message196 = "";
		public const string Message2 = "";
		public const string Message2989 = "";
		public const string Message2990 = "";
		public const string Message2991 = "";
		public const string Message4008 = "";
		public const string Message4009 = "";
		public const string Message4010 = "";
		public const string Message4011 = "";
		public const string Message4012 = "";
		public const string Message4050 = "";
		public const string Message4051 = "";
		public const string Message4052 = "";
		public const string Message4053 = "";
		public const string Message4054 = "";
		public const string Message4055 = "";
		public const string Message4056 = "";
		public const string Message4057 = "";
		public const string Message4059 = "";
		public const string Message4060 = "";
		public const string Message4061 = "";
		public const string Message4062 = "";
		public const string Message4063 = "";
		public const string Message4064 = "";
		public const string Message4065 = "";
		public const string Message4066 = "";
		public const string Message4067 = "";
		public const string Message4068 = "";
		public const string Message4069 = "";
		public const string Message4070 = "";
		public const string Message4071 = "";
		public const string Message4072 = "";
		public const string Message4073 = "";
		public const string Message4074 = "";
		public const string Message4075 = "";
		public const string Message4076 = "";
		public const string Message4077 = "";
		public const string Message4078 = "";
		public const string Message4079 = "";
		public const string Message4080 = "";
		public const string Message4081 = "";
		public const string Message4082 = "";
		public const string Message4083 = "";
		public const string Message4084 = "";
		public const string Message4085 = "";
		public const string Message4086 = "";
		public const string Message4087 = "";
		public const string Message4088 = "";
		public const string Message4089 = "";
		public const string Message4090 = "";
		public const string Message4091 = "";
		public const string Message4092 = "";
		public const string Message4093 = "";
		public const string Message4094 = "";
		public const string Message4095 = "";
		public const string Message4096 = "";
		public const string Message4097 = "";
		public const string Message4098 = "";
		public const string Message4099 = "";
		public const string Message4100 = "";
		public const string Message4101 = "";
		public const string Message4102 = "";
		public const string Message4103 = "";
		public const string Message4104 = "";
		public const string Message4105 = "";
		public const string Message4106 = "";
		public const string Message4107 = "";
		public const string Message4108 = "";
		public const string Message4109 = "";
		public const string Message4110 = "";
		public const string Message4111 = "";
		public const string Message4112 = "";
		public const string Message4113 = "";
		public const string Message4114 = "";
		public const string Message4115 = "";
		public const string Message4116 = "";
		public const string Message4117 = "";
		public const string Message4118 = "";
		public const string Message4119 = "";
		public const string Message4120 = "";
		public const string Message4121 = "";
		public const string Message4122 = "";
		public const string Message4123 = "";
		public const string Message4124 = "";
		public const string Message4125 = "";
		public const string Message4126 = "";
		public const string Message4127 = "";
		public const string Message4128 = "";
		public const string Message4129 = "";
		public const string Message4130 = "";
		public const string Message4131 = "";
		public const string Message4132 = "";
		public const string Message4133 = "";
		public const string Message4134 = "";
		public const string Message4135 = "";
		public const string Message4136 = "";
		public const string Message4137 = "";
		public const string Message4138 = "";
		public const string Message4139 = "";
		public const string Message4140 = "";
		public const string Message4141 = "";
		public const string Message4142 = "";
		public const string Message4143 = "";
		public const string Message4144 = "";
		public const string Message4145 = "";
		public const string Message4146 = "";
		public const string Message4147 = "";
		public const string Message4148 = "";
		public const string Message4149 = "";
		public const string Message4150 = "";
		public const string Message4151 = "";
		public const string Message4152 = "";
		public const string Message4153 = "";
		public const string Message4154 = "";
		public const string Message4155 = "";
		public const string Message4156 = "";
		public const string Message4157 = "";
		public const string Message4158 = "";
		public const string Message4159 = "";
		public const string Message4160 = "";
		public const string Message4161 = "";
		public const string Message4162 = "";
		public const string Message4163 = "";
		public const string Message4164 = "";
		public const string Message4165 = "";
		public const string Message4166 = "";
		public const string Message4167 = "";
		public const string Message4168 = "";
		public const string Message4169 = "";
		public const string Message4170 = "";
		public const string Message4171 = "";
		public const string Message4172 = "";
		public const string Message4173 = "";
		public const string Message4174 = "";
		public const string Message4175 = "";
		public const string Message4176 = "";
		public const string Message4177 = "";
		public const string Message4178 = "";
		public const string Message4179 = "";
		public const string Message4180 = "";
		public const string Message4181 = "";
		public const string Message4182 = "";
		public const string Message4183 = "";
		public const string Message4184 = "";
		public const string Message4185 = "";
		public const string Message4186 = "";
		public const string Message4187 = "";
		public const string Message4188 = "";
		public const string Message4189 = "";
		public const string Message4190 = "";
		public const string Message4191 = "";
		public const string Message4192 = "";
		public const string Message4193 = "";
		public const string Message4194 = "";
		public const string Message4195 = "";
		public const string Message4196 = "";
		public const string Message4197 = "";
		public const string Message4198 = "";
		public const string Message4199 = "";
		public const string Message4200 = "";
		public const string Message4201 = "";
		public const string Message4202 = "";
		public const string Message4203 = "";
		public const string Message4204 = "";
		public const string Message4205 = "";
		public const string Message4206 = "";
		public const string Message4207 = "";
		public const string Message4208 = "";
		public const string Message4209 = "";
		public const string Message4212 = "";
		public const string Message4213 = "";
		public const string Message4214 = "";
		public const string Message4215 = "";
		public const string Message4216 = "";
		public const string Message4217 = "";
		public const string Message4218 = "";
		public const string Message4219 = "";
		public const string Message4220 = "";
		public const string Message4221 = "";
		public const string Message4222 = "";
		public const string Message4223 = "";
		public const string Message4224 = "";
		public const string Message4225 = "";
		public const string Message4226 = "";
		public const string Message4227 = "";
		public const string Message4228 = "";
		public const string Message4229 = "";
		public const string Message4230 = "";
		public const string Message50 = "";
		public const string Message5300 = "";
		public const string Message5301 = "";
		public const string Message5302 = "";
		public const string Message861923 = "";
		public const string MessageDataPointProbeDir = "";
		public const string MessageStandard = "";
	}
}

namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class Messages
	{
		public const string BackViewToolTip = "";
		public const string BottomViewToolTip = "";
		public const string DegreeMark = "";
		public const string ESCToCancel = "";
		public const string FrontViewToolTip = "";
		public const string LeftViewToolTip = "";
		public const string LegendMinValueText1 = "";
		public const string LegendTitleFontName = "";
		public const string MSKOr = "";
		public const string PanButtonToolTip = "";
		public const string RCBAngle = "";
		public const string RCBMaxAngleCfg = "";
		public const string RCBSect = "";
		public const string RightViewToolTip = "";
		public const string TopViewToolTip = "";
		public const string TrackballButtonToolTip = "";
		public const string ViewportLegendSubtitle1 = "";
		public const string ViewportLegendTitle1 = "";
		public const string WorldSymbolNA = "";
		public const string WorldSymbolX = "";
		public const string WorldSymbolY = "";
		public const string WorldSymbolZ = "";
		public const string ZoomFitButtonToolTip = "";
		public const string ZoomToolTip = "";
		public const string ZoomWindowButtonToolTip = "";
	}
}

namespace Cam2d2
{
    /// <summary>
    /// A tree view where Ctrl+click adds or removes a node from the selection and Shift+click
    /// selects the nodes between the last selected one and the clicked one (at the same level);
    /// a plain click selects the clicked node alone. Selected nodes are drawn highlighted.
    /// </summary>
    public class MultiSelectTreeview : TreeView
    {
        private List<TreeNode> selectedNodes = new List<TreeNode>();
        private TreeNode lastNode;

        public List<TreeNode> SelectedNodes
        {
            get { return selectedNodes; }
            set
            {
                Unpaint();
                selectedNodes = value ?? new List<TreeNode>();
                Paint();
            }
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            base.OnBeforeSelect(e);
            bool ctrl = (ModifierKeys & Keys.Control) != 0;
            bool shift = (ModifierKeys & Keys.Shift) != 0;
            if (ctrl && selectedNodes.Contains(e.Node))
            {
                e.Cancel = true;
                Unpaint();
                selectedNodes.Remove(e.Node);
                Paint();
            }
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            bool ctrl = (ModifierKeys & Keys.Control) != 0;
            bool shift = (ModifierKeys & Keys.Shift) != 0;
            Unpaint();
            if (ctrl)
            {
                if (!selectedNodes.Contains(e.Node)) selectedNodes.Add(e.Node);
            }
            else if (shift && lastNode != null && lastNode.Parent == e.Node.Parent)
            {
                TreeNodeCollection level = e.Node.Parent == null ? Nodes : e.Node.Parent.Nodes;
                int a = lastNode.Index, b = e.Node.Index;
                for (int i = System.Math.Min(a, b); i <= System.Math.Max(a, b); i++)
                    if (!selectedNodes.Contains(level[i])) selectedNodes.Add(level[i]);
            }
            else
            {
                selectedNodes.Clear();
                selectedNodes.Add(e.Node);
            }
            lastNode = e.Node;
            Paint();
            base.OnAfterSelect(e);
        }

        private void Paint()
        {
            foreach (TreeNode n in selectedNodes)
            {
                n.BackColor = System.Drawing.SystemColors.Highlight;
                n.ForeColor = System.Drawing.SystemColors.HighlightText;
            }
        }

        private void Unpaint()
        {
            foreach (TreeNode n in selectedNodes)
            {
                n.BackColor = BackColor;
                n.ForeColor = ForeColor;
            }
        }
    }
}

namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class NCMessage
	{
		public const string CAM_FORM2_NCLISP_5 = "";
		public const string CAM_FORM2_NCLISP_6 = "";
		public const string CAM_FORM2_NESTPARTSLIST_60 = "";
		public const string CAM_FORM2_NESTPARTSLIST_61 = "";
		public const string CAM_FORM2_NESTPARTSLIST_62 = "";
		public const string LOCSTR__ADVHMARKPRIM = "";
		public const string LOCSTR__DRILLINGMESSAGE = "";
		public const string LOCSTR__DRILLPRIM = "";
		public const string LOCSTR__EMPTY = "";
		public const string LOCSTR__INIT = "";
		public const string LOCSTR__PAUSEMESSAGE = "";
		public const string LOCSTR__PREPIERCINGMESSAGE = "";
		public const string LOCSTR__SWATCHES_2 = "";
		public const string LOCSTR__TAK = "";
		public const string LOCSTR__TOOLSETMESSAGE = "";
		public const string LOCSTR__TOOLSETMESSAGE_M = "";
		public const string LOCSTR__WPARTMESSAGE = "";
		public const string LOCSTR__ZIPMESSAGE = "";
	}
}

namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty (DOUBLE_QUOTE, DOUBLE_QUOTE_ and
	// SEMI_COLON are searched for with String.Replace, which takes no empty string, so each gets
	// one zero char).
	internal static class Param
	{
		public const string CANNOT_FIND_REPORT_ = "";
		public const string COMMA_ESCAPE_ = "";
		public const string DB_COLUMN_PART_INFO = "";
		public const string DOUBLE_QUOTE = "\0";
		public const string DOUBLE_QUOTE_ = "\0";
		public const string DOUBLE_QUOTE_DQ_ESCAPE_ = "";
		public const string DOUBLE_QUOTE_ESCAPE_ = "";
		public const string EXT_PDF_DOT = "";
		public const string FUNC_ARC = "";
		public const string FUNC_INKJET_ARC = "";
		public const string FUNC_INKJET_LINE = "";
		public const string FUNC_LINE = "";
		public const string LBL_ABRASIVE_FLOW = "";
		public const string LBL_ABRASIVE_QUALITY = "";
		public const string LBL_AVERAGE = "";
		public const string LBL_AVERAGE_TIME = "";
		public const string LBL_CNCFILE = "";
		public const string LBL_CUSTOMER = "";
		public const string LBL_CUTTING_LENGTH = "";
		public const string LBL_CUTTING_TIME = "";
		public const string LBL_DATE = "";
		public const string LBL_DRAWING = "";
		public const string LBL_FILES = "";
		public const string LBL_LENGTH = "";
		public const string LBL_MACHINE = "";
		public const string LBL_MARKING_LENGTH = "";
		public const string LBL_MARKING_TIME = "";
		public const string LBL_MATERIAL = "";
		public const string LBL_MAX = "";
		public const string LBL_MIN = "";
		public const string LBL_NAME = "";
		public const string LBL_NOZZLE_DIAMETER = "";
		public const string LBL_ORIFICE_DIAMETER = "";
		public const string LBL_PART_CUTTING_LENGTH = "";
		public const string LBL_PART_NAME = "";
		public const string LBL_PART_TOTAL_TIME = "";
		public const string LBL_PIERCING_TIME = "";
		public const string LBL_POSTPROCESSOR = "";
		public const string LBL_PRESSURE = "";
		public const string LBL_QUANTITY = "";
		public const string LBL_RAPID_LENGTH = "";
		public const string LBL_RAPID_TIME = "";
		public const string LBL_SINGLE_TIME = "";
		public const string LBL_SIZEX = "";
		public const string LBL_SIZEY = "";
		public const string LBL_SPEEDS = "";
		public const string LBL_THICKNESS = "";
		public const string LBL_TIME = "";
		public const string LBL_TIME_HEADER = "";
		public const string LBL_TOOL_DIAMETER = "";
		public const string LBL_TOOL_SETUP = "";
		public const string LBL_TOTAL_TIME = "";
		public const string LBL_VARIOUS = "";
		public const string LBL_WEIGHT = "";
		public const string NEW_LINE_NL_ESCAPE_ = "";
		public const string PARTS_DB = "";
		public const string REPORT2_DEFAULT_TEMPLATE = "";
		public const string REPORT2_DEFAULT_TEMPLATE_FILE = "";
		public const string REPORT2_FOLDER = "";
		public const string REPORT_FOLDER = "";
		public const string RPT_ABRASIVE_WEIGHT = "";
		public const string RPT_ALLPARTS_COUNT = "";
		public const string RPT_ALLPARTS_COUNT_TAG = "";
		public const string RPT_ALLPART_AREA = "";
		public const string RPT_ALLPART_CUSTOMER = "";
		public const string RPT_ALLPART_DATE = "";
		public const string RPT_ALLPART_EMF = "";
		public const string RPT_ALLPART_HEIGHT = "";
		public const string RPT_ALLPART_NAME = "";
		public const string RPT_ALLPART_NAMECOUNT = "";
		public const string RPT_ALLPART_WEIGHT = "";
		public const string RPT_ALLPART_WIDTH = "";
		public const string RPT_AVERAGE_FEED = "";
		public const string RPT_CNCFILE = "";
		public const string RPT_CNCFILE_PATH = "";
		public const string RPT_CUTTING_LENGTH = "";
		public const string RPT_CUTTING_TIME = "";
		public const string RPT_DATE = "";
		public const string RPT_DRAWING = "";
		public const string RPT_DRAWING_PATH = "";
		public const string RPT_DRILL_TIME = "";
		public const string RPT_JOB_HEIGHT = "";
		public const string RPT_JOB_WIDTH = "";
		public const string RPT_MARKING_LENGTH = "";
		public const string RPT_MARKING_TIME = "";
		public const string RPT_MAX_FEED = "";
		public const string RPT_MIN_FEED = "";
		public const string RPT_PARTS_WEIGHT = "";
		public const string RPT_PART_AREA = "";
		public const string RPT_PART_AREA_TAG = "";
		public const string RPT_PART_AVERAGE_CUTTING_LENGTH = "";
		public const string RPT_PART_AVERAGE_CUTTING_LENGTH_TAG = "";
		public const string RPT_PART_AVERAGE_MARKING_LENGTH = "";
		public const string RPT_PART_AVERAGE_MARKING_LENGTH_TAG = "";
		public const string RPT_PART_AVERAGE_RAPID_LENGTH = "";
		public const string RPT_PART_AVERAGE_RAPID_LENGTH_TAG = "";
		public const string RPT_PART_AVERAGE_TIME = "";
		public const string RPT_PART_AVERAGE_TIME_TAG = "";
		public const string RPT_PART_COPIES = "";
		public const string RPT_PART_COPIES_SINGLE = "";
		public const string RPT_PART_COPIES_SINGLE_TAG = "";
		public const string RPT_PART_COPIES_TAG = "";
		public const string RPT_PART_CUSTOMER = "";
		public const string RPT_PART_CUTTING_LENGTH = "";
		public const string RPT_PART_CUTTING_LENGTH_TAG = "";
		public const string RPT_PART_CUTTING_TIME = "";
		public const string RPT_PART_CUTTING_TIME_TAG = "";
		public const string RPT_PART_DATE = "";
		public const string RPT_PART_DB_INFO = "";
		public const string RPT_PART_DETAILS = "";
		public const string RPT_PART_DRILL_TIME = "";
		public const string RPT_PART_DRILL_TIME_TAG = "";
		public const string RPT_PART_EMF = "";
		public const string RPT_PART_HEIGHT = "";
		public const string RPT_PART_HEIGHT_TAG = "";
		public const string RPT_PART_MARKING_LENGTH = "";
		public const string RPT_PART_MARKING_LENGTH_TAG = "";
		public const string RPT_PART_MARKING_TIME = "";
		public const string RPT_PART_MARKING_TIME_TAG = "";
		public const string RPT_PART_NAME = "";
		public const string RPT_PART_NAMECOUNT = "";
		public const string RPT_PART_NAMECOUNT_TAG = "";
		public const string RPT_PART_PIERCING_TIME = "";
		public const string RPT_PART_PIERCING_TIME_TAG = "";
		public const string RPT_PART_RAPID_LENGTH = "";
		public const string RPT_PART_RAPID_LENGTH_TAG = "";
		public const string RPT_PART_RAPID_TIME = "";
		public const string RPT_PART_RAPID_TIME_TAG = "";
		public const string RPT_PART_SINGLE_TIME = "";
		public const string RPT_PART_SINGLE_TIME_TAG = "";
		public const string RPT_PART_TOTAL_TIME = "";
		public const string RPT_PART_TOTAL_TIME_TAG = "";
		public const string RPT_PART_WEIGHT = "";
		public const string RPT_PART_WEIGHT_TAG = "";
		public const string RPT_PART_WIDTH = "";
		public const string RPT_PART_WIDTH_TAG = "";
		public const string RPT_PIERCING_TIME = "";
		public const string RPT_POSTPROCESSOR = "";
		public const string RPT_RAPID_LENGTH = "";
		public const string RPT_RAPID_TIME = "";
		public const string RPT_SENSOR_TIME = "";
		public const string RPT_SHEET_EMF = "";
		public const string RPT_SHEET_HEIGHT = "";
		public const string RPT_SHEET_IMAGE = "";
		public const string RPT_SHEET_INFO = "";
		public const string RPT_SHEET_NAME = "";
		public const string RPT_SHEET_WIDTH = "";
		public const string RPT_SUBROUTINE = "";
		public const string RPT_TIME = "";
		public const string RPT_TOOLSET = "";
		public const string RPT_TOOLSETS = "";
		public const string RPT_TOOLS_TABLE = "";
		public const string RPT_TOOL_DIAMETER = "";
		public const string RPT_TOTAL_TIME = "";
		public const string RPT_USED_HEIGHT = "";
		public const string RPT_USED_WIDTH = "";
		public const string RPT_UTILIZATION = "";
		public const string RPT_VARIOUS_TIME = "";
		public const string SEMI_COLON = "\0";
		public const string SEMI_COLON_ESCAPE_ = "";
		public const string SQL_SELECT_PART = "";
		public const string TOOLSET_PREFIX = "";
		public const string US_OUT = "";
	}
}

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

namespace Cam2d2
{
	/// <summary>
	/// What an IPolySorter gives back: the polys in cutting order and the tool position it
	/// started from.
	/// </summary>
	public class PolySortResult
	{
		public List<Poly2d> Polys;
		public Point2d ToolPos;

		public PolySortResult(List<Poly2d> polys, Point2d toolpos)
		{
			Polys = polys;
			ToolPos = toolpos;
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Helpers shared by the IPolySorter implementations.
	/// </summary>
	public static class PolySorter
	{
		/// <summary>
		/// The point a poly is sorted by: the Tag point set by an earlier sort, else its start (the
		/// rule LevSort.SortPos uses). A copy is returned, since point sorters move the points they
		/// are given.
		/// </summary>
		public static Point2d SortPoint(Poly2d p)
		{
			if (p.Tag is Point2d)
				return new Point2d(p.Tag as Point2d);
			return new Point2d(p.Start);
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Drop-down list of the cutting qualities, each shown by its Description.
	/// </summary>
	public class QualityCombo : System.Windows.Forms.UserControl
	{
		public delegate void SelectedQualityChangedHandler(object sender, EventArgs e);

		[Category("Action")]
		[Description("Fires when another quality is selected.")]
		public event SelectedQualityChangedHandler SelectedQualityChanged;

		private System.Windows.Forms.ComboBox comboBox1;

		public QualityCombo()
		{
			comboBox1 = new System.Windows.Forms.ComboBox();
			comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBox1.Dock = DockStyle.Fill;
			for (Quality q = Quality.XRough; q <= Quality.XFine; q++)
				comboBox1.Items.Add(new Item<Quality>(q));
			comboBox1.SelectedIndexChanged += comboBox1_SelectedIndexChanged;
			Controls.Add(comboBox1);
			Height = comboBox1.Height;
		}

		/// <summary>
		/// Quality.None when nothing is selected; setting None clears the selection.
		/// </summary>
		public Quality SelectedQuality
		{
			get
			{
				Item<Quality> it = comboBox1.SelectedItem as Item<Quality>;
				return it == null ? Quality.None : it.Value;
			}
			set
			{
				comboBox1.SelectedIndex = Item<Quality>.IndexOf(comboBox1, value);
			}
		}

		/// <summary>
		/// The names of the five qualities, XRough to XFine; they are the same for every machine
		/// type.
		/// </summary>
		public static string[] GetQualityStrings(MachineType type)
		{
			string[] res = new string[5];
			for (Quality q = Quality.XRough; q <= Quality.XFine; q++)
				res[(int)q] = new Item<Quality>(q).ToString();
			return res;
		}

		private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (SelectedQualityChanged != null)
				SelectedQualityChanged(this, e);
		}

		/// <summary>
		/// A list entry holding an enum value, shown by the value's Description.
		/// </summary>
		internal class Item<T>
		{
			public T Value;
			public Item(T value)
			{
				Value = value;
			}
			public override string ToString()
			{
				FieldInfo fi = typeof(T).GetField(Value.ToString());
				DescriptionAttribute da = fi == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute));
				return da != null ? da.Description : Value.ToString();
			}
			public static int IndexOf(ComboBox combo, T value)
			{
				for (int i = 0; i < combo.Items.Count; i++)
				{
					if (((Item<T>)combo.Items[i]).Value.Equals(value))
						return i;
				}
				return -1;
			}
		}
	}
}

namespace Cam2d2
{
	/// <summary>
	/// A rapid of a part's toolpath that the Break Toolpath command can pick: its path in world
	/// space, the operation index where the toolpath splits, and whether the operation at that
	/// index (a PrepRapid) is dropped.
	/// </summary>
	internal class RapidDef
	{
		public Poly2d Geom;
		public int Index;
		public bool Remove;

		public RapidDef(Poly2d geom, int index, bool remove)
		{
			Geom = geom;
			Index = index;
			Remove = remove;
		}
	}
}

namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class ReverseString
	{
		public const string B1JN3m0AJ7gvlwFJ7uWi = "";
		public const string HolesCommandId = "";
		public const string IN1Ypm3K6ahGLZYwplIx = "";
		public const string Rvbe04cvO0DhQSoyqa32 = "";
		public const string TEOb2H2OKWIQlaBN8Pj2 = "";
		public const string Xwvoqlhv41bBEklju1Ep = "";
		public const string YvSPXEoYRdgL1rfQo0ls = "";
		public const string _33AQjKXWEubrUneKJo9W = "";
		public const string _4TP8S9SqIYPQslSLzfwX = "";
		public const string _65mrYx1jLxj1JvcAOcIG = "";
		public const string d6WtHQYkdD4TBngnBpP7 = "";
		public const string ifB2TyPcfWznLZfV94au = "";
		public const string jVnX7iJ0vD3Pwxj69lgP = "";
		public const string xaKFcBeqgutmrpRZTlat = "";
		public const string xbQ5wbawKbU0A4nxqJy3 = "";
		public const string yS1rsmxbK2EjqUElZSMf = "";
	}
}

namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class SCG
	{
		public const string edg = "";
		public const string gcn = "";
		public const string iqv = "";
		public const string iqw = "";
		public const string iqx = "";
		public const string iqy = "";
		public const string irb = "";
		public const string irc = "";
		public const string ird = "";
		public const string ire = "";
		public const string irf = "";
		public const string irg = "";
		public const string irh = "";
		// The file pattern of the start-up scripts: Mono refuses an empty pattern (Windows finds no
		// file for it), so the hidden pattern is one control character that matches no file.
		public const string iri = "\u0001";
		public const string irj = "";
		public const string irk = "";
		public const string irl = "";
		public const string irm = "";
		public const string irn = "";
		public const string iro = "";
		public const string irp = "";
		public const string irq = "";
		public const string irr = "";
		public const string uvb = "";
	}
}

namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class STR
	{
		public const string General_CancelByUser = "";
		public const string General_NoDrawingOpen = "";
		public const string cut2_fast_cutting_piercing = "";
		public const string cut2_fast_cutting_quality = "";
		public const string cut2_fast_mode2 = "";
		public const string cut2_fast_scribing_piercing = "";
		public const string cut2_fast_unique_id = "";
		public const string cut2_group = "";
		public const string cut2_import_unique_id = "";
		public const string cut2_ncfile = "";
		public const string cut2_process_to = "";
		public const string cut2_report_file = "";
		public const string cut2_select = "";
		public const string cut_leadin_lt = "";
		public const string dxf = "";
	}
}

namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class Spr
	{
		public static string ag(int p0) => string.Empty;
	}
}

namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class StringResources
	{
		public const string COST_TEMPLATE = "";
		public const string HELP_CUTTING = "";
		public const string HELP_DRILLING = "";
		public const string HELP_GENERAL = "";
		public const string HELP_MARKING = "";
		public const string HELP_OUTPUT = "";
		public const string HELP_PIERCING = "";
		public const string HELP_ZAXIS = "";
		public const string MACHINE_SETUP_DIALOG = "";
		public const string MACHINE_SETUP_SELECTED = "";
		public const string MHS19_ERR = "";
		public const string MHS20_ERR = "";
		public const string PALETTE_TEMPLATE = "";
		public const string PLASMA2_XML = "";
		public const string SLASH = "";
		public const string TXT = "";
	}
}

namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class TXT
	{
		public const string AskForPolyP = "";
		public const string AskForPolyP2 = "";
		public const string CfgQualityCut = "";
		public const string CfgQualityPierce = "";
		public const string CfgQualityPrepCut = "";
		public const string EndPoint = "";
		public const string FeatureResimulateCutorder = "";
		public const string Lead0 = "";
		public const string OffsetDist = "";
		public const string Owner = "";
		public const string ParamPatcut = "";
		public const string PickPoint = "";
		public const string PixelPerWidth = "";
		public const string SelectBitmap = "";
		public const string SelectCutOrder = "";
		public const string SelectPolyForTangent = "";
		public const string TestPartName = "";
		public const string UniformBevelAngle1 = "";
		public const string UniformBevelAngle2 = "";
	}
}

namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty (text 1350 is searched for with
	// String.Replace, which takes no empty string, so it gets one zero char).
	internal static class UtilAPI
	{
		public const string INSTR_ANGLE = "";
		public const string INSTR_ENDSEQ = "";
		public const string INSTR_FEATURE = "";
		public const string INSTR_STARTSEQ = "";
		public const string RAPID_COMMAND = "";
		public static string TXT(int p0) => p0 == 1350 ? "\0" : string.Empty;
	}
}

namespace Cam2d2
{
	/// <summary>
	/// How the Z axis is run, the values Machine2.ZAxisOption gives: fixed 0, CNC controlled 1,
	/// height sensor 2, by measuring 3. The laser beam well is a way of measuring, tested only
	/// together with ZMeasure, so it has the measuring value.
	/// </summary>
	public enum ZAxisOption
	{
		FixedZAxis,
		CNCControlled,
		HeightSensor,
		ByMeasuring,
		ArgosLaserBeamWell = ByMeasuring
	}
}

namespace Cam2d2
{
	/// <summary>
	/// Asks for the zigzag cut order settings: zigzag or row by row, horizontal or vertical rows,
	/// the corner to start from, and whether the points are snapped to a regular grid with the
	/// given accuracy. The callers load and store the values themselves.
	/// </summary>
	public class ZigZagForm : Form
	{
		private RadioButton rbZigZag, rbRowByRow, rbHorizontal, rbVertical;
		private ComboBox cbCorner;
		private CheckBox cbRegGrid;
		private TextBox tbRegAcc;

		private static readonly SheetCorner[] corners = { SheetCorner.LowerLeft, SheetCorner.LowerRight, SheetCorner.UpperLeft, SheetCorner.UpperRight };

		public ZigZagForm()
		{
			Text = "Zigzag";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(260, 230);

			GroupBox gbPattern = new GroupBox() { Text = "Pattern", Left = 8, Top = 8, Width = 120, Height = 70 };
			rbZigZag = new RadioButton() { Text = "Zigzag", Left = 8, Top = 18, Width = 100, Checked = true };
			rbRowByRow = new RadioButton() { Text = "Row by row", Left = 8, Top = 42, Width = 100 };
			gbPattern.Controls.AddRange(new Control[] { rbZigZag, rbRowByRow });

			GroupBox gbDirection = new GroupBox() { Text = "Direction", Left = 132, Top = 8, Width = 120, Height = 70 };
			rbHorizontal = new RadioButton() { Text = "Horizontal", Left = 8, Top = 18, Width = 100, Checked = true };
			rbVertical = new RadioButton() { Text = "Vertical", Left = 8, Top = 42, Width = 100 };
			gbDirection.Controls.AddRange(new Control[] { rbHorizontal, rbVertical });

			Label lCorner = new Label() { Text = "Start corner", Left = 8, Top = 92, Width = 100 };
			cbCorner = new ComboBox() { Left = 132, Top = 88, Width = 120, DropDownStyle = ComboBoxStyle.DropDownList };
			cbCorner.Items.AddRange(new object[] { "Lower left", "Lower right", "Upper left", "Upper right" });
			cbCorner.SelectedIndex = 0;

			cbRegGrid = new CheckBox() { Text = "Regular grid", Left = 8, Top = 122, Width = 120 };
			Label lAcc = new Label() { Text = "Grid accuracy", Left = 8, Top = 152, Width = 100 };
			tbRegAcc = new TextBox() { Left = 132, Top = 148, Width = 120, Text = "3" };
			cbRegGrid.CheckedChanged += delegate { tbRegAcc.Enabled = cbRegGrid.Checked; };
			tbRegAcc.Enabled = false;

			Button ok = new Button() { Text = "OK", Left = 92, Top = 192, Width = 75, DialogResult = DialogResult.OK };
			Button cancel = new Button() { Text = "Cancel", Left = 177, Top = 192, Width = 75, DialogResult = DialogResult.Cancel };
			AcceptButton = ok;
			CancelButton = cancel;

			Controls.AddRange(new Control[] { gbPattern, gbDirection, lCorner, cbCorner, cbRegGrid, lAcc, tbRegAcc, ok, cancel });
		}

		/// <summary>
		/// True for zigzag (every other row reversed), false for row by row.
		/// </summary>
		public bool ZigZag
		{
			get { return rbZigZag.Checked; }
			set { rbZigZag.Checked = value; rbRowByRow.Checked = !value; }
		}

		public bool Horizontal
		{
			get { return rbHorizontal.Checked; }
			set { rbHorizontal.Checked = value; rbVertical.Checked = !value; }
		}

		/// <summary>
		/// One of the four sheet corners; any other value selects the lower left one.
		/// </summary>
		public SheetCorner StartCorner
		{
			get { return corners[cbCorner.SelectedIndex]; }
			set { cbCorner.SelectedIndex = Math.Max(0, Array.IndexOf(corners, value)); }
		}

		public bool RegGrid
		{
			get { return cbRegGrid.Checked; }
			set { cbRegGrid.Checked = value; }
		}

		/// <summary>
		/// The grid accuracy; text that is no number reads as 3.
		/// </summary>
		public double RegAcc
		{
			get
			{
				double d;
				if (!double.TryParse(tbRegAcc.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out d))
					d = 3.0;
				return d;
			}
			set { tbRegAcc.Text = value.ToString(CultureInfo.CurrentCulture); }
		}
	}
}

namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class ag
	{
		public static class abr
		{
			public static string dlk() => string.Empty;
			public static string dvv() => string.Empty;
			public static string dyu() => string.Empty;
			public static string fol() => string.Empty;
			public static string fzq() => string.Empty;
			public static string gki() => string.Empty;
			public static string jld() => string.Empty;
			public static string kwh() => string.Empty;
			public static string kwi() => string.Empty;
			public static string kwj() => string.Empty;
			public static string kwl() => string.Empty;
			public static string kwm() => string.Empty;
			public static string kwn() => string.Empty;
			public static string kwo() => string.Empty;
			public static string kwp() => string.Empty;
			public static string kxy() => string.Empty;
			public static string mle() => string.Empty;
			public static string nuo() => string.Empty;
			public static string rfm() => string.Empty;
			public static string vri() => string.Empty;
			public static string vrj() => string.Empty;
			public static string vrp() => string.Empty;
			public static string wbe() => string.Empty;
			public static string zuw() => string.Empty;
		}
	}
}

namespace Cam2d2
{
    /// <summary>
    /// A hidden-string holder (like ad.ajm) of the inlay form: its strings are not in the sources;
    /// each accessor gives an empty string.
    /// </summary>
    public static class cm
    {
        public static string AE { get { return ""; } }
        public static string AM { get { return ""; } }
        public static string Ax { get { return ""; } }
        public static string COLOR_AREA { get { return ""; } }
        public static string COLOR_NAME { get { return ""; } }
        public static string Cx { get { return ""; } }
        public static string Dx { get { return ""; } }
        public static string Hx { get { return ""; } }
        public static string Ix { get { return ""; } }
        public static string JN { get { return ""; } }
        public static string Jx { get { return ""; } }
        public static string Kx { get { return ""; } }
        public static string Lx { get { return ""; } }
        public static string Nt { get { return ""; } }
        public static string Nx { get { return ""; } }
        public static string Um { get { return ""; } }
        public static string bx { get { return ""; } }
        public static string cF { get { return ""; } }
        public static string dUi { get { return ""; } }
        public static string dkr { get { return ""; } }
        public static string dks { get { return ""; } }
        public static string dkt { get { return ""; } }
        public static string dku { get { return ""; } }
        public static string dkv { get { return ""; } }
        public static string dkw { get { return ""; } }
        public static string dky { get { return ""; } }
        public static string dla { get { return ""; } }
        public static string dlb { get { return ""; } }
        public static string dlc { get { return ""; } }
        public static string dle { get { return ""; } }
        public static string dlf { get { return ""; } }
        public static string dtb { get { return ""; } }
        public static string dtc { get { return ""; } }
        public static string dti { get { return ""; } }
        public static string dux { get { return ""; } }
        public static string dx { get { return ""; } }
        public static string dxj { get { return ""; } }
        public static string dxm { get { return ""; } }
        public static string dxp { get { return ""; } }
        public static string dxv { get { return ""; } }
        public static string dxw { get { return ""; } }
        public static string dxx { get { return ""; } }
        public static string dy { get { return ""; } }
        public static string dyr { get { return ""; } }
        public static string dzv { get { return ""; } }
        public static string eQU { get { return ""; } }
        public static string edp { get { return ""; } }
        public static string eme { get { return ""; } }
        public static string fM { get { return ""; } }
        public static string fg { get { return ""; } }
        public static string flm { get { return ""; } }
        public static string fx { get { return ""; } }
        public static string fyr { get { return ""; } }
        public static string gdM { get { return ""; } }
        public static string gdO { get { return ""; } }
        public static string gdP { get { return ""; } }
        public static string gdQ { get { return ""; } }
        public static string gdR { get { return ""; } }
        public static string gdS { get { return ""; } }
        public static string gdT { get { return ""; } }
        public static string gdU { get { return ""; } }
        public static string gdV { get { return ""; } }
        public static string ghs { get { return ""; } }
        public static string gkh { get { return ""; } }
        public static string gyc { get { return ""; } }
        public static string hil { get { return ""; } }
        public static string him { get { return ""; } }
        public static string hin { get { return ""; } }
        public static string hio { get { return ""; } }
        public static string htr { get { return ""; } }
        public static string hts { get { return ""; } }
        public static string ici { get { return ""; } }
        public static string icj { get { return ""; } }
        public static string ick { get { return ""; } }
        public static string ido { get { return ""; } }
        public static string iea { get { return ""; } }
        public static string ieb { get { return ""; } }
        public static string iec { get { return ""; } }
        public static string ied { get { return ""; } }
        public static string ix { get { return ""; } }
        public static string jx { get { return ""; } }
        public static string kx { get { return ""; } }
        public static string lx { get { return ""; } }
        public static string mx { get { return ""; } }
        public static string nd { get { return ""; } }
        public static string nn { get { return ""; } }
        public static string nx { get { return ""; } }
        public static string oE { get { return ""; } }
        public static string pro { get { return ""; } }
        public static string qj { get { return ""; } }
        public static string tM { get { return ""; } }
        public static string userAREATOT { get { return ""; } }
        public static string xPN { get { return ""; } }
        public static string yx { get { return ""; } }
        public static string @is { get { return ""; } }
    }
}

namespace Cam2d2
{
	// Holder of hidden strings, of the same kind as ad.ajm and Lex; its strings are not in the
	// sources, so each one that the callers name is empty.
	internal static class quid
	{
		public static string MfrFUtFgsur6lL8Byj() => string.Empty;
		public static string NuWycUaQfKCTllirl8yJ7() => string.Empty;
		public static string NxuTxJu4IiSjZ7Nxag7l() => string.Empty;
		public static string VP07cu3TxCoSCZZItWmN() => string.Empty;
		public static string VUL3PkUIhewiJk9irjmV() => string.Empty;
		public static string VsxNbhOReZK8vqmlzhc7() => string.Empty;
		public static string btXF0MvWKYuPWC46ARG3() => string.Empty;
		public static string hpzl0WXKLfqkjDuVB22T() => string.Empty;
		public static string vVsktwl3Q8gg4Fqg8jZ() => string.Empty;
		public static string xPd5tyrlC16jdBwbOmz3() => string.Empty;
		public static string xRcEDaZ3f5h3j1EhlGPq() => string.Empty;
		public static string zFXqoTuIqwh7DaaKB3OA() => string.Empty;
	}

	/// <summary>
	/// The panel that CADPanelEntity items are drawn in; an entity is handed it while the mouse
	/// hovers or drags.
	/// </summary>
	public class CADPanel : UserControl
	{
	}
}
