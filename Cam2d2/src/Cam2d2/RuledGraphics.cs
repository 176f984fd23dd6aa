/*
 * Builds preview graphics for a ruled bevel: a top outline, a bottom outline and the connector
 * lines between them. Both constructors compute a PartPoly at 0.1 tolerance and place it in sheet
 * coordinates. They then push each node along its tool direction to find its bottom point.
 */
using System;
using System.Collections.Generic;
using Turtle;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
    class RuledGraphics
    {
        public GFXPath top;
        public GFXPath bot;
        public List<Line2d> con = new List<Line2d>();
        public RuledGraphics(EntityPart part, int idx, double thick)
        {
            // The advanced bevel pairs a top curve in Geometry with a bottom curve in
            // OtherObjects, picked by its own indices.
            AdvancedBevel ab = part.Part.Part.Advanced[idx];

            PartPoly pp = ab.Calculate(part.Part.Part.Geometry[ab.top], part.Part.Part.OtherObjects[ab.bot], thick, 0.1);
            pp.Transform(part.Matrix);

            Poly2d p3 = new Poly2d();

            for (int i = 0; i < pp.NodeCount; i++)
            {
                Vector3d v = new Vector3d(pp[i].ToolDir);
                double angle = v.Angle(Vector3d.ZAxis);
                // Dividing by the cosine stretches the tool vector until its vertical part equals
                // the thickness. At 45° and thickness 10, dist is about 14.14 and the XY offset is
                // 10.
                double dist = Math.Abs(thick / Math.Cos(angle));

                v.Normalize();
                v *= dist;



                Point3d p1 = new Point3d(pp[i].x, pp[i].y, 0);
                // Only x and y of the shifted point are kept, so the bottom outline is the top
                // outline projected along each node's tool axis.
                Point3d p2 = p1 + v;
                Line2d l = new Line2d(new Point2d(p1.x, p1.y), new Point2d(p2.x, p2.y));
                con.Add(l);
                p3.Add(l.End);
            }

            this.top = pp.ToPoly().ToPath();
            this.bot = p3.ToPath();
        }

		public RuledGraphics(RuledBevel rb, double thickness, Matrix2d matrix)
		{
			PartPoly pp = rb.Calculate(thickness, 0.1);
			pp.Transform(matrix);

			Poly2d p3 = new Poly2d();

			for(int i = 0; i < pp.NodeCount; i++)
			{
				Vector3d v = new Vector3d(pp[i].ToolDir);
				double angle = v.Angle(Vector3d.ZAxis);
				double dist = Math.Abs(thickness / Math.Cos(angle));

				v.Normalize();
				v *= dist;

				Point3d p1 = new Point3d(pp[i].x, pp[i].y, 0);
				Point3d p2 = p1 + v;
				Line2d l = new Line2d(new Point2d(p1.x, p1.y), new Point2d(p2.x, p2.y));
				con.Add(l);
				p3.Add(l.End);
			}

			this.top = pp.ToPoly().ToPath();
			this.bot = p3.ToPath();
		}
    }
}
