using DALVEREX.Genamo;

namespace MPR
{
    /// <summary>
    /// Represents a rigid object that can be used in a Minkowski Portal Refinement algorithm.
    /// </summary>
    public class RigidBody: DALVEREX.Genamo.IExtents2d
    {
        /// <summary>
        /// The body shares this polygon; Translate and Transform change it in place.
        /// </summary>
        public Poly2d pl;
        private Vector2d pos;
        Extents2d bb;

        public RigidBody(Poly2d pl)
        {
            pos = new Vector2d(pl.Centroid);
            this.pl = pl;
        }

        public void Translate(Vector2d v)
        {
            pos += v;
            pl.Translate(v);
            // Extents are cached lazily; once cached they are moved with the body instead of
            // recomputed.
            if (bb == null)
            {
                bb = pl.Extents;
            }
            else
            {
                bb.Translate(v);
            }
        }

        public void Transform(Matrix2d m)
        {
            pl.Transform(m);
            pos = new Vector2d(pl.Centroid);
            // After a general transform the cached box is dropped and rebuilt on next use.
            bb = null;
        }

        /// <summary>
        /// Get the center of the rigid body.
        /// </summary>
        public Vector2d Center
        {
            get
            {
                return pos;
            }
        }

        /// <summary>
        /// The support function B(x) for this rigid body.
        /// </summary>
        /// <param name="n">Vector.</param>
        public Vector2d Support(Vector2d n)
        {
            // Returns the vertex furthest along n; on ties the later vertex wins because of the >=
            // test.
            Vector2d max = new Vector2d(pl.Points[0]);

            for (int i = 1; i < pl.NodeCount; ++i)
            {
                Vector2d v = new Vector2d(pl.Points[i]);
                if ((v - max).DotProduct(n) >= 0f)
                {
                    max = v;
                }
            }

            return max;
        }

        public Extents2d Extents
        {
            get
            {
                if (bb == null)
                {
                   bb = pl.Extents;
                }
                return bb;
            }
        }
    }

}
