/*
 * Simplifies an open 2D or 3D polyline with the Douglas–Peucker method. Each Compute seeds a
 * linked list with the first and last points, and RecursiveInsert then adds the point farthest
 * from the current chord between two list nodes, splitting the index range at that point until
 * every remaining point is closer than tol. The list is copied into a new polyline, and the input
 * is not changed.
 */
using DALVEREX.Genamo;
using System;

namespace ImageTracer
{
    public static class DouglasPeucker
    {
        public static Poly2d Compute(Poly2d inpol, double tol)
        {
            // Only the 2D overload rejects closed input; the 3D one has no such check.
            if (inpol.Closed)
                throw new Exception(":(");
            int six = 0;
            int eix = inpol.NodeCount - 1;
            LinkList<Point2d> lst = new LinkList<Point2d>();
            var sit = lst.AddLast(inpol[six]);
            var eit = lst.AddLast(inpol[eix]);

            // With a single node, six and eix are both 0, so the output holds that point twice.
            RecursiveInsert(inpol, six, eix, lst, sit, eit, tol);

            Poly2d npoly = new Poly2d();
            foreach (Point2d p in lst)
                npoly.Add(p);
            return npoly;
        }

        /// <summary>
        /// Searches input indices strictly between six and eix for the point farthest from the line
        /// through the two bounding list nodes.
        /// </summary>
        private static void RecursiveInsert(Poly2d poly, int six, int eix, LinkList<Point2d> lst, LinkListNode<Point2d> sit, LinkListNode<Point2d> eit, double tol)
        {
            int ix = six;
            ix++;
            int bestidx = -1;
            double double2 = -1;
            Line2d cline = new Line2d(sit.Data, eit.Data);
            while (ix < eix)
            {
                var dist = cline.Distance(poly[ix]);
                if (dist > double2)
                {
                    double2 = dist;
                    bestidx = ix;
                }
                ix++;
            }
            // Adjacent indices leave bestidx at -1. A maximum equal to tol is still kept, because
            // only distances below tol stop the recursion.
            if (bestidx < 0 || double2 < tol)
                return;
            Point2d p = poly[bestidx];
            // The new node becomes the right bound of the left half and the left bound of the
            // right half. For example, on nodes 0..4 with node 2 at distance 1.5 and tol 0.9, the
            // recursion continues on ranges 0–2 and 2–4.
            var mit = lst.Insert(eit, p);
            RecursiveInsert(poly, six, bestidx, lst, sit, mit, tol);
            RecursiveInsert(poly, bestidx, eix, lst, mit, eit, tol);
        }

        public static Poly3d Compute(Poly3d inpol, double tol)
        {
            int six = 0;
            int eix = inpol.NodeCount - 1;
            LinkList<Point3d> lst = new LinkList<Point3d>();
            var sit = lst.AddLast(inpol[six]);
            var eit = lst.AddLast(inpol[eix]);

            RecursiveInsert(inpol, six, eix, lst, sit, eit, tol);

            Poly3d npoly = new Poly3d();
            foreach (Point3d p in lst)
                npoly.Add(p);
            return npoly;
        }

        /// <summary>
        /// Same farthest-point split as the 2D overload, measured as 3D distance to a Line3d.
        /// </summary>
        private static void RecursiveInsert(Poly3d poly, int six, int eix, LinkList<Point3d> lst, LinkListNode<Point3d> sit, LinkListNode<Point3d> eit, double tol)
        {
            int ix = six;
            ix++;
            int bestidx = -1;
            double double2 = -1;
            Line3d cline = new Line3d(sit.Data, eit.Data);
            while (ix < eix)
            {
                var dist = cline.Distance(poly[ix]);
                if (dist > double2)
                {
                    double2 = dist;
                    bestidx = ix;
                }
                ix++;
            }
            if (bestidx < 0 || double2 < tol)
                return;
            Point3d p = poly[bestidx];
            var mit = lst.Insert(eit, p);
            RecursiveInsert(poly, six, bestidx, lst, sit, mit, tol);
            RecursiveInsert(poly, bestidx, eix, lst, mit, eit, tol);
        }
    }
}
