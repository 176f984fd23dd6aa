/*
 * Holds CAM settings in two classes. CAMSystemVariables is a serializable set of defaults for
 * names, sheets, nozzles and sheet inventory, each a plain property over a private field.
 * CAMVariables keeps the machine and material chosen for a drawing. Setting either one rebuilds
 * the drawing's extra display text and then asks the core API to refresh the display name.
 */
using System;

using System.Windows.Forms;


using shw = System.Windows;
using WF = System.Windows.Forms;



using System.IO.Compression;

using System.Drawing;
using System.Collections.Immutable;
using System.Xml.Serialization;

using GL = OpenTK.Graphics.OpenGL;



namespace Cam2d2
{
	/// <summary>
	/// Marked serializable so the whole settings object can be saved and restored. No setter checks
	/// its value, so zero, negative or out-of-order values are stored exactly as given.
	/// </summary>
	[Serializable]
	public class CAMSystemVariables {
		public int ZeroPointPixelRadius {
			get {
				return zeropointpixelradius;
			}
			set {
				zeropointpixelradius = value;
			}
		}
		#region Names and Strings
		public string DefaultPartName5X {
			get {
				return defaultpartname5x;
			}
			set {
				defaultpartname5x = value;
			}
		}
		#endregion
		public string DefaultPartName {
			get {
				return defaultpartname;
			}
			set {
				defaultpartname = value;
			}
		}
		public string DefaultCustomerName {
			get {
				return defaultcustomer;
			}
			set {
				defaultcustomer = value;
			}
		}
		public string DefaultScriptsName {
			get {
				return defaultscriptname;
			}
			set {
				defaultscriptname = value;
			}
		}
		
		
		private int zeropointpixelradius = 10;
		/// <summary>
		/// Default Name for Parts
		/// </summary>
		private string defaultpartname5x = ad.ajm.hax();
		private string defaultpartname = ad.ajm.hax();
		private string defaultcustomer = ad.ajm.dkb();
		private string defaultscriptname = ad.ajm.dkb();
		
		/// <summary>
		/// Sheet Variables
		/// </summary>
		private bool usetextasname = false;
		public bool UseTextAsName {
			get {
				return usetextasname;
			}
			set {
				usetextasname = value;
			}
		}
		
		private bool geometryoptimization = true;
		public bool GeometryOptimization {
			get {
				return geometryoptimization;
			}
			set {
				geometryoptimization = value;
			}
		}
		
		private bool curvefit = true;
		public bool CurveFit {
			get {
				return curvefit;
			}
			set {
				curvefit = value;
			}
		}
		
		private bool autoquantity = false;
		public bool AutoQuantity {
			get {
				return autoquantity;
			}
			set {
				autoquantity = value;
			}
		}
		
		private int partquantity = 1;
		public int PartQuantity {
			get {
				return partquantity;
			}
			set {
				partquantity = value;
			}
		}
		
		private bool createtoolpath = false;
		public bool CreateToolpath {
			get {
				return createtoolpath;
			}
			set {
				createtoolpath = value;
			}
		}
		private double curvefitacc = 0.01;
		public double CurveFitAcc {
			get {
				return curvefitacc;
			}
			set {
				curvefitacc = value;
			}
		}
		
		private int nozzletools = 1;
		public int NozzleTools {
			get {
				return nozzletools;
			}
			set {
				nozzletools = value;
			}
		}
		/// <summary>
		/// Unlike the other numeric defaults this one starts negative. The setter stores whatever
		/// it is given.
		/// </summary>
		private double nozzledist = -1;
		public double NozzleDist {
			get {
				return nozzledist;
			}
			set {
				nozzledist = value;
			}
		}
		
		private int partnamecounter = 1;
		public int PartNameCounter {
			get {
				return partnamecounter;
			}
			set {
				partnamecounter = value;
			}
		}
		
