using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using Xunit;
using static Tests.Host.InputDriver;

namespace Tests.Host
{
    /// <summary>
    /// The tool commands as the program registers and runs them (their Execute, given picks, keys
    /// and dialogs): corner cutout, the piping test command, the licence command (the modules stay
    /// locked). The others refuse behind their licence check; what each runs behind it is run as
    /// the command would: edge fix, poly joint, boundary scan, curved text's picks, the font
    /// tracer's writer, the register's order and the organizer's list on this machine's MariaDB.
    /// </summary>
    [Collection("Program")]
    public class ToolCommandTests
    {
        static readonly Assembly Program_ = typeof(MainForm).Assembly;

        static IUserCommand Command(string type) => Registered(type);

        /// <summary>Once a form of the named (internal) type is open: ends it with the result.</summary>
        static Func<bool> Close(string formType, DialogResult result) => () =>
        {
            Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == formType);
            if (form != null) form.DialogResult = result;
            return form != null;
        };

        /// <summary>
        /// Once the command's input waits: one tick for the drawing to be shown again after a
        /// dialog, before a pick is hit-tested against its view.
        /// </summary>
        static bool Shown()
        {
            EventSink sink = Program.MainForm.ActiveEventSink;
            return sink != null && sink.GetType().Name != "InputRoot";
        }

        static LinkListNode<Entity> AddLine(Drawing drw, double x1, double y1, double x2, double y2)
        {
            return CoreAPI.AddEntity(drw, new EntityLine(x1, y1, x2, y2));
        }

        [Fact]
        public void CornerCutoutCutsARoundReliefIntoThePickedCorner()
        {
            Drawing drw = NewDrawing();
            AddLine(drw, 0, 0, 10, 0);
            AddLine(drw, 0, 0, 0, 10);
            // First shape (a circle round the corner), radius 0.55; the dialog again at the end is cancelled.
            Run(Command("DORROTRA.CAMTools.CommandCornerCutout"), Close("CornerCutoutForm", DialogResult.OK), Shown,
                Pick(5, 0), Pick(0, 5), Key(Keys.Escape), Close("CornerCutoutForm", DialogResult.Cancel));
            List<Entity> ents = drw.ModelSpace.Data.Entities.ToList();
            Assert.Equal(new[] { 9.45, 9.45 }, ents.OfType<EntityLine>().Select(l => Math.Round(l.Line.Length, 6)));
            Arc2d relief = ents.OfType<EntityArc>().Single().Arc;
            Assert.Equal(0.55, relief.Radius, 6);
            Assert.Equal(0, relief.Center.Distance(new Point2d(0, 0)), 6);
            Assert.Equal(1.5 * Math.PI * 0.55, relief.Length, 6);
        }

        [Fact]
        public void PipingTestCommandIsRegisteredAndDoesNothing()
        {
            Drawing drw = NewDrawing();
            AddLine(drw, 0, 0, 10, 0);
            IUserCommand cmd = Program.MainForm.GetUserCommand("DORROTRA.Piping.CommandPipingTest");
            Run(cmd);
            Assert.Single(drw.ModelSpace.Data.Entities.ToList());
            // Its up vector for a run along X lies in the XY plane at right angles: +Y.
            var up = (Vector3d)cmd.GetType().GetMethod("MakeUpVector", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cmd, new object[]
                { new global::DORROTRA.Piping.Knot(0, 0, 0, 10, 10, 1, 1, false), new global::DORROTRA.Piping.Knot(5, 0, 0, 10, 10, 1, 1, false) });
            Assert.Equal("0 1 0", Math.Round(up.x, 9) + " " + Math.Round(up.y, 9) + " " + Math.Round(up.z, 9));
        }

