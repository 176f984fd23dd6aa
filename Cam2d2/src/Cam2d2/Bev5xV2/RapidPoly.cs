/*
 * Stores a polyline as an ordered list of pairs, each a Genamo Point3d with its RapidInfo, and
 * converts it to and from Eyeshot LinearPath and point lists and to a Genamo Poly3d. Copying a
 * poly whose list is null, or building from a null LinearPath, leaves the list null, so most
 * members check for null first. Transform rewrites point coordinates in place. GetInfo and SetInfo
 * hand out and store RapidInfo objects by reference, so edits through them change the poly. Stop3D
 * and ClearStops read and reset each vertex's Active flag.
 */
namespace Cam2d2.Bev5xV2
{
    public class RapidPoly
    {
        public System.Collections.Generic.List<DALVEREX.Genamo.Pair<DALVEREX.Genamo.Point3d, RapidInfo>> points;

        public RapidPoly()
        {
            this.points = new System.Collections.Generic.List<DALVEREX.Genamo.Pair<DALVEREX.Genamo.Point3d, RapidInfo>>();
        }

        public RapidPoly(RapidPoly pl)
        {
            // The list field then keeps its default of null, and Count reports 0.
            if (pl.points == null)
                return;
            this.points = new System.Collections.Generic.List<DALVEREX.Genamo.Pair<DALVEREX.Genamo.Point3d, RapidInfo>>();
            foreach (DALVEREX.Genamo.Pair<DALVEREX.Genamo.Point3d, RapidInfo> point in pl.points)
                this.points.Add(new DALVEREX.Genamo.Pair<DALVEREX.Genamo.Point3d, RapidInfo>(new DALVEREX.Genamo.Point3d(point.First), new RapidInfo(point.Second)));
        }

        public RapidPoly(System.Collections.Generic.List<devDept.Geometry.Point3D> pts)
        {
            this.points = new System.Collections.Generic.List<DALVEREX.Genamo.Pair<DALVEREX.Genamo.Point3d, RapidInfo>>();
            // Every point starts with a default RapidInfo, so none is active until its info is
            // set.
            foreach (devDept.Geometry.Point3D pt in pts)
                this.points.Add(new DALVEREX.Genamo.Pair<DALVEREX.Genamo.Point3d, RapidInfo>(new DALVEREX.Genamo.Point3d(pt.X, pt.Y, pt.Z), new RapidInfo()));
        }

        public RapidPoly(devDept.Eyeshot.Entities.LinearPath lp)
        {
            // A null path leaves the list null, not empty.
            if (lp == null)
                return;
            this.points = new System.Collections.Generic.List<DALVEREX.Genamo.Pair<DALVEREX.Genamo.Point3d, RapidInfo>>();
            foreach (devDept.Geometry.Point3D vertex in lp.Vertices)
                this.points.Add(new DALVEREX.Genamo.Pair<DALVEREX.Genamo.Point3d, RapidInfo>(new DALVEREX.Genamo.Point3d(vertex.X, vertex.Y, vertex.Z), new RapidInfo()));
        }

        public DALVEREX.Genamo.Poly3d ToPoly3d()
        {
            if (this.points == null)
                return null;
            DALVEREX.Genamo.Poly3d p = new DALVEREX.Genamo.Poly3d();
            foreach (DALVEREX.Genamo.Pair<DALVEREX.Genamo.Point3d, RapidInfo> point in this.points)
                p.Add(new DALVEREX.Genamo.Point3d(point.First));
            // Walks the indices from NodeCount-1 down to 0. With 3 nodes, nodeCount runs 3, 2, 1,
            // giving indices 2, 1, 0. Each node is matched to the pair at the same index.
            for (int nodeCount = p.NodeCount; nodeCount != 0; --nodeCount)
            {
                int index = nodeCount - 1;
                // Assigns the stored RapidInfo object itself, not a new one.
                p[index].Tag = this.points[index].Second;
            }
            return p;
        }

        public devDept.Eyeshot.Entities.LinearPath ToLinearPath()
        {
            System.Collections.Generic.List<devDept.Geometry.Point3D> pointList = new System.Collections.Generic.List<devDept.Geometry.Point3D>();
            if (this.points == null)
                return null;
            // Only coordinates are carried over; the RapidInfo of each point is dropped.
            foreach (DALVEREX.Genamo.Pair<DALVEREX.Genamo.Point3d, RapidInfo> point in this.points)
                pointList.Add(new devDept.Geometry.Point3D(point.First.x, point.First.y, point.First.z));
            return new devDept.Eyeshot.Entities.LinearPath(pointList);
        }