		private string defaultsheetname = ad.ajm.hay();
		public string DefaultSheetName {
			get {
				return defaultsheetname;
			}
			set {
				defaultsheetname = value;
			}
		}
		private int defaultsheetquantity = 1;
		public int DefaultSheetQuantity {
			get {
				return defaultsheetquantity;
			}
			set {
				defaultsheetquantity = value;
			}
		}
		private double defaultsheetcollar = 10;
		public double DefaultSheetCollar {
			get {
				return defaultsheetcollar;
			}
			set {
				defaultsheetcollar = value;
			}
		}
		private double cornerangle = 0.5236;
		public double CornerAngle {
			get {
				return cornerangle;
			}
			set {
				cornerangle = value;
			}
		}
		private double defaultsheettextheight = 3.5;
		public double DefaultSheetTextHeight {
			get {
				return defaultsheettextheight;
			}
			set {
				defaultsheettextheight = value;
			}
		}
		private bool defaultsheetusetext = true;
		public bool DefaultSheetUseText {
			get {
				return defaultsheetusetext;
			}
			set {
				defaultsheetusetext = value;
			}
		}
		/// <summary>
		/// Kept as a separate counter from PartNameCounter; this class never increments or resets
		/// either one.
		/// </summary>
		private int sheetnameautoincrement = 1;
		public int SheetNameAutoIncrement {
			get {
				return sheetnameautoincrement;
			}
			set {
				sheetnameautoincrement = value;
			}
		}
		private string standardsheetsimperial = ad.ajm.haz();
		public string StandardSheetsImperial {
			get {
				return standardsheetsimperial;
			}
			set {
				standardsheetsimperial = value;
			}
		}
		private string standardsheetsmetric = ad.ajm.hba();
		public string StandardSheetsMetric {
			get {
				return standardsheetsmetric;
			}
			set {
				standardsheetsmetric = value;
			}
		}
		/// <summary>
		/// The three inventory sizes and their matching factors are independent values. Nothing
		/// here keeps small below medium below large, or ties a factor to its size.
		/// </summary>
		private double sheetinventorysmall = 500;
		public double SheetInventorySmall {
			get {
				return sheetinventorysmall;
			}
			set {
				sheetinventorysmall = value;
			}
		}
		private double sheetinventorymedium = 1000;
		public double SheetInventoryMedium {
			get {
				return sheetinventorymedium;
			}
			set {
				sheetinventorymedium = value;
			}
		}
		private double sheetinventorylarge = 3000;
		public double SheetInventoryLarge {
			get {
				return sheetinventorylarge;
			}
			set {
				sheetinventorylarge = value;
			}
		}
		/// <summary>
		/// The float literal widens to double. 0.25 and 0.5 are exact in binary, so this default
		/// and the next one keep their exact values.
		/// </summary>
		private double sheetinventorysmallfactor = 0.25f;
		public double SheetInventorySmallFactor {
			get {
				return sheetinventorysmallfactor;
			}
			set {
				sheetinventorysmallfactor = value;
			}
		}
		private double sheetinventorymediumfactor = 0.5f;
		public double SheetInventoryMediumFactor {
			get {
				return sheetinventorymediumfactor;
			}
			set {
				sheetinventorymediumfactor = value;
			}
		}
		private double sheetinventorylargefactor = 1;
		public double SheetInventoryLargeFactor {
			get {
				return sheetinventorylargefactor;
			}
			set {
				sheetinventorylargefactor = value;
			}
		}
		private double sheetinventoryscrapfactor = 0.1;
		public double SheetInventoryScrapFactor {
			get {
				return sheetinventoryscrapfactor;
			}
			set {
				sheetinventoryscrapfactor = value;
			}
		}
	}
	/// <summary>
	/// Variables kept for one drawing, built on the drawing-owned variable space.
	/// </summary>
	public class CAMVariables : DALVEREX.DORROTRA.VariableSpace {
		/// <summary>
		/// The name the CAM variables are kept under in a drawing's DrawingObjects.
		/// </summary>
		public const string static_name = "mul.camvariables";
		private Machine2 machine2;
		private Material2 material2;
		/// <summary>
		/// The base constructor runs first, so the inherited drawing is ready when the body assigns
		/// Mac2 through its setter. That triggers MakeDisplayString once, and since no material is
		/// set yet, the drawing's extra info becomes null.
		/// </summary>
		public CAMVariables (DALVEREX.DORROTRA.Drawing owner) : base(owner) {
			Mac2 = null;
		}
		public Machine2 Mac2 {
			get {
				return machine2;
			}
			set {
				// The field is assigned before the rebuild so MakeDisplayString reads the new
				// machine.
				machine2 = value;
				MakeDisplayString();
			}
		}
		public Material2 Mat2 {
			get {
				return material2;
			}
			set {
				material2 = value;
				MakeDisplayString();
			}
		}
		/// <summary>
		/// Builds the text as prefix, then the material section or a fallback, then the machine
		/// section or a fallback, then a suffix. With no material the whole result is discarded, so
		/// a machine name alone is never shown.
		/// </summary>
		private void MakeDisplayString()
		{
			string tmpstr = ad.ajm.hrf();
			if(material2 != null)
	        {
	            // Needs SelectedQuality to be non-null whenever a material is set, or this line
	            // throws. The thickness text depends on the drawing as well as the material.
	            tmpstr += material2.Name + ad.ajm.ggl() + material2.SelectedQuality.Name + ad.ajm.ecb() + material2.DisplayThickness(drawing) + ad.ajm.ecc();
	        }
	        else
	        {
	            tmpstr += ad.ajm.egf();
	        }
	        if(machine2 != null)
	        {
	            tmpstr += ad.ajm.ggl() + machine2.Name;
	        }
	        else
	        {
	            tmpstr += ad.ajm.slp();
	        }
			tmpstr += ad.ajm.gby();
			// The text is built even when it is about to be dropped. Only the material decides
			// whether anything is displayed.
			if(material2 == null) tmpstr = null;
			drawing.DisplayExtraInfo = tmpstr;
            // Runs after DisplayExtraInfo is assigned so the refreshed name picks up the new text.
            DALVEREX.DORROTRA.CoreAPI.UpdateDisplayName();
		}
	}
}
