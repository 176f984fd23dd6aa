/*
 * Measures one part's shape to choose which rotations nesting should try. The constructor first
 * flattens the outline and sums its areas. If Align is set, it also finds two align angles. It
 * then builds a convex hull from the points turned into the box-aligned frame. The shape ratios
 * are computed from that hull, and AutoRotation uses the square and rectangle ratios with the
 * align angles to fill Rotation.
 */
namespace DALVEREX.Nest
{
    public class NestPartInfo
    {
        private double gridsize;

        public Cam2d2.EntityPart Prt;
        public int Quantity = 1;

        /// <summary>
        /// TotArea is the area of the whole flattened region, while OutArea sums only its
        /// counterclockwise loops.
        /// </summary>
        public double TotArea, OutArea;

        public int RotationType;
        /// <summary>
        /// Holds normalized angles in radians, kept free of near-duplicates by AddRot.
        /// </summary>
        public System.Collections.Generic.List<double> Rotation = new System.Collections.Generic.List<double>();

        /// <summary>
        /// These shape ratios are set once in the constructor from OutArea and the aligned hull.
        /// Square and Rectangle reach 1 when the outer area fills the hull's box.
        /// </summary>
        public double Circle;
        public double Square;
        public double Rectangle;
        public double Convex;

        public DALVEREX.Genamo.Poly2d ConvexHull = new DALVEREX.Genamo.Poly2d();
        public bool Align;

        private double AlignAngle;
        private double AlignAngle2;


        public NestPartInfo(Cam2d2.EntityPart ent, double gridsize) {
            this.gridsize = gridsize;

            Prt = ent;
            Quantity = Prt.Part.Part.Quantity;

            // Must be set before Prepare runs, since Prepare only computes the align angles and
            // rotates the points when it is true.
            Align = true;

            Prepare();

            Circle = CalcCircular();
            Square = CalcSquare();
            Rectangle = CalcRectangle();
            Convex = CalcConvex();

            AutoRotation();
        }

        public void AutoRotation() {
            Rotation.Clear();
            // A ratio of 1 means the outer area fills its bounding square in the aligned frame, so
            // one rotation is enough, tried unrotated and at the box align angle.
            if (Square >= 1) { // square
                AddRot(0);
                if (Align)
                    AddRot(-AlignAngle);
            } else if (Rectangle >= 1) { // rectangle
                AddRot(0);
                // A rectangle fills its box in the aligned frame, so 0 and a quarter turn are tried,
                // both unrotated and around the box align angle.
                if (Align) {
                    AddRot(System.Math.PI / 2);
                    AddRot(-AlignAngle);
                    AddRot(-AlignAngle + System.Math.PI / 2);
                }
            } else {
                if (!Align) {
                    AddRot(0);
                } else if (Align) {
                    AddRot(0);
                    AddRot(System.Math.PI / 2);
                    AddRot(System.Math.PI);
                    AddRot(System.Math.PI * 3 / 2);

                    AddRot(-AlignAngle);
                    AddRot(-AlignAngle + System.Math.PI / 2);
                    AddRot(-AlignAngle + System.Math.PI);
                    AddRot(-AlignAngle + System.Math.PI * 3 / 2);

                    AddRot(-AlignAngle2);
                    AddRot(-AlignAngle2 + System.Math.PI / 2);
                    AddRot(-AlignAngle2 + System.Math.PI);
                    AddRot(-AlignAngle2 + System.Math.PI * 3 / 2);
                }
            }
        }

        private System.Collections.Generic.List<double> GetAngles() {
            System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<double, double>> tmp = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<double, double>>();

            foreach (DALVEREX.Genamo.Arc2d arc in ConvexHull) {
                tmp.Add(new System.Collections.Generic.KeyValuePair<double, double>(arc.Length, arc.Start.Angle(arc.End)));
            }
            tmp.Sort(delegate (System.Collections.Generic.KeyValuePair<double, double> a, System.Collections.Generic.KeyValuePair<double, double> b) {
                return a.Key.CompareTo(b.Key);
            });

            System.Collections.Generic.List<double> angles = new System.Collections.Generic.List<double>();

            for (int i = 0; i < tmp.Count; i++) {
                angles.Add(tmp[i].Value);
            }

            return angles;
        }