        [Fact]
        public void LicenceCommandLeavesTheModulesLockedWithoutAValidLicence()
        {
            try
            {
                // The licence dialog is closed as the user would; the licence made is no valid one here.
                Run(Command("DALVEREX.DORROTRA.LicenseSystem.CommandLicense"), Close("afk", DialogResult.Cancel));
                Assert.NotNull(CoreAPI.DALVEREXLicense);
                Assert.False(CoreAPI.licenseisvalid());
                Assert.True(CoreAPI.TrialLicense);
                Assert.False(CoreAPI.clu("PARTS_ORGANIZER", true, false, false));
            }
            finally
            {
                CoreAPI.DALVEREXLicense = null;
                CoreAPI.TrialLicense = false;
            }
        }

        [Fact]
        public void ToolCommandsBehindALicenceCheckRefuseAndLeaveTheDrawing()
        {
            foreach (string type in new[]
            {
                "DORROTRA.CAMTools.CommandBoundaryScan", "DORROTRA.CAMTools.CommandContourAnalyzer", "DORROTRA.CAMTools.CommandEdgeFix",
                "DORROTRA.CAMTools.CommandPolyJoint", "DORROTRA.CAMTools.CommandReplace",
                "DALVEREX.DORROTRA.SignMaker.CurvedText.CommandCurvedText", "DALVEREX.DORROTRA.SignMaker.FontTracer.CommandFontTracer",
                "DALVEREX.DORROTRA.Organizer.CommandOrganizer", "DALVEREX.DORROTRA.Organizer.CommandRegister",
            })
            {
                Drawing drw = NewDrawing();
                CoreAPI.AddEntity(drw, new EntityPoly(new Poly2d(new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 10)) { Closed = true })).Data.Selected = true;
                bool asked = false;
                // A command past its check would wait for input here.
                Run(Command(type), () => asked = Program.MainForm.ActiveEventSink != null && Program.MainForm.ActiveEventSink.GetType().Name != "InputRoot");
                Assert.False(asked, type);
                Assert.Single(drw.ModelSpace.Data.Entities.ToList());
            }
        }

        static Poly2d Square(double size)
        {
            return new Poly2d(new Point2d(0, 0), new Point2d(size, 0), new Point2d(size, size), new Point2d(0, size)) { Closed = true };
        }

        [Fact]
        public void EdgeFixReplacesTheStretchBetweenTheTwoPointsByTheArc()
        {
            // Behind its licence check, once its two points and the third are picked.
            Drawing drw = NewDrawing();
            LinkListNode<Entity> node = CoreAPI.AddEntity(drw, new EntityPoly(Square(10)));
            MethodInfo replace = Program_.GetType("DORROTRA.CAMTools.CommandEdgeFix").GetMethod("ReplacePolyArc", BindingFlags.NonPublic | BindingFlags.Static);
            replace.Invoke(null, new object[] { node, new Arc2d(new Point2d(5, 0), new Point2d(10, 5), 0) });
            Poly2d chamfered = ((EntityPoly)drw.ModelSpace.Data.Entities.Single()).Poly;
            Assert.True(chamfered.Closed);
            Assert.Equal(100 - 12.5, Math.Abs(chamfered.SignedArea), 6);
            // Five corners, the first not repeated at the end (an edge of no length there).
            Assert.Equal(5, chamfered.NodeCount);
        }

        [Fact]
        public void PolyJointBridgeIsCentredOnThePickedLineOrBesideIt()
        {
            // Behind its licence check: the outline merged with the shapes it crosses.
            Type joint = Program_.GetType("DORROTRA.CAMTools.CommandPolyJoint");
            FieldInfo mode = joint.GetField("jointmode");
            Func<Extents2d> bridge = () => ((Poly2d)joint.GetMethod("ComputeJointPoly", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { new Point2d(0, 0), new Point2d(10, 0), 2.0 })).Extents;
            try
            {
                mode.SetValue(null, 1);
                Assert.Equal("-1 1", bridge().Bottom + " " + bridge().Top);
                mode.SetValue(null, 0);
                Assert.Equal(2, bridge().Height, 6);
                Assert.NotEqual(0, bridge().Center.y, 6);
            }
            finally { mode.SetValue(null, 1); }
        }

        [Fact]
        public void BoundaryScanFindsTheOutlineRoundThePickedPoint()
        {
            // Behind its licence check: the boundary built from the selection's edges, as its pick loop does.
            Drawing drw = NewDrawing();
            var cmd = (global::DORROTRA.CAMTools.CommandBoundaryScan)Command("DORROTRA.CAMTools.CommandBoundaryScan");
            var boundary = new BoundaryPoly2d { DrawArc = cmd.DrawArc, DrawPoint = cmd.DrawPoint };
            foreach (Poly2d poly in new[] { Square(10), new Poly2d(new Point2d(5, -5), new Point2d(5, 15)) })
                for (int edge = 0; edge < poly.EdgeCount; edge++)
                    boundary.Add(poly.Arc(edge));
            Region2d found = boundary.Compute(new Point2d(2, 2), c => true, false);
            Assert.Equal(50, Math.Abs(found[0].SignedArea), 6);
            // Its debug drawing of the edges (an arc added, then a halt for a key) is not run.
            Assert.Empty(drw.ModelSpace.Data.Entities.ToList());
        }

        /// <summary>The area of the outline round the pick, built as the boundary scan's pick loop builds it.</summary>
        static double Scanned(Point2d pick, params Poly2d[] polys)
        {
            var boundary = new BoundaryPoly2d();
            foreach (Poly2d poly in polys)
                for (int edge = 0; edge < poly.EdgeCount; edge++)
                    boundary.Add(poly.Arc(edge));
            return boundary.Compute(pick, c => true, false)[0].SignedArea;
        }

        [Fact]
        public void BoundaryScanGoesRoundACircleThatTouchesTheOutline()
        {
            // Behind its licence check. A circle inscribed in the square: a side and the circle leave
            // each touch point in one direction.
            Assert.Equal((100 - 25 * Math.PI) / 4, Scanned(new Point2d(9.5, 9.5), Square(10), Circle(5, 5, 5)), 6);
            // Circles touching the bottom side where their arcs' boxes and directions come out a rounding off.
            Assert.Equal(100 - Math.PI * 1.7 * 1.7, Scanned(new Point2d(1, 9), Square(10), Circle(2.9, 1.7, 1.7)), 6);
            Assert.Equal(100 - Math.PI * 1.7 * 1.7, Scanned(new Point2d(1, 9), Square(10), Circle(4.7, 1.7, 1.7)), 6);
        }

        /// <summary>
        /// Runs with the organizer on this machine's MariaDB (.ci/mariadb.sh), made current as the
        /// register and organizer commands make it, on a new CAM drawing.
        /// </summary>
        static void OnOrganizerServer(Action<DALVEREX.DORROTRA.DB.DBSQLite3> run)
        {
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
                Cam2d2.CamAPI.Variables.Mac2 = new Cam2d2.Machine2();
                Cam2d2.CamAPI.Variables.Mat2 = new Cam2d2.Material2();
                DALVEREX.DORROTRA.Organizer.OrganizerForm.UpdateDatabase();
                run(DALVEREX.DORROTRA.DB.DBSQLite3.Create(null));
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
        public void RegisterSavesThePartsOrderOnTheOrganizerServer()
        {
            // Behind the register command's licence check, as its dialog's OK registers the selection.
            OnOrganizerServer(db =>
            {
                // The ordered parts' table as the organizer installation has it (the columns the register writes).
                db.SQL("DROP TABLE IF EXISTS SQLiteTable_TaldavikOrderedParts");
                db.SQL("CREATE TABLE SQLiteTable_TaldavikOrderedParts (OrderedID INT AUTO_INCREMENT PRIMARY KEY, ProdID INT, Qty INT, Prod INT, InProd INT, Released INT, " +
                    "Partname TEXT, Cust TEXT, Scheddate DOUBLE, Regdate DOUBLE, RegisterID INT, Width TEXT, Height TEXT, Area TEXT, Weight DOUBLE, Length TEXT, " +
                    "NumIcons INT, MaterialName TEXT, QualityName TEXT, Thickness TEXT, MachineName TEXT, MachineType INT)");
                LinkListNode<Entity> part = Cam2d2.CamAPI.CreatePart(Square(40), 3, "Flange 'A'");
                // The part's geometry goes on as a DIG drawing, whose XML names are hidden strings (empty) here: that step throws.
                Assert.ThrowsAny<ArgumentException>(() => DALVEREX.DORROTRA.Organizer.RegisterForm.RegisterParts(new List<LinkListNode<Entity>> { part }, true));
                int id = ((Cam2d2.EntityPart)part.Data).Part.Part.DBID;
                DALVEREX.DORROTRA.DB.Row row = db.Select("SELECT * FROM SQLiteTable_TaldavikOrderedParts WHERE OrderedID = " + id).Single();
                Assert.Equal("Flange 'A' 3 3 1 40 Edelstahl", string.Join(" ", new[] { "Partname", "Qty", "InProd", "Released", "Width", "MaterialName" }.Select(row.AsString)));
            });
        }

        [Fact]
        public void OrganizerListsTheSavedRecordAndGivesBackTheOneChecked()
        {
            // Behind the organizer command's licence check: its dialog over the organizer database.
            OnOrganizerServer(db =>
            {
                var record = new DALVEREX.DORROTRA.DB.Row { ["PartName"] = "Bracket", ["Quantity"] = 12, ["Thickness"] = 2.5, ["Date"] = 46000.5 };
                int id = db.Insert("Drawings", record);
                var form = new DALVEREX.DORROTRA.Organizer.OrganizerForm();
                string listed = null;
                Run(new Behind(() => form.ShowDialog()), Dialog<DALVEREX.DORROTRA.Organizer.OrganizerForm>(f =>
                {
                    ListViewItem item = f.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>().Single(i => (int)i.Tag == id);
                    listed = string.Join("|", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Take(4).Select(c => c.Text));
                    item.Checked = true;
                }));
                Assert.Equal(id + "|Bracket||12", listed);
                Assert.Equal(new[] { id }, form.SelectedParts);
            });
        }

        [Fact]
        public void CurvedTextTakesItsPathCursorHeightAndSideFromThePicks()
        {
            // Behind its licence check: the object and cursor picked, then height and side; the
            // typing on the path is CurvedTextInteraction (ToolJobsTests).
            Drawing drw = NewDrawing();
            CoreAPI.AddEntity(drw, new EntityCircle(0, 0, 100));
            var picker = new DALVEREX.DORROTRA.SignMaker.FontTracer.ObjectCursorPicker();
            InputResult picked = InputResult.Cancel;
            // The cursor placed well off the circle (no snap to it), so it goes to the nearest point on it.
            Run(new Behind(() => picked = picker.Activate()), Shown, Pick(100, 0), Pick(200, 0));
            Assert.Equal(InputResult.OK, picked);
            Assert.Equal(2 * Math.PI * 100, picker.GetPoly().Length, 0);
            Assert.Equal(0, picker.GetCursorPoint().Distance(new Point2d(100, 0)), 6);

            object heightSide = System.Activator.CreateInstance(Program_.GetType("DALVEREX.DORROTRA.SignMaker.CurvedText.TextHeightAndSide"), picker.GetCursorPoint(), picker.GetPoly());
            Run(new Behind(() => picked = ((EventSink)heightSide).Activate()), Shown, Pick(130, 0));
            Assert.Equal(InputResult.OK, picked);
            Assert.Equal(30, (double)heightSide.GetType().GetProperty("TextHeight").GetValue(heightSide), 6);
            Assert.Equal(Side.Outside, heightSide.GetType().GetProperty("TextSide").GetValue(heightSide));
        }

        [Fact]
        public void FontTracerTurnsThePickedPathSoItsTextStandsOnTheSidePointsSide()
        {
            // Behind its licence check, the font tracer's object-and-side pick: the text stands on
            // the left of the path it returns, so that side must be the side point's, for an open
            // line (above and below) as for a closed outline (inside).
            Drawing drw = NewDrawing();
            AddLine(drw, 0, 0, 100, 0);
            CoreAPI.AddEntity(drw, new EntityCircle(300, 0, 50));
            object command = System.Activator.CreateInstance(Program_.GetType("DALVEREX.DORROTRA.SignMaker.FontTracer.CommandFontTracer"), true);
            MethodInfo pick = command.GetType().GetMethod("CreateWritePolyFromPick", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var c in new[] { new { obj = new Point2d(50, 0), side = new Point2d(30, 40) }, new { obj = new Point2d(50, 0), side = new Point2d(70, -40) },
                new { obj = new Point2d(350, 0), side = new Point2d(320, 25) } })
            {
                Poly2d path = null;
                object[] args = { null };
                Run(new Behind(() => path = (Poly2d)pick.Invoke(command, args)), Shown, Pick(c.obj.x, c.obj.y), Pick(c.side.x, c.side.y));
                Point2d at = (Point2d)args[0];
                double angle;
                path.Eval(path.Param(at), out angle);
                Assert.Equal(Side.Left, new Line2d(at, at.Polar(angle, 1)).Side(c.side, 1e-6));
            }
        }

        [Fact]
        public void FontTracerBoldWritesInTheBoldFaceOfItsFont()
        {
            // Behind its licence check, the writer as its window sets it with Bold ticked: the
            // font id with the style after "::". The bold H of DejaVu Serif is wider than the
            // regular one (the id unread gave another family, whose H was narrower still).
            Drawing drw = NewDrawing();
            double[] advance = new[] { "DejaVu Serif", "DejaVu Serif::B" }.Select(font =>
            {
                var writer = new DALVEREX.DORROTRA.SignMaker.FontTracer.CurvedTextWriter(drw, new Poly2d(new Point2d(0, 0), new Point2d(1e6, 0)), new Point2d(0, 0));
                writer.SetHeight(20);
                writer.SetFont(font);
                foreach (char c in "HH")
                    writer.GetType().GetMethod("AddChar", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(writer, new object[] { c });
                return drw.ModelSpace.Data.Entities.OfType<EntityText>().Last().Position.x;
            }).ToArray();
            Assert.True(advance[1] > advance[0] * 1.05, string.Join(" ", advance));
        }

        [Fact]
        public void FontTracerWritesTheTypedCharactersOnItsBaselineAndBackspaceTakesOneBack()
        {
            // Behind its licence check, the writer its window types with, on the baseline its
            // horizontal pick gives, in the first font it lists.
            Drawing drw = NewDrawing();
            var writer = new DALVEREX.DORROTRA.SignMaker.FontTracer.CurvedTextWriter(drw, new Poly2d(new Point2d(10, 20), new Point2d(1e6, 20)), new Point2d(10, 20));
            writer.SetHeight(10);
            writer.SetFont(EntityText.EnumerateFonts().First().FontID);
            foreach (char c in "AB\bC")
                writer.GetType().GetMethod(c == '\b' ? "DelChar" : "AddChar", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(writer, c == '\b' ? new object[0] : new object[] { c });
            List<EntityText> chars = drw.ModelSpace.Data.Entities.OfType<EntityText>().ToList();
            Assert.Equal(new[] { "A", "C" }, chars.Select(t => t.Text));
            Assert.Equal(chars, writer.CreatedEntities.Select(n => n.Data));
            Assert.True(chars[1].Position.x > chars[0].Position.x);
            Assert.All(chars, t => Assert.Equal(20, t.Position.y, 6));
        }
    }
}