        public System.Collections.Generic.List<devDept.Geometry.Point3D> Stop3D()
        {
            System.Collections.Generic.List<devDept.Geometry.Point3D> pt = new System.Collections.Generic.List<devDept.Geometry.Point3D>();
            // Returns an empty list, not null, when there are no points.
            if (this.points == null)
                return pt;
            foreach (DALVEREX.Genamo.Pair<DALVEREX.Genamo.Point3d, RapidInfo> point in this.points)
            {
                if (point.Second.Active)
                    pt.Add(new devDept.Geometry.Point3D(point.First.x, point.First.y, point.First.z));
            }
            return pt;
        }

        public void Transform(devDept.Geometry.Transformation t)
        {
            if (this.points == null)
                return;
            foreach (DALVEREX.Genamo.Pair<DALVEREX.Genamo.Point3d, RapidInfo> point in this.points)
            {
                devDept.Geometry.Point3D point3d = new devDept.Geometry.Point3D(point.First.x, point.First.y, point.First.z);
                point3d.TransformBy(t);
                // Writes back into the existing Point3d object, so any other holder of that object
                // sees the moved coordinates.
                point.First.x = point3d.X;
                point.First.y = point3d.Y;
                // Direction goes through Point3D.TransformBy, less the transformed origin, so only
                // rotation and scale of t are applied to it.
                point.First.z = point3d.Z;
                if (null != point.Second.Direction)
                {
                    point3d = new devDept.Geometry.Point3D(point.Second.Direction.x, point.Second.Direction.y, point.Second.Direction.z);
                    point3d.TransformBy(t);
                    // Subtracting the transformed origin removes the translation. For a pure move
                    // by (5,0,0), direction (1,0,0) becomes (6,0,0), minus the origin's (5,0,0),
                    // giving (1,0,0) again. The result is stored as a new Vector3d.
                    devDept.Geometry.Point3D origin = new devDept.Geometry.Point3D(0.0, 0.0, 0.0);
                    origin.TransformBy(t);
                    point.Second.Direction = new DALVEREX.Genamo.Vector3d(point3d.X - origin.X, point3d.Y - origin.Y, point3d.Z - origin.Z);
                }
            }
        }

        /// <summary>
        /// As the Eyeshot overload, stored directions get only the rotation and scale of t.
        /// </summary>
        public void Transform(DALVEREX.Genamo.Matrix3d t)
        {
            if (this.points == null)
                return;
            foreach (DALVEREX.Genamo.Pair<DALVEREX.Genamo.Point3d, RapidInfo> point in this.points)
            {
                point.First.Transform(t);
                // Unlike the Eyeshot overload, the existing Direction object is changed in place
                // rather than replaced.
                if (null != point.Second.Direction)
                    point.Second.Direction.Transform(t);
            }
        }

        public RapidInfo GetInfo(int idx)
        {
            // Out of range, or with no list, a fresh default RapidInfo is returned that is not
            // stored, so changes to it are lost. In range, the stored instance is returned and
            // edits to it change this poly.
            if (this.points == null || idx < 0 || idx >= this.points.Count)
                return new RapidInfo();
            return this.points[idx].Second;
        }

        public int Count
        {
            get
            {
                if (this.points == null)
                    return 0;
                return this.points.Count;
            }
        }

        public void SetInfo(int idx, RapidInfo r)
        {
            if (idx < 0 || idx >= this.points.Count)
                return;
            // Stores r itself, so later changes to r show up in this poly. An out-of-range index
            // is ignored.
            this.points[idx].Second = r;
        }

        public void ClearStops()
        {
            if (this.points == null)
                return;
            // Sets Active to false on every point, after which Stop3D returns an empty list.
            foreach (DALVEREX.Genamo.Pair<DALVEREX.Genamo.Point3d, RapidInfo> point in this.points)
                point.Second.Active = false;
        }

        public devDept.Geometry.Point3D StartPoint
        {
            get
            {
                // Only a null list is handled. The first element is read directly, so the list
                // must have at least one point.
                if (this.points == null)
                    return null;
                return new devDept.Geometry.Point3D(this.points[0].First.x, this.points[0].First.y, this.points[0].First.z);
            }
        }

        public devDept.Geometry.Point3D EndPoint
        {
            get
            {
                if (this.points == null)
                    return null;
                // With Count 4 this reads index 3. An empty list gives index -1, which List
                // indexing rejects.
                int index = this.points.Count - 1;
                return new devDept.Geometry.Point3D(this.points[index].First.x, this.points[index].First.y, this.points[index].First.z);
            }
        }

        public devDept.Geometry.Point3D[] Vertices
        {
            get
            {
                if (this.points == null)
                    return null;
                // Builds new Point3D objects, so changing the returned array leaves the stored
                // points unchanged.
                System.Collections.Generic.List<devDept.Geometry.Point3D> pointList = new System.Collections.Generic.List<devDept.Geometry.Point3D>();
                foreach (DALVEREX.Genamo.Pair<DALVEREX.Genamo.Point3d, RapidInfo> point in this.points)
                    pointList.Add(new devDept.Geometry.Point3D(point.First.x, point.First.y, point.First.z));
                return pointList.ToArray();
            }
        }
    }
}
