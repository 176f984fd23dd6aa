using System;
using DALVEREX.Genamo;
using System.Linq;


namespace Cam2d2
{
    public class ChamferInfo
    {
        public double HeightTop;
        public double HeightBottom;
        public double AngleTop;
        public double AngleBottom;

        public bool Directional;

        public ChamferInfo() { }

        /// <summary>
        /// Compares only the fields that count for the mode: a directional chamfer compares angle
        /// and direction, otherwise all four heights and angles are compared exactly, with no
        /// tolerance.
        /// </summary>
        public bool IsEqual(ChamferInfo c)
        {
            if (Directional != c.Directional)
                return false;

            if(Directional)
            {
                if (c.DirectionalAngle != DirectionalAngle)
                    return false;

                if (c.DirectionalDir != DirectionalDir)
                    return false;
            }
            else
            {
                if(c.HeightBottom != HeightBottom) return false;
                if(c.HeightTop != HeightTop) return false;
                if(c.AngleBottom != AngleBottom) return false;
                if(c.AngleTop != AngleTop) return false;
            }

            return true;
        }

        /// <summary>
        /// A directional chamfer has no separate storage; its angle shares the AngleBottom field,
        /// so writing one changes the other.
        /// </summary>
        public double DirectionalAngle
        {
            get
            { return AngleBottom; }
            set
            {
                AngleBottom = value;
            }
        }

        /// <summary>
        /// The direction shares the AngleTop field, so a directional chamfer and a top bevel angle
        /// cannot both be held.
        /// </summary>
        public double DirectionalDir
        {
            get
            { return AngleTop; }
            set
            {
                AngleTop = value;
            }
        }

        public ChamferInfo(ChamferInfo tocopy)
        {
            HeightTop = tocopy.HeightTop;
            HeightBottom = tocopy.HeightBottom;
            AngleTop = tocopy.AngleTop;
            AngleBottom = tocopy.AngleBottom;
            Directional = tocopy.Directional;
        }

        /// <summary>
        /// Copies tocopy, then reshapes the bevel for the mode: None and Directional keep it,
        /// Straight zeroes all four fields, Top sets the top height to the sheet thickness and
        /// clears the bottom, and any other mode keeps only a bottom bevel.
        /// </summary>
        public ChamferInfo(ChamferInfo tocopy, BevelEnum bev, double thickness)
        {
            HeightTop = tocopy.HeightTop;
            HeightBottom = tocopy.HeightBottom;
            AngleTop = tocopy.AngleTop;
            AngleBottom = tocopy.AngleBottom;
            Directional = tocopy.Directional;

            //case where we don't need any adjustment, just used the given chamfer info
            if (bev == BevelEnum.None || bev == BevelEnum.Directional)
                return;

            if(bev == BevelEnum.Straight)
            {
                HeightTop = 0;
                HeightBottom = 0;
                AngleTop = 0;
                AngleBottom = 0;
                return;
            }

            //were in the top case
            if(bev == BevelEnum.Top)
            {
                // AngleTop is kept from tocopy, so a Top bevel runs the full sheet thickness at
                // the given top angle.
                HeightTop = thickness;
                HeightBottom = 0;
                AngleBottom = 0;
                return;
            }

            //must be in the bottom case            
            HeightTop = 0;
            // Bottom mode zeroes the top bevel and keeps AngleBottom as given, so only the bottom
            // height is set here.
            HeightBottom = thickness;
            AngleTop = 0;

            //bottom case does not need any adjument because that angle will be used
        }

        public bool HasTopBevel
        {
            get
            {
                // A directional chamfer never counts as a top or bottom bevel, even though its
                // angle and direction sit in the same fields.
                if (Directional)
                    return false;

                // Both the height and the angle must exceed the small tolerance; a zero or
                // negative value in either means no bevel.
                if (HeightTop > .000001 && AngleTop > .000001)
                    return true;

                return false;
            }
        }

        public bool HasBottomBevel
        {
            get
            {
                if (Directional)
                    return false;

                if (HeightBottom > .000001 && AngleBottom > .000001)
                    return true;

                return false;
            }
        }
    }

    public class PartPoint : PolyPoint2d
    {
        public Quality Quality = Quality.Medium;
        public ChamferInfo Chamfer = new ChamferInfo();        
        public double Feed;
        public double Feed2;

        //used as a way to tell the system how to draw an arc from tapered cuts easliery.  This should only be checked AFTER options have been merged.
        public BevelEnum BevelEnum;

        //these are use to explictly maintain the loop info
        //this is a major hack to make sure our path stays consistant after feedrates are not defined..  Some part features are not feeds!  and these had
        //bulges that did not go around the entire loop.  They must maintain connectivity for path gen to work.
        public DALVEREX.Genamo.Poly2d loopPoly;
        /// <summary>
        /// Starts at -2 and is carried over unchanged by the copy constructor.
        /// </summary>
        public double loopInfo = -2;

        public bool AllowSplit = true;

        private Vector3d _v;
        public Vector3d ToolDir
        {
            get
            {                
                return _v;
            }

            set
            {
                _v = value;
            }
        }

        public PartPoint() : base() 
        {
            // A new point points the tool straight down the negative Z axis until told otherwise.
            ToolDir = -Vector3d.ZAxis;
        }

        public PartPoint(PolyPoint2d pt) : base(pt)
        {
            ToolDir = -Vector3d.ZAxis;
        }

        public PartPoint(double x, double y, double bulge) : base(x,y,bulge)
        {
            ToolDir = -Vector3d.ZAxis;
        }

        public PartPoint(double x, double y) : this(x, y, 0.0)
        {
        }

        public PartPoint(Point2d pt) : base(pt.X, pt.Y, 0.0)
        {
            ToolDir = -Vector3d.ZAxis;
        }

        /// <summary>
        /// Deep copy: the chamfer, tool direction and loop polygon get new instances so edits to
        /// the copy do not reach the source point.
        /// </summary>
        public PartPoint(PartPoint tocopy) : base(tocopy)
        {
            Quality = tocopy.Quality;
            Chamfer = new ChamferInfo(tocopy.Chamfer);
            Feed = tocopy.Feed;
            Feed2 = tocopy.Feed2;
            ToolDir = new Vector3d(tocopy.ToolDir);
            BevelEnum = tocopy.BevelEnum;

            if(tocopy.loopPoly != null)
            {
                loopPoly = new Poly2d(tocopy.loopPoly);
            }
            loopInfo = tocopy.loopInfo;
            AllowSplit = tocopy.AllowSplit;
        }

        public bool HasTopBevel
        {
            get { return Chamfer.HasTopBevel; }
        }

        public bool HasBottomBevel
        {
            get { return Chamfer.HasBottomBevel; }
        }

        //used after an intersection is done to split an line or arc in a PartPolygon that is geometrically at the spot of an intersection
        public bool Split(Arc2d a, double par, out PartPoint p1, out PartPoint p2)
        {
            p1 = new PartPoint(this);
            p2 = new PartPoint(this);

            Arc2d a1;
            Arc2d a2;
            a.Split(par,out a1,out a2);

            p1.Bulge = a1.Bulge;
            p2.x = a2.Start.X;
            p2.y = a2.Start.Y;
            p2.Bulge = a2.Bulge;

            return true;
        }

        public override string ToString()
        {
            string pp = base.ToString() + ", " + Quality.ToString() + ", " + loopInfo.ToString();
            
            if(loopPoly != null)
            {
                pp += ", LoopPoly: ";
            }
            

            return pp;
        }
    }
}
