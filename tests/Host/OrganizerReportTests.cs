using System.Collections.Generic;
using System.Data;
using System.IO;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.DB;
using DALVEREX.DORROTRA.Organizer;
using DALVEREX.DORROTRA.Report3;
using DALVEREX.Genamo;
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
    }
}