        /// <summary>
        /// Each angle is normalized first, so that -AlignAngle with AlignAngle 0 matches the
        /// existing 0 and is skipped. Any angle within 1e-6 of a stored entry is dropped.
        /// </summary>
        private void AddRot(double ang) {
            ang = DALVEREX.Genamo.Calc.NormalizeAngle(ang);

            foreach (double r in Rotation) {
                if (DALVEREX.Genamo.Calc.Equals(ang, r, 1e-06)) {
                    return;
                }
            }

            Rotation.Add(ang);
        }

        #region Concave

        private void Prepare() {
            DALVEREX.Genamo.Matrix2d rot = new DALVEREX.Genamo.Matrix2d();

            System.Collections.Generic.List<DALVEREX.Genamo.Point2d> pnts = new System.Collections.Generic.List<DALVEREX.Genamo.Point2d>();

            // The flattening tolerance is a fifth of the grid size, for example 0.2 for a grid
            // size of 1.
            DALVEREX.Genamo.Region2d tmp = Prt.Part.Part.Original.Flatten(gridsize * 0.2, DALVEREX.Genamo.FlattenMode.Approximated);

            TotArea = tmp.Area;

            foreach (DALVEREX.Genamo.Poly2d n in tmp) {
                if (n.Direction == DALVEREX.Genamo.Direction.Counterclockwise) {
                    OutArea += n.Area;
                }
                for (int i = 0; i < n.NodeCount; i++) {
                    // Nodes from every loop, clockwise ones included, go into one point list used
                    // by both the align and hull steps.
                    pnts.Add(new DALVEREX.Genamo.Point2d(n[i]));
                }
            }

            if (Align) {
                AlignAngle = DALVEREX.Genamo.Calc.AlignBox(pnts);
                // The second align angle is measured on the unrotated points, like the first, so
                // both are relative to the original orientation.
                AlignAngle2 = DALVEREX.Genamo.Calc.AlignHull(pnts);
                rot = DALVEREX.Genamo.Matrix2d.CreateRotation(-AlignAngle);
            }

            // Turning the points by -AlignAngle puts the hull, and so its extents, in the aligned
            // frame that the ratios are measured in.
            for (int i = 0; i < pnts.Count; i++) {
                pnts[i].Transform(rot);
            }

            System.Collections.Generic.List<DALVEREX.Genamo.Point2d> hull = DALVEREX.Genamo.ConvexHull2d.GrahamScan(pnts);

            foreach (DALVEREX.Genamo.Point2d n in hull) {
                ConvexHull.Add(n);
            }
        }

        double CalcConvex() {
            return OutArea / ConvexHull.Area;
        }

        private double CalcRectangle() {
            return OutArea / ConvexHull.Extents.Area;
        }

        /// <summary>
        /// Uses the longer side of the hull's box. For extents 10 by 5 and OutArea 50, the side is
        /// 10 and the ratio is 0.5, while CalcRectangle gives 50/50 = 1, so AutoRotation takes the
        /// rectangle branch.
        /// </summary>
        private double CalcSquare() {
            DALVEREX.Genamo.Extents2d ext = ConvexHull.Extents;

            double side = System.Math.Max(ext.Width, ext.Height);

            return OutArea / (side * side);
        }

        /// <summary>
        /// Takes the radius of a circle whose perimeter equals the hull's and returns how far that
        /// circle's area strays from OutArea, as a fraction. For a unit square, r = 2/π and the
        /// area is 4/π ≈ 1.27, giving about 0.27; a near-circular part gives about 0.
        /// </summary>
        private double CalcCircular() {
            double r = ConvexHull.Length / (2 * System.Math.PI);

            return System.Math.Abs(1 - System.Math.PI * r * r / OutArea);
        }

        #endregion
    }
}
