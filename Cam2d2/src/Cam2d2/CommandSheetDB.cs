/*
 * Keeps a catalogue of stock sheets: each record is a row in the "sheets" table plus a drawing
 * that holds the sheet entity and its accompanying entities, stored as a file or through the SQL
 * sheet store depending on SheetsUseMySQL. The command opens the sheet database dialog and, when
 * it is applied, calls the nesting Apply with empty entity lists. For a record, SetDataFromSheet
 * derives the fields, then InsertDatabase or UpdateDatabase writes the row and SaveToFile writes
 * the drawing. LoadSheet reads a drawing back into sht and ents. Every path is built from the
 * current drawing's unit system, so metric and inch drawings use separate folders and databases.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using System.Drawing;
using DALVEREX.Genamo;

namespace Cam2d2
{
	public class CommandSheetDB : DALVEREX.DORROTRA.IUserCommand
	{
		/// <summary>
		/// The name comes from a localizable label and the id is fixed; shortkey is passed through
		/// unchanged.
		/// </summary>
		public void GetCommandInfo(out string name, out string unique_id, ref DALVEREX.DORROTRA.ShortCutEx shortkey)
		{
			name = DALVEREX.DORROTRA.LTF.SheetDatabase;
			unique_id = "mul.cmdsheetdb";
		}

		public void Execute()
		{
			// Nothing runs unless model space can be activated, and the dialog must report apply
			// before the nesting call.
			if (DALVEREX.DORROTRA.CoreAPI.ActivateModelSpace() == false) { return; }

			bool apply;
			SheetDBForm.Apply(out apply);
			if (apply == false) { return; }


			NestCNSMelbelia.CommandMelbelia.Apply(new List<LinkListNode<DALVEREX.DORROTRA.Entity>>(), new List<LinkListNode<DALVEREX.DORROTRA.Entity>>(), new List<LinkListNode<DALVEREX.DORROTRA.Entity>>(), false, true,false);
		}
	}

	public class SheetDB
	{
		/// <summary>
		/// Row key in the sheets table; Filename is also built from it, so it must be set before
		/// the drawing file is read or written.
		/// </summary>
		public int id;

		public string name;
		public string mat;
		public string qual;
		public string macname;
		public double thick;
		public double xsize;
		public double ysize;
		/// <summary>
		/// Geometry area scaled by 0.000001, e.g. 2,000,000 becomes 2.0.
		/// </summary>
		public double area;
		/// <summary>
		/// area times thickness times density times 0.001, e.g. 2.0 * 3 * 7.85 * 0.001 = 0.0471.
		/// </summary>
		public double weight;

		public double partarea;
		public double partweight;

		public string info;
		public string reference;
		public string storage;
		public string user1;
		public string user2;
		public string user3;
		public string user4;
		public string user5;

		public DateTime date;
		public DateTime modified = DateTime.Now;

		public double costkg;
		public double value;

		public int scrap;
		/// <summary>
		/// Set to 1 by SetDataFromSheet when any EntityPart is present; that method never sets it
		/// back to 0.
		/// </summary>
		public int hasparts;

		public int quantity;

		/// <summary>
		/// Entities stored with the sheet other than the sheet entity itself; LoadSheet fills it
		/// and SaveToFile writes it.
		/// </summary>
		public List<LinkListNode<DALVEREX.DORROTRA.Entity>> ents = new List<LinkListNode<DALVEREX.DORROTRA.Entity>>();
		/// <summary>
		/// Cached preview returned by PreviewImage; setting it to null makes the next read reload
		/// it.
		/// </summary>
		public Image img;

		public EntitySheet sht;
		public Material2 mat2;
		public Machine2 mac;

		/// <summary>
		/// Always reads the file named by Filename, whatever SheetsUseMySQL says.
		/// </summary>
		public DALVEREX.DORROTRA.Drawing LoadDrawing()
		{
			System.IO.Stream stream = System.IO.File.Open(this.Filename, System.IO.FileMode.Open, FileAccess.Read);
			DALVEREX.DORROTRA.Drawing dwg = new DALVEREX.DORROTRA.Drawing();

			Extents2d ext = new Extents2d();
			DALVEREX.DORROTRA.FileReaderDIG f = new DALVEREX.DORROTRA.FileReaderDIG();
			Point2d p;

			f.ReadStream(stream, dwg, dwg.ModelSpace, ref ext, out p, true);

			stream.Close();

			return dwg;
		}

		public void LoadSheet()
		{
			// Loading happens only once; a later call keeps the already loaded sheet and entity
			// list.
			if (this.sht != null)
			{
				return;
			}



			DALVEREX.DORROTRA.Drawing dwg = new DALVEREX.DORROTRA.Drawing();
			if (DALVEREX.DORROTRA.CoreAPI.SystemVariables.SheetsUseMySQL == true)
			{
				// The SQL store is looked up by id; a null result ends the load at the check
				// below.
				dwg = DALVEREX.DORROTRA.Organizer.OrganizerForm.GetSQLSheet(this.id);
			}
			else
			{
				System.IO.Stream stream = System.IO.File.Open(this.Filename, System.IO.FileMode.Open, FileAccess.Read);


				Extents2d ext = new Extents2d();
				DALVEREX.DORROTRA.FileReaderDIG f = new DALVEREX.DORROTRA.FileReaderDIG();
				Point2d p;

				f.ReadStream(stream, dwg, dwg.ModelSpace, ref ext, out p, true);

				stream.Close();
			}
			if (dwg == null) { return; }

			CAMVariables v = dwg.DrawingObjects["mul.camvariables"] as CAMVariables;
			this.mat2 = v.Mat2;
			this.mac = v.Mac2;

			// The thickness and name are corrected only in memory here; the row changes only when
			// UpdateDatabase runs later.
			if (mat2 != null && this.mat2.Thickness != this.thick)
			{
				MessageBox.Show("The thickness of this material doesn't match the one stored.  Updating the database.");
				this.thick = mat2.Thickness;
				this.mat = mat2.Name;
			}

			if (mat2 == null)
			{
				MessageBox.Show("The material stored in this sheet can not be found.  The sheet will be updated with the current default material.");
				// Fills the mat2 and mac fields with the current or default material and machine.
				CamAPI.GetMatMacOrDefault(out mat2, out mac);
			}

			// Replaces the "Custom" label with the real machine name once a machine is known.
			if (this.macname == DBLocalizableLabels.Get().Custom && this.mac != null)
			{
				this.macname = this.mac.Name;
			}

			List<EntitySheet> sheets = new List<EntitySheet>();
			this.ents.Clear();
			// Each sheet entity is collected apart and left out of ents; only the first one
			// becomes sht.
			DALVEREX.DORROTRA.CoreAPI.TraverseEntities(dwg.ModelSpace.Data,
				delegate(LinkListNode<DALVEREX.DORROTRA.Entity> ent)
				{
					EntitySheet sht = ent.Data as EntitySheet;
					if (sht != null) { sheets.Add(sht); return; }
					this.ents.Add(ent);
				});

			// DBID links the loaded sheet entity back to this row, which InsertOrUpdate2 uses to
			// find it again.
			if (sheets.Count > 0) { this.sht = sheets[0]; this.sht.DBID = this.id; }
		}


		/// <summary>
		/// SaveToFile needs sht; SetDataFromSheet sets it only when the sheet, mat2 and geometry
		/// are all present.
		/// </summary>
		public void Update(EntitySheet s)
		{
			this.SetDataFromSheet(s);
			this.UpdateDatabase();
			this.SaveToFile();
		}

		void SaveToFile()
		{
			DALVEREX.DORROTRA.Drawing dwg = new DALVEREX.DORROTRA.Drawing();
			CAMVariables v = dwg.DrawingObjects["mul.camvariables"] as CAMVariables;
			v.Mat2 = this.mat2;
			v.Mac2 = this.mac;
			dwg.Variables.UnitSystem = DALVEREX.DORROTRA.CoreAPI.CurrentDrawing.Variables.UnitSystem;

			CAMVariables CurrentVariables = dwg.DrawingObjects["mul.camvariables"] as CAMVariables;


			// The current drawing's material and machine are swapped for this sheet's during the
			// write and put back at the end.
			CAMVariables v2 = DALVEREX.DORROTRA.CoreAPI.CurrentDrawing.DrawingObjects["mul.camvariables"] as CAMVariables;
			Machine2 oldmac = v2.Mac2;
			Material2 oldmat = v2.Mat2;
			v2.Mac2 = CurrentVariables.Mac2;
			v2.Mat2 = CurrentVariables.Mat2;
			if (v2.Mac2 == null || v2.Mat2 == null)
			{
				Material2 defmat;
				Machine2 defmac;
				CamAPI.GetMatMacOrDefault(out defmat, out defmac);
			}

			List<LinkListNode<DALVEREX.DORROTRA.Entity>> ents = new List<LinkListNode<DALVEREX.DORROTRA.Entity>>();
			// Extents start from the sheet and grow with each entity; their bottom left is the
			// base point passed to WriteBlock.
			Extents2d ext = this.sht.Extents;
			foreach (LinkListNode<DALVEREX.DORROTRA.Entity> ent in this.ents)
			{
				ext.Append(ent.Data.Extents);
				// Block is cleared on each entity before it is added to the new drawing.
				ent.Data.Block = null;
				ents.Add(dwg.AddEntity(ent.Data));
			}
			this.sht.Block = null;
			ents.Add(dwg.AddEntity(this.sht));

			DALVEREX.DORROTRA.DirectDrawUtil.ZoomExtents(dwg);

			if (DALVEREX.DORROTRA.CoreAPI.SystemVariables.SheetsUseMySQL == true)
			{
				DALVEREX.DORROTRA.Organizer.OrganizerForm.SetSQLSheet(this.id, dwg, ref this.img);
			}
			else
			{
				DALVEREX.DORROTRA.CoreAPI.WriteBlock(this.Filename, ents, true, ext.BottomLeft, true);
				// Clearing img makes PreviewImage read the preview from the file just written.
				this.img = null;
				this.img = PreviewImage;
			}

			v2.Mac2 = oldmac;
			v2.Mat2 = oldmat;
		}


		/// <summary>
		/// When the sheet already has a row and no other entities come with it, that row's quantity
		/// goes up by one (3 becomes 4) and qty is not used. Otherwise, including when the DBID row
		/// is no longer found, a new row is inserted with quantity qty.
		/// </summary>
		public void InsertOrUpdate2(EntitySheet s, List<LinkListNode<DALVEREX.DORROTRA.Entity>> ents, int qty = 1)
		{
			this.ents = ents;
			this.SetDataFromSheet(s);
			DALVEREX.DORROTRA.DB.DBSQLite3 db = DALVEREX.DORROTRA.DB.DBSQLite3.CreateSheet(SheetDB.SheetDBName);

			if (s.DBID > 0 && ents.Count <= 0)
			{
				List<DALVEREX.DORROTRA.DB.Row> rows = db.Select("SELECT * FROM sheets WHERE id = " + s.DBID.ToString());
				if (rows != null && rows.Count > 0)
				{
					this.quantity = rows[0].AsInt("quantity") + 1;
					this.id = s.DBID;
					this.UpdateDatabase();
					this.SaveToFile();
					return;
				}
			}

			this.quantity = qty;
			InsertDatabase();
			this.SaveToFile();
		}

		void SetDataFromSheet(EntitySheet s)
		{
			// partarea is summed again from zero on each call, so calling it again does not double
			// the total.
			this.partarea = 0;

			foreach (LinkListNode<DALVEREX.DORROTRA.Entity> ent in this.ents)
			{
				if (ent.Data is EntityPart)
				{
					this.hasparts = 1;
					// Part area is scaled by 0.000001 and multiplied by the Tools count, e.g.
					// 500,000 with 4 tools adds 2.0.
					double area = (ent.Data as EntityPart).Part.Part.Original.Area * 0.000001;
					area *= (ent.Data as EntityPart).Tools.Count;
					this.partarea += area;
				}
			}

			// Without a sheet, material or geometry, only the part fields change; the other fields
			// and sht keep their earlier values.
			if (s == null || this.mat2 == null || s.Geometry == null) { return; }

			Extents2d ext = s.Extents;

			this.name = s.Name;
			this.info = s.Info;
			this.reference = s.Reference;
			this.storage = s.Storage;
			this.user1 = s.User1;
			this.user2 = s.User2;
			this.user3 = s.User3;
			this.user4 = s.User4;
			this.user5 = s.User5;
			this.date = s.Date;
			this.area = s.Geometry.Area * 0.000001;
			this.weight = s.Geometry.Area * 0.000001 * this.mat2.Thickness * this.mat2.Density * 0.001;
			this.partweight = this.partarea * this.mat2.Thickness * this.mat2.Density * 0.001;
			this.xsize = ext.Width;
			this.ysize = ext.Height;
			this.mat = this.mat2.Name;
			if (this.mac != null) { this.macname = this.mac.Name; }
			this.qual = this.mat2.SelectedQuality.Name;
			this.thick = this.mat2.Thickness;
			this.costkg = s.CostPerKg;
			// The value is computed by the sheet entity from the chosen material and machine.
			this.value = s.GetSheetValue(this.mat2, this.mac);
			this.sht = s;
		}

		/// <summary>
		/// id takes the key returned by Insert, so this must run before SaveToFile, which names the
		/// file by id.
		/// </summary>
		void InsertDatabase()
		{
			DALVEREX.DORROTRA.DB.DBSQLite3 db = DALVEREX.DORROTRA.DB.DBSQLite3.CreateSheet(SheetDB.SheetDBName);

			DALVEREX.DORROTRA.DB.Row row = new DALVEREX.DORROTRA.DB.Row();
			row["name"] = this.name;
			row["info"] = this.info;
			row["reference"] = this.reference;
			row["storage"] = this.storage;
			row["user1"] = this.user1;
			row["user2"] = this.user2;
			row["user3"] = this.user3;
			row["user4"] = this.user4;
			row["user5"] = this.user5;
			row["area"] = this.area;
			row["weight"] = this.weight;
			row["partarea"] = this.partarea;
			row["partweight"] = this.partweight;
			row["xsize"] = this.xsize;
			row["ysize"] = this.ysize;
			row["mat"] = this.mat;
			row["qual"] = this.qual;
			row["thick"] = this.thick;
			row["macname"] = this.macname;
			row["costkg"] = this.costkg;
			row["value"] = this.value;
			row["scrap"] = this.scrap;
			row["hasparts"] = this.hasparts;
			row["quantity"] = this.quantity;
			// modified is always the time of the write; both dates go through ToBorlandDate.
			row["modified"] = DALVEREX.DORROTRA.Organizer.OrganizerForm.ToBorlandDate(DateTime.Now);
			row["date"] = DALVEREX.DORROTRA.Organizer.OrganizerForm.ToBorlandDate(this.date);
			this.id = db.Insert("sheets", row);
		}

		/// <summary>
		/// Writes the same columns as InsertDatabase to the row whose id matches this.id.
		/// </summary>
		public void UpdateDatabase()
		{
			DALVEREX.DORROTRA.DB.DBSQLite3 db = DALVEREX.DORROTRA.DB.DBSQLite3.CreateSheet(SheetDB.SheetDBName);

			DALVEREX.DORROTRA.DB.Row row = new DALVEREX.DORROTRA.DB.Row();
			row["name"] = this.name;
			row["info"] = this.info;
			row["reference"] = this.reference;
			row["storage"] = this.storage;
			row["user1"] = this.user1;
			row["user2"] = this.user2;
			row["user3"] = this.user3;
			row["user4"] = this.user4;
			row["user5"] = this.user5;
			row["area"] = this.area;
			row["weight"] = this.weight;
			row["partarea"] = this.partarea;
			row["partweight"] = this.partweight;
			row["xsize"] = this.xsize;
			row["ysize"] = this.ysize;
			row["mat"] = this.mat;
			row["qual"] = this.qual;
			row["thick"] = this.thick;
			row["macname"] = this.macname;
			row["costkg"] = this.costkg;
			row["value"] = this.value;
			row["scrap"] = this.scrap;
			row["hasparts"] = this.hasparts;
			row["quantity"] = this.quantity;
			row["modified"] = DALVEREX.DORROTRA.Organizer.OrganizerForm.ToBorlandDate(DateTime.Now);
			row["date"] = DALVEREX.DORROTRA.Organizer.OrganizerForm.ToBorlandDate(this.date);
			db.Update("sheets", "id = " + this.id.ToString(), row);
		}

		public Image PreviewImage
		{
			get
			{
				// The image is loaded once and cached in img until it is cleared.
				if (this.img == null)
				{
					if (DALVEREX.DORROTRA.CoreAPI.SystemVariables.SheetsUseMySQL == true)
					{
						img = DALVEREX.DORROTRA.Organizer.OrganizerForm.GetSQLSheetPreview(this.id);
					}
					else
					{
						DALVEREX.DORROTRA.FileReaderDIG f = new DALVEREX.DORROTRA.FileReaderDIG();
						// errmsg starts with a label value and is passed by reference to the
						// preview reader.
						string errmsg = DBLocalizableLabels.Get().Custom;
						img = f.GetPreviewImage(this.Filename, ref errmsg);
					}
				}

				return img;
			}
		}

		/// <summary>
		/// Deletes the drawing file if it exists, then the row; in SQL mode the sheets_data rows
		/// whose shtid matches are removed too.
		/// </summary>
		internal void DeleteFromDB()
		{
			if (File.Exists(this.Filename)) { File.Delete(this.Filename); }

			DALVEREX.DORROTRA.DB.DBSQLite3 db = DALVEREX.DORROTRA.DB.DBSQLite3.CreateSheet(SheetDB.SheetDBName);

			db.Delete("sheets", this.id);
			if (DALVEREX.DORROTRA.CoreAPI.SystemVariables.SheetsUseMySQL == true)
			{
				db.SQL("DELETE FROM sheets_data WHERE shtid = " + this.id.ToString());
			}
		}

		internal bool StillExists()
		{
			DALVEREX.DORROTRA.DB.DBSQLite3 db = DALVEREX.DORROTRA.DB.DBSQLite3.CreateSheet(SheetDB.SheetDBName);
			List<DALVEREX.DORROTRA.DB.Row> rows = db.Select("SELECT * FROM sheets WHERE id = " + this.id.ToString());
			// True when a row with this id is found.
			return (rows != null && rows.Count > 0);

		}

		internal int GetQuantity()
		{
			DALVEREX.DORROTRA.DB.DBSQLite3 db = DALVEREX.DORROTRA.DB.DBSQLite3.CreateSheet(SheetDB.SheetDBName);

			List<DALVEREX.DORROTRA.DB.Row> rows = db.Select("SELECT * FROM sheets WHERE id = " + this.id.ToString());
			// A missing row gives 0.
			if (rows == null || rows.Count <= 0) { return 0; }
			return rows[0].AsInt("quantity");
		}



		/// <summary>
		/// The shared path, then the metric or inch data folder, then the sheet folder, then the id
		/// with invariant digits and ".yds", e.g. id 42 gives "42.yds". Changing the unit system of
		/// the current drawing changes the path.
		/// </summary>
		public string Filename
		{
			get
			{
				bool metric = DALVEREX.DORROTRA.CoreAPI.CurrentDrawing.Variables.UnitSystem == DALVEREX.DORROTRA.UnitSystem.Metric;
				string dbpath = DALVEREX.DORROTRA.CoreAPI.PathShared + DBLocalizableLabels.Get().Data + Path.DirectorySeparatorChar;
				if (metric == false) { dbpath = DALVEREX.DORROTRA.CoreAPI.PathShared + DBLocalizableLabels.Get().DataInch + Path.DirectorySeparatorChar; }
				return dbpath + DBLocalizableLabels.Get().SheetDB + Path.DirectorySeparatorChar + this.id.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".yds";
			}
		}

		/// <summary>
		/// As a side effect, creates the data folder and the sheet folder; the database file itself
		/// lies in the data folder, not in the sheet folder.
		/// </summary>
		public static string SheetDBName
		{
			get
			{
				bool metric = DALVEREX.DORROTRA.CoreAPI.CurrentDrawing.Variables.UnitSystem == DALVEREX.DORROTRA.UnitSystem.Metric;
				string dbpath = DALVEREX.DORROTRA.CoreAPI.PathShared + DBLocalizableLabels.Get().Data + Path.DirectorySeparatorChar;
				if (metric == false) { dbpath = DALVEREX.DORROTRA.CoreAPI.PathShared + DBLocalizableLabels.Get().DataInch + Path.DirectorySeparatorChar; }

				string s = dbpath +
					DBLocalizableLabels.Get().SheetDB + Path.DirectorySeparatorChar;
				if (Directory.Exists(dbpath) == false) { Directory.CreateDirectory(dbpath); }
				if (Directory.Exists(s) == false) { Directory.CreateDirectory(s); }
				return dbpath + DBLocalizableLabels.Get().SheetDBName;
			}
		}

	}
}
