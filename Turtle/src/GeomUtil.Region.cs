using System;

namespace Turtle
{
    public static partial class GeomUtil
    {
        /// <summary>The region's polys as closed subpaths, arcs kept as arcs.</summary>
        public static GFXPath RegionToPath(DALVEREX.Genamo.Region2d region)
        {
            GFXPath path = new GFXPath();
            foreach (DALVEREX.Genamo.Poly2d ply in region)
            {
                if (ply.NodeCount < 1)
                    continue;
                path.MoveTo(ply.Start.X, ply.Start.Y);
                foreach (DALVEREX.Genamo.Arc2d arc in ply)
                {
                    if (arc.Linear)
                        path.LineTo(arc.End.X, arc.End.Y);
                    else
                        path.ArcTo(arc.End.X, arc.End.Y, arc.Bulge);
                }
                if (ply.Closed)
                    path.CloseSubPath();
            }
            return path;
        }

        /// <summary>The bulge (the tangent of a quarter of the sweep) of an arc of the given sweep (radians, positive counter clockwise).</summary>
        public static double GetArcBulgeFromSweepAngle(double sweep)
        {
            return Math.Tan(sweep / 4);
        }
    }
}
