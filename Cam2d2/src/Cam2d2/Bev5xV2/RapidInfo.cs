/*
 * Holds the data kept for each vertex of a rapid polyline: an active flag, a name, a conditional
 * flag and an optional direction vector, with two setters and a copy constructor.
 */
namespace Cam2d2.Bev5xV2
{
    public class RapidInfo
    {
        /// <summary>
        /// Marks the vertex as a stop: RapidPoly.Stop3D returns only points with this set, and
        /// RapidPoly.ClearStops resets it.
        /// </summary>
        public bool Active;
        public string Name = ad.ajm.dkb();

        public bool Conditional = false;

        public DALVEREX.Genamo.Vector3d Direction;

        public RapidInfo()
        {
        }

        public RapidInfo(bool active, string name, bool cond)
        {
            this.Active = active;
            this.Name = name;
            this.Conditional = cond;
        }

        public RapidInfo(RapidInfo r)
        {
            this.Active = r.Active;
            this.Name = r.Name;
            this.Conditional = r.Conditional;
            // Direction stays null when the source has none; otherwise a new Vector3d object is
            // built from it instead of sharing the source's reference.
            if (r.Direction != null)
                this.Direction = new DALVEREX.Genamo.Vector3d(r.Direction);
        }

        /// <summary>
        /// Leaves Direction unchanged; Set(Vector3d) is the only setter for it.
        /// </summary>
        public void Set(bool active, string name, bool cond)
        {
            this.Active = active;
            this.Name = name;
            this.Conditional = cond;
        }

        public void Set(DALVEREX.Genamo.Vector3d dir)
        {
            if (dir == null)
            {
                this.Direction = null;
            }
            else
            {
                this.Direction = new DALVEREX.Genamo.Vector3d(dir);
            }
        }
    }
}
