using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.DB;
using DALVEREX.DORROTRA.Organizer;
using DALVEREX.DORROTRA.Report3;
using DALVEREX.Genamo;
using Cam2d2;
using Xunit;
using static Tests.Host.InputDriver;

namespace Tests.Host
{
    /// <summary>
    /// The report once the organizer's database holds a registered part: the part's organizer
    /// record and extra fields go into the report's data set.
    /// </summary>
    [Collection("Program")]
    public class OrganizerReportTests
    {
        [Fact]
        public void ReportOfAPartFromTheOrganizerTakesItsRecord()
        {
            SystemVariables sv = CoreAPI.SystemVariables;
            bool before = sv.OrganizerUseMySQL;
            DBSQLite3 db = DBSQLite3.Create(CoreAPI.PathShared + @"\organizer.mdb");
            int info = -1;
            try
            {
                sv.OrganizerUseMySQL = false;
                Drawing drw = NewCamDrawing();
                // The organizer's database as the organizer makes it, a part's record and one extra field.
                OrganizerForm.UpdateDatabase();
                info = db.Insert("PartInfo", new Row { ["PartName"] = "Colour" });
                db.AddFields("Drawings", new List<string> { "Colour" });
                int dbid = 9000 + db.Select("SELECT * FROM Drawings").Count;
                db.Insert("Drawings", new Row { ["PartName"] = "Plate", ["Customer"] = "Smith", ["Quantity"] = 4, ["PartDBID"] = dbid, ["Colour"] = "Red" });
                // The part with the record's DBID, as the organizer's insert gives it (its part files are
                // DIG, whose names are hidden here, so the part is made in the drawing).
                LinkListNode<Entity> part = Cam2d2.CamAPI.CreatePart(Rect(0, 0, 40, 20), 1, "P");
                ((Cam2d2.EntityPart)part.Data).Part.Part.DBID = dbid;
                // As the LISP report of the selected parts: data set, parts, then the PDF.
                Dictionary<string, Dictionary<string, MergeFieldFormat>> formats;
                DataSet ds = RunReport3.CreateDataset(out formats);
                RunReport3.RegisterReport(ds, null);
                RunReport3.AddParts(ds, new List<LinkListNode<Entity>> { part });
                Assert.Equal("Smith Plate", ds.Tables["Parts"].Rows[0]["PartCustomer"] + " " + ds.Tables["Parts"].Rows[0]["Name"]);
                Assert.Equal("Red", ds.Tables["Organizer"].Rows[0]["Ext_Colour"]);
                string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "organizerreport")).FullName;
                string template = Path.Combine(folder, "t.igtxd"), result = Path.Combine(folder, "r.tt3");
                File.WriteAllText(template, "Parts report");
                File.Delete(result);
                Run(new Behind(() => RunReport3.RunReport("r", template, result, ds, formats, true, false, true)));
                Assert.StartsWith("%PDF", File.ReadAllText(result));
            }
            finally
            {
                if (info >= 0)
                    db.Delete("PartInfo", info);
                sv.OrganizerUseMySQL = before;
            }
        }

        [Fact]
        public void ReportOfASheetGivesItsPartsAreasWeightsUsageAndScrap()
        {
            NewCamDrawing();
            CamAPI.Variables.Mat2.SelectedThickness.Thickness = 10;
            CamAPI.Variables.Mat2.Density = 7850;
            LinkListNode<Entity> sheet = CamAPI.CreateSheet(Rect(0, 0, 1000, 500), 0, "S1");
            // A 200x100 plate with an r20 hole and a 100x50 plate on a 1000x500 sheet, 10 mm at 7850 kg/m³.
            var parts = CamAPI.CreatePart(new Region2d { Rect(10, 10, 200, 100), Circle(60, 60, 20) }, 3, "P");
            parts.Add(CamAPI.CreatePart(Rect(300, 10, 100, 50), 1, "Q"));
            Dictionary<string, Dictionary<string, MergeFieldFormat>> formats;
            DataSet ds = RunReport3.CreateDataset(out formats);
            RunReport3.RegisterReport(ds, null);
            RunReport3.AddParts(ds, parts);
            RunReport3.AddSheet(ds, (EntitySheet)sheet.Data);
            DataRow p = ds.Tables["Parts"].Rows[0], sh = ds.Tables["Sheet"].Rows[0];
            double area = 20000 - Math.PI * 400;
            Assert.Equal(area * 1e-6, (double)p["PartUnitArea"], 9);
            Assert.Equal(600 + Math.PI * 40, (double)p["PartUnitLength"], 6);
            Assert.Equal(area * 10 * 7850e-9, (double)p["PartUnitWeight"], 9);
            Assert.Equal(3, p["PartCopies"]);
            Assert.Equal(2, ds.Tables["SheetParts"].Rows.Count);
            Assert.Equal(2, sh["Parts"]);
            Assert.Equal(39.25, (double)sh["PartUnitWeight"], 9);
            Assert.Equal((area + 5000) / 500000 * 100, (double)sh["YieldPercentage"], 6);
            Assert.Equal((area + 5000) / (390 * 100) * 100, (double)sh["PartForceYieldPercentage"], 6);
            // Scrap is the sheet less the parts' outlines (their holes are scrap too, inside the outline).
            Assert.Equal(0.475, (double)sh["ScrapArea"], 6);
            Assert.Equal(0.475 * 10 * 7850e-3, (double)sh["ScrapWeight"], 6);
        }

        [Fact]
        public void ReportOfASheetPricedPerKilogramGivesItsPricePerPound()
        {
            // 10 per kg is 10 / 2.20462262 = 4.54 per lb, as the sheet dialog converts it (it was
            // multiplied: 22.05).
            NewCamDrawing();
            var sheet = (EntitySheet)CamAPI.CreateSheet(Rect(0, 0, 1000, 500), 0, "S1").Data;
            sheet.UseCostPerKg = true;
            sheet.CostPerKg = 10;
            Dictionary<string, Dictionary<string, MergeFieldFormat>> formats;
            DataSet ds = RunReport3.CreateDataset(out formats);
            RunReport3.RegisterReport(ds, null);
            RunReport3.AddSheet(ds, sheet);
            DataRow sh = ds.Tables["Sheet"].Rows[0];
            Assert.Equal(10, (double)sh["CostPerMeter"], 6);
            Assert.Equal(4.535924, (double)sh["CostPerFoot"], 6);
        }

        /// <summary>
        /// The ordered parts' row of a 100 x 50 plate (10 thick at 7850 kg/m³: 0.005 m², 0.3925 kg,
        /// 0.865 lb) registered in a drawing of the unit system, with the organizer database a file.
        /// </summary>
        static Row Registered(UnitSystem units)
        {
            SystemVariables sv = CoreAPI.SystemVariables;
            bool before = sv.OrganizerUseMySQL;
            try
            {
                sv.OrganizerUseMySQL = false;
                NewCamDrawing().Variables.UnitSystem = units;
                CamAPI.Variables.Mat2.SelectedThickness.Thickness = 10;
                CamAPI.Variables.Mat2.Density = 7850;
                // The ordered parts' table as the organizer installation has it (the columns the register writes).
                DBSQLite3 db = DBSQLite3.Create(CoreAPI.PathShared + @"\DORROTRA.db");
                db.SQL("DROP TABLE IF EXISTS SQLiteTable_TaldavikOrderedParts");
                db.SQL("CREATE TABLE SQLiteTable_TaldavikOrderedParts (OrderedID INTEGER PRIMARY KEY AUTOINCREMENT, ProdID INT, Qty INT, Prod INT, InProd INT, Released INT, " +
                    "Partname TEXT, Cust TEXT, Scheddate DOUBLE, Regdate DOUBLE, RegisterID INT, Width TEXT, Height TEXT, Area TEXT, Weight DOUBLE, Length TEXT, " +
                    "NumIcons INT, MaterialName TEXT, QualityName TEXT, Thickness TEXT, MachineName TEXT, MachineType INT)");
                LinkListNode<Entity> part = CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P");
                // The part's geometry goes on as a DIG drawing, whose XML names are hidden strings (empty) here: that step throws.
                Assert.ThrowsAny<ArgumentException>(() => RegisterForm.RegisterParts(new List<LinkListNode<Entity>> { part }, true));
                return db.Select("SELECT * FROM SQLiteTable_TaldavikOrderedParts").Single();
            }
            finally
            {
                sv.OrganizerUseMySQL = before;
            }
        }

        [Fact]
        public void RegisteringAPartInAnInchDrawingGivesItsWeightInPounds()
        {
            Row row = Registered(UnitSystem.USInch);
            Assert.Equal("0.87 3.937 11.811", row.AsString("Weight") + " " + row.AsString("Width") + " " + row.AsString("Length"));
        }

        [Fact]
        public void RegisteringAPartInAMetricDrawingGivesItsAreaInSquareMetres()
        {
            // The register asks for the area in metres (a linear unit): its square is meant.
            Row row = Registered(UnitSystem.Metric);
            Assert.Equal("0.005 0.39 100", row.AsString("Area") + " " + row.AsString("Weight") + " " + row.AsString("Width"));
        }
            [Fact]
        public void EachRegistrationGetsTheNextRegisterNumberStartingAtOne()
        {
            // The first registration in an empty table is 1 (0 is a released row's "none"), the next 2: it
            // was the highest kept, so 0 and then 0 again, and the organizer's filter of a registration
            // showed the earlier ones' parts too.
            Row first = Registered(UnitSystem.Metric);
            SystemVariables sv = CoreAPI.SystemVariables;
            bool before = sv.OrganizerUseMySQL;
            try
            {
                sv.OrganizerUseMySQL = false;
                LinkListNode<Entity> part = CamAPI.CreatePart(Rect(0, 0, 10, 10), 1, "Q");
                Assert.ThrowsAny<ArgumentException>(() => RegisterForm.RegisterParts(new List<LinkListNode<Entity>> { part }, true));
                Row second = DBSQLite3.Create(CoreAPI.PathShared + @"\DORROTRA.db").Select("SELECT * FROM SQLiteTable_TaldavikOrderedParts WHERE Partname = 'Q'").Single();
                Assert.Equal("1 2", first.AsString("RegisterID") + " " + second.AsString("RegisterID"));
            }
            finally
            {
                sv.OrganizerUseMySQL = before;
            }
        }

        [Fact]
        public void VariablesListOnTheOrganizerServerKeepsTheirPositions()
        {
            // Eleven names of one part at positions 0 to 10, as the list's Add writes them, on this machine's
            // MariaDB: listed 0 to 10 as from the file (the server keeps Pos as text, where "10" came before "2").
            SystemVariables sv = CoreAPI.SystemVariables;
            var before = new object[] { sv.OrganizerUseMySQL, sv.OrganizerServer, sv.OrganizerPort, sv.OrganizerDB, sv.OrganizerUser, sv.OrganizerPassword };
            try
            {
                sv.OrganizerUseMySQL = true;
                sv.OrganizerServer = "127.0.0.1";
                sv.OrganizerPort = "3306";
                sv.OrganizerDB = "organizer";
                sv.OrganizerUser = sv.OrganizerPassword = "dorrotra";
                NewDrawing();
                OrganizerForm.UpdateDatabase();
                DBSQLite3 db = DBSQLite3.Create(null);
                db.SQL("DELETE FROM VariableNames WHERE VariableRowId = 4711");
                for (int i = 0; i <= 10; i++)
                    db.Insert("VariableNames", new Row { ["PartName"] = "V" + i, ["VariableRowId"] = 4711, ["Pos"] = i });
                string listed = null;
                var form = new ListVariablesForm(4711);
                Run(new Behind(() => form.ShowDialog()), Dialog<ListVariablesForm>(f =>
                    listed = string.Join(" ", Get<System.Windows.Forms.ListBox>(f, "listBox1").Items.Cast<string>())));
                Assert.Equal(string.Join(" ", Enumerable.Range(0, 11).Select(i => "V" + i)), listed);
            }
            finally
            {
                sv.OrganizerUseMySQL = (bool)before[0];
                sv.OrganizerServer = (string)before[1];
                sv.OrganizerPort = (string)before[2];
                sv.OrganizerDB = (string)before[3];
                sv.OrganizerUser = (string)before[4];
                sv.OrganizerPassword = (string)before[5];
            }
        }
            [Fact]
        public void CopyOfTheOrganizerFileToTheServerKeepsEachDrawingsId()
        {
            // Each drawing was inserted a second time (after adding the columns) over its own id, and every one
            // was reported as copied under another id.
            int hook = 0, plate = 0;
            DBSQLite3MYSQL server = CopyToServer(file =>
            {
                file.SQL("DELETE FROM Drawings");
                hook = file.Insert("Drawings", new Row { ["PartName"] = "Hook" });
                plate = file.Insert("Drawings", new Row { ["PartName"] = "Plate" });
            }, out string said);
            Assert.Equal("Database copied.", said);
            Assert.Equal("Hook Plate", string.Join(" ", server.Select("SELECT * FROM Drawings WHERE ID IN (" + hook + ", " + plate + ") ORDER BY ID").Select(r => r.AsString("PartName"))));
        }
            [Fact]
        public void CopyOfTheOrganizerFileToTheServerKeepsItsDrawingFields()
        {
            // The server's DrawingFields was emptied and not filled from the file, so its rows were lost.
            DBSQLite3MYSQL server = CopyToServer(file =>
            {
                file.SQL("DELETE FROM DrawingFields");
                file.Insert("DrawingFields", new Row { ["ID"] = 4711 });
            }, out _);
            Assert.Equal("4711", string.Join(" ", server.Select("SELECT * FROM DrawingFields").Select(r => r.AsString("ID"))));
        }

        /// <summary>
        /// The settings window's Copy of the organizer file, filled by fill, to this machine's MariaDB, whose
        /// Drawings has the file's columns: the server, and what the copy said.
        /// </summary>
        static DBSQLite3MYSQL CopyToServer(Action<DBSQLite3> fill, out string said)
        {
            SystemVariables sv = CoreAPI.SystemVariables;
            var before = new object[] { sv.OrganizerUseMySQL, sv.OrganizerServer, sv.OrganizerPort, sv.OrganizerDB, sv.OrganizerUser, sv.OrganizerPassword };
            var closer = (System.Threading.Timer)typeof(ProgramFixture).GetField("closer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            closer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            try
            {
                sv.OrganizerUseMySQL = false;
                sv.OrganizerServer = "127.0.0.1";
                sv.OrganizerPort = "3306";
                sv.OrganizerDB = "organizer";
                sv.OrganizerUser = sv.OrganizerPassword = "dorrotra";
                NewDrawing();
                DBSQLite3 file = DBSQLite3.Create(CoreAPI.PathShared + @"\organizer.mdb");
                OrganizerForm.CreateOrganizerDatabase(file);
                fill(file);
                var server = new DBSQLite3MYSQL(DBSQLite3.ConStrOrganizer);
                OrganizerForm.CreateOrganizerDatabase(server);
                server.AddFields("Drawings", file.DescribeTable("Drawings"));
                string told = null;
                Func<System.Windows.Forms.DialogResult, Func<bool>> answer = result => () =>
                {
                    System.Windows.Forms.Form box = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                    if (box == null) return false;
                    told = Get<string>(box, "msgbox_text");
                    box.DialogResult = result;
                    return true;
                };
                Run(new Behind(() => MySQLSettingsForm.Apply("Organizer")), Later(Dialog<MySQLSettingsForm>(f => Click(f, "MYSQLCopyDB_Click"))),
                    answer(System.Windows.Forms.DialogResult.Yes), answer(System.Windows.Forms.DialogResult.OK));
                said = told;
                return server;
            }
            finally
            {
                closer.Change(300, 300);
                sv.OrganizerUseMySQL = (bool)before[0];
                sv.OrganizerServer = (string)before[1];
                sv.OrganizerPort = (string)before[2];
                sv.OrganizerDB = (string)before[3];
                sv.OrganizerUser = (string)before[4];
                sv.OrganizerPassword = (string)before[5];
            }
        }

        [Fact]
        public void ReportOfAPartInAnInchDrawingNamesTheSquareInchesItsAreasAreIn()
        {
            // A 100 x 50 mm plate is 5000 / 645.16 = 7.75 in², as the report's areas are converted: their unit (the
            // units row and each area field's format) said ft².
            NewCamDrawing().Variables.UnitSystem = UnitSystem.USInch;
            LinkListNode<Entity> part = CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P");
            Dictionary<string, Dictionary<string, MergeFieldFormat>> formats;
            DataSet ds = RunReport3.CreateDataset(out formats);
            RunReport3.RegisterReport(ds, null);
            RunReport3.RegisterUnits(ds);
            RunReport3.AddParts(ds, new List<LinkListNode<Entity>> { part });
            string squareinch = UnitConverter.Units[UnitType.SquareInch].Symbol;
            Assert.Equal(5000 / 645.16, (double)ds.Tables["Parts"].Rows[0]["PartUnitArea"], 9);
            Assert.Equal(squareinch + " " + squareinch, ds.Tables["Units"].Rows[0]["PartUnitArea"] + " " + formats["Parts"]["PartUnitArea"].unit);
        }

        [Fact]
        public void ReplaceInTheRegisterGivesThePartTheChosenOrdersId()
        {
            // The register's Replace offers the orders of a part of the same name by their ProdID (the
            // organizer id the chooser previews) and gives the part the one chosen: it offered and gave
            // the order's produced count (Prod), so OK registered the part as a new order.
            Registered(UnitSystem.Metric);
            DBSQLite3 db = DBSQLite3.Create(CoreAPI.PathShared + @"\DORROTRA.db");
            db.SQL("UPDATE SQLiteTable_TaldavikOrderedParts SET ProdID = OrderedID, Prod = 2");
            int order = db.Select("SELECT * FROM SQLiteTable_TaldavikOrderedParts").Single().AsInt("ProdID");
            var form = new RegisterForm(new List<LinkListNode<Entity>> { CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P") }, false, new Dictionary<Guid, int>(), new List<Cam2d2.EntityCutOrder>(), new List<Cam2d2.EntitySheet>());
            string offered = null;
            Run(new Behind(() => form.ShowDialog()), Later(Dialog<RegisterForm>(f => Click(f, "ReplaceBtn_Click"), System.Windows.Forms.DialogResult.Cancel)),
                Dialog<RegisterReplaceForm>(f =>
                {
                    var list = Get<System.Windows.Forms.ListView>(f, "listView1");
                    offered = list.Items[0].Text;
                    list.Items[0].Selected = true;
                    Click(f, "button1_Click");
                }));
            Assert.Equal(order + " " + order, offered + " " + ((Cam2d2.EntityPart)form.parts[0].Data).Part.Part.DBID);
        }

        [Fact]
        public void ReplaceChooserShowsNoPreviewForAPartWithoutOne()
        {
            // The chooser's preview of part 987001 (an ActiveCad file with a preview image), then part 987002,
            // which has no preview file: the first part's preview stayed in the box.
            bool before = CoreAPI.SystemVariables.OrganizerUseMySQL;
            string folder = Directory.CreateDirectory(CoreAPI.PathShared + @"\Organizer\").FullName;
            string acd = Path.Combine(folder, "987001.acd");
            File.Delete(Path.Combine(folder, "987002.acd"));
            File.Delete(Path.Combine(folder, "987002.dig"));
            using (var png = new MemoryStream())
            {
                using (var bmp = new System.Drawing.Bitmap(8, 8))
                    bmp.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                // The preview's offset at byte 11, and there its byte count and the image.
                byte[] image = png.ToArray();
                File.WriteAllBytes(acd, new byte[11].Concat(BitConverter.GetBytes(15)).Concat(BitConverter.GetBytes(image.Length)).Concat(image).ToArray());
            }
            bool first = false;
            System.Drawing.Image second = null;
            try
            {
                CoreAPI.SystemVariables.OrganizerUseMySQL = false;
                Run(new Behind(() => RegisterReplaceForm.RegisterReplacePart(new List<int> { 987001, 987002 }, new List<string> { "A", "B" })),
                    Dialog<RegisterReplaceForm>(f =>
                    {
                        var list = Get<System.Windows.Forms.ListView>(f, "listView1");
                        var box = Get<System.Windows.Forms.PictureBox>(f, "pictureBox1");
                        list.Items[0].Selected = true;
                        Click(f, "listView1_SelectedIndexChanged");
                        first = box.Image != null;
                        list.Items[0].Selected = false;
                        list.Items[1].Selected = true;
                        Click(f, "listView1_SelectedIndexChanged");
                        second = box.Image;
                    }, System.Windows.Forms.DialogResult.Cancel));
            }
            finally
            {
                CoreAPI.SystemVariables.OrganizerUseMySQL = before;
                File.Delete(acd);
            }
            Assert.True(first);
            Assert.Null(second);
        }

        [Fact]
        public void RegisterDialogOkStoresANewOrderWithItsProducedCount()
        {
            // The register command's dialog with a cut order selected (produce mode): part Q, 5 ordered and 2
            // in the order, is stored as the next registration's new order, 3 still in production.
            Registered(UnitSystem.Metric);
            LinkListNode<Entity> node = CamAPI.CreatePart(Rect(0, 0, 100, 50), 5, "Q");
            var form = new RegisterForm(new List<LinkListNode<Entity>> { node }, true, new Dictionary<Guid, int> { [((Cam2d2.EntityPart)node.Data).Part.Part.guid] = 2 },
                new List<Cam2d2.EntityCutOrder>(), new List<Cam2d2.EntitySheet>());
            // The part's geometry goes on as a DIG drawing, whose XML names are hidden strings (empty) here: that step throws.
            Run(new Behind(() => form.ShowDialog()), Dialog<RegisterForm>(f => Assert.ThrowsAny<Exception>(() => Click(f, "OkBtn_Click_1"))));
            Row row = DBSQLite3.Create(CoreAPI.PathShared + @"\DORROTRA.db").Select("SELECT * FROM SQLiteTable_TaldavikOrderedParts WHERE Partname = 'Q'").Single();
            Assert.Equal("5 2 3 2", string.Join(" ", new[] { "Qty", "Prod", "InProd", "RegisterID" }.Select(row.AsString)));
        }
    }
}
