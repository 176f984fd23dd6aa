using System;
using System.Windows.Forms;
using DALVEREX.Genamo;

namespace Cam2d2
{
    public class AbrEdge2
    {
        public Arc2d Seg; // Geometry
        public Quality Qual = Quality.Medium; // Desired quality   
        public double StartAngle; // Turn into start
        public double EndAngle; // Turn out from end
        public double StartSpeed; // Speed at start
        public double EndSpeed; // Speed at end
        /// <summary>
        /// The ceiling for this edge, used when no acceleration, deceleration or turn limit
        /// applies.
        /// </summary>
        public double MaxSpeed; // Speed when no max acc/dec or turn limitation
        public double StartThickness; // Thickness at start
        public double EndThickness; // Thickness at end
        public double StartDist; // Distance backward from start to modify for intersect
        public double EndDist; // Distance forward from end to modify for intersect
        public bool OutsideCorner;
        public int OrgSeg = -1; // Segment index in original geometry. -1=Virtual
        public double factor = 1; // Speed factor, used for multiple layers / machines
        public bool loop = false;

        public AbrEdge2(AbrEdge2 e)
        {
            Seg = new Arc2d(e.Seg);
            Qual = e.Qual;
            StartAngle = e.StartAngle;
            EndAngle = e.EndAngle;
            StartSpeed = e.StartSpeed;
            EndSpeed = e.EndSpeed;
            MaxSpeed = e.MaxSpeed;
            StartThickness = e.StartThickness;
            EndThickness = e.EndThickness;
            StartDist = e.StartDist;
            EndDist = e.EndDist;
            OrgSeg = e.OrgSeg;
            OutsideCorner = e.OutsideCorner;
            factor = e.factor;
            loop = e.loop;
        }

        public AbrEdge2(Arc2d a, Quality q, double t1, double t2, int id, double factor = 1, bool loop = false)
        {
            Seg = a;
            Qual = q;
            StartThickness = t1;
            EndThickness = t2;
            StartDist = EndDist = 0;
            OrgSeg = id;
            this.factor = factor;
            this.loop = loop;
        }

        /// <summary>
        /// param is a fraction, 0..1, along the segment. Both halves get speed s and angle 0 at the
        /// cut, and the intersect distances are cleared there.
        /// </summary>
        public void SplitEdge(out AbrEdge2 e1, out AbrEdge2 e2, double param, double s)
        {
            Point2d p = Seg.Eval(param);
            e1 = new AbrEdge2(this);
            e1.Seg.SetEnd(p);
            e1.EndAngle = 0;
            e1.EndSpeed = s;
            e1.EndDist = 0;
            e2 = new AbrEdge2(this);
            e2.Seg.SetStart(p);
            e2.StartAngle = 0;
            e2.StartSpeed = s;
            e2.StartDist = 0;
        }

        // Returns modified length for a split
        public double Length
        {
            // Clamped at zero, so overlapping intersect corrections never give a negative length.
            get { return System.Math.Max(0, Seg.Length - StartDist - EndDist); }
        }
        public double FeedFac { get; set; }


    };
}
