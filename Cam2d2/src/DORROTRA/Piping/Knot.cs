/*
 * Represents a point on a pipe path that also carries the cross-section size for runs ending
 * there, a junction flag with an optional parent run, and the runs attached to it. The
 * median-plane methods mitre a run's end. Each builds planes through the knot whose normals
 * average the run's direction with a neighbour's. It then slides every contour point of the run
 * along the run's axis onto the plane reached at the lowest parameter. Connection.GetLines
 * supplies the neighbours already oriented so the directions pair correctly.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
namespace DORROTRA.Piping
{
    public class Knot : Point3d
    {
        //data shared with all child connections

        public readonly double Width;
        public readonly double Height;
        /// <summary>
        /// Corner radii of the contour; with zero Width and Height they are the section's half
        /// axes.
        /// </summary>
        public readonly double WidthRadius;
        public readonly double HeightRadius;
        public readonly bool IsJunction;
        /// <summary>
        /// The run Connection.GetLines clips against when this knot is an end; null from the first
        /// constructor.
        /// </summary>
        public readonly Connection JunctionParent;
        /// <summary>
        /// Read by Connection.GetLines to find the neighbouring runs at this knot.
        /// </summary>
        internal List<Connection> Connections = new List<Connection>();

        public Knot(double x, double y, double z, double width, double height, double xradius, double yradius, bool isjunction)
            : base(x, y, z)
        {
            this.Width = width;
            this.Height = height;
            this.WidthRadius = xradius;
            this.HeightRadius = yradius;
            this.IsJunction=isjunction;
            this.JunctionParent = null;
        }

        public Knot(double x, double y, double z, double width, double height, double xradius, double yradius, bool isjunction, Connection junctionparent)
            : base(x, y, z)
        {
            this.Width = width;
            this.Height = height;
            this.WidthRadius = xradius;
            this.HeightRadius = yradius;
            this.IsJunction = isjunction;
            this.JunctionParent = junctionparent;
        }

        /// <summary>
        /// The normal is the plain average of two unit directions, not renormalized: incoming
        /// (0,1,0) and outgoing (1,0,0) give (0.5,0.5,0), the 45° plane bisecting a right-angle
        /// bend.
        /// </summary>
        public Plane3d MedianPlane(Connection incomming, Connection outgoing)
        {
            Vector3d incvec = incomming.Normal;
            Vector3d outvec = outgoing.Normal;
            Vector3d medianvec = new Vector3d((incvec.x + outvec.x) / 2, (incvec.y + outvec.y) / 2, (incvec.z + outvec.z) / 2);
            return new Plane3d(this,medianvec);
        }

        /// <summary>
        /// Example: a run arriving along +Y at the origin and leaving along +X. Contour point
        /// (r,0,0) meets x + y = 0 at u = -r and moves back, while (-r,0,0) gets u = +r, forming
        /// the mitre.
        /// </summary>
        public List<Point3d> GetMedianPlanePointsAtEnd(Connection incomming, List<Connection> outgoing)
        {
            List<Plane3d> planes = new List<Plane3d>();
            foreach (Connection c in outgoing)
            {
                Plane3d pl = this.MedianPlane(incomming, c);
                planes.Add(pl);
            }

            List<Point3d> p1s = incomming.GetContour(incomming.End);
            List<Point3d> p2s = new List<Point3d>();
            Vector3d vec = incomming.Normal;
            foreach (Point3d p in p1s)
            {
                Line3d l=new Line3d(p, p + vec);
                double minU = double.MaxValue;
                foreach (Plane3d pl in planes)
                {
                    double u;
                    // A plane parallel to the run's axis aborts the whole trim with an exception.
                    if (!pl.ParametricIntersect(l.Start, l.End, out u))
                    {
                        throw new Exception("failed to trim line.");
                    }
                    else
                    {
                        // With several outgoing runs, the lowest parameter decides which plane the
                        // point lands on.
                        if (u < minU)
                            minU = u;
                    }
                }
                if (minU == double.MinValue)
                    throw new Exception("failed to trim. can't have  a negative intime");
                p2s.Add(l.Eval(minU));
            }
            return p2s;
        }

        /// <summary>
        /// Gets the 'new' trim points at the start, given an 'old' outgoing connection.
        /// This function basically reverses the vector of the outgoing connection and intersects it with all other incomming connections.
        /// The results are transformed back to retrieve the 'new' points and returned.
        /// </summary>
        /// <param name="outgoing">The outgoing connection.</param>
        /// <param name="incomming">The other incomming connections.</param>
        /// <returns></returns>
        public List<Point3d> GetMedianPlanePointsAtStart(Connection outgoing, List<Connection> incomming)
        {
            List<Plane3d> planes = new List<Plane3d>();
            foreach (Connection c in incomming)
            {
                Plane3d pl = this.MedianPlane(c, outgoing);
                planes.Add(pl);
            }

            List<Point3d> p1s = outgoing.GetContour(outgoing.Start);
            List<Point3d> p2s = new List<Point3d>();
            // The ray runs against the run's direction, so the lowest parameter is taken along
            // that reversed ray.
            Vector3d vec =-outgoing.Normal;
            foreach (Point3d p in p1s)
            {
                Line3d l = new Line3d(p, p + vec);
                double minU = double.MaxValue;
                foreach (Plane3d pl in planes)
                {
                    double u;
                    if (!pl.ParametricIntersect(l.Start, l.End, out u))
                    {
                        throw new Exception("failed to trim line.");
                    }
                    else
                    {
                        if (u < minU)
                            minU = u;
                    }
                }
                p2s.Add(l.Eval(minU));
            }
            return p2s;
        }
    }
}
