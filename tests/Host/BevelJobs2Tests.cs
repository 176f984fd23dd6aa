using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Cam2d2;
using Cam2d2.Bev5xV2;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using Xunit;
using static Tests.Host.InputDriver;

namespace Tests.Host
{
    /// <summary>
    /// The bevel commands of the program (the registered IUserCommands), run as the program runs
    /// them on a drawing with a machine and material.
    /// </summary>
    [Collection("Program")]
    public class BevelJobs2Tests
    {
        static Drawing NewCamDrawing()
        {
            Program.MainForm.GetUserCommand("873639c9-3772-4fc5-8f34-49c12dff789b").Execute();
            CamAPI.Variables.Mac2 = new Machine2();
            CamAPI.Variables.Mat2 = new Material2();
            return CoreAPI.CurrentDrawing;
        }

        static Poly2d Rect(double x, double y, double w, double h)
        {
            var pl = new Poly2d();
            pl.Add(new Point2d(x, y));
            pl.Add(new Point2d(x + w, y));
            pl.Add(new Point2d(x + w, y + h));
            pl.Add(new Point2d(x, y + h));
            pl.Closed = true;
            return pl;
        }

        /// <summary>A part whose 5-axis cut runs a half circle of radius 50 with its cut direction tilted outwards.</summary>
        static EntityPart PartWith3dCut()
        {
            var part = (EntityPart)CamAPI.CreatePart(Rect(0, 0, 100, 50), 1, "P1").Data;
            var cut = new PrepCut3d(part.Part.Part);
            for (int i = 0; i <= 30; ++i)
            {
                double a = Math.PI * i / 30;
                cut.Add(new Point3d(50 + 50 * Math.Cos(a), 50 * Math.Sin(a), 0), new Vector3d(3 * Math.Cos(a), 3 * Math.Sin(a), -10));
            }
            cut.Leadin = new PrepCut3d.Point3DVec(cut.points[0]);
            cut.Leadout = new PrepCut3d.Point3DVec(cut.points[30]);
            part.Part.OperationsAdd(cut);
            return part;
        }

        static List<T> All<T>(Drawing drw) => drw.ModelSpace.Data.Entities.OfType<T>().ToList();

        /// <summary>
        /// The abrasive waterjet speed studies plot their curves of the picked part's 5-axis cut
        /// (speeds, curvature, cut depth along the path) into the drawing, on an AWJ machine whose
        /// speed the program sets.
        /// </summary>
        [Theory]
        [InlineData("Cam2d2.Bev5xV2.Abrasive5X")]
        [InlineData("Cam2d2.Bev5xV2.Bev5xAbrasive")]
        [InlineData("Cam2d2.Bev5xV2.Bev5xAbrasive3")]
        public void AbrasiveStudiesPlotTheSpeedsOfThePickedPartsCut(string type)
        {
            Drawing drw = NewCamDrawing();
            CamAPI.Variables.Mac2.Type = MachineType.AWJ;
            CamAPI.Variables.Mac2.SpeedMode = SpeedMode.ByMachine;
            PartWith3dCut();
            int before = All<EntityPoly>(drw).Count;
            Run(Registered(type), Pick(50, 0));
            Assert.True(All<EntityPoly>(drw).Count >= before + 2);
        }
    }
}
