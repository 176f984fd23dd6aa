using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.Drawing;
using Triangle = devDept.Eyeshot.Entities.Triangle;

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// Sublcass of Surface used for the beveled cut surfaces
    /// </summary>
    public class BevelSurface : devDept.Eyeshot.Entities.Surface, ISupportDoubleClick
    {
        /// <summary>
        /// Polys for generation of 3d surface
        /// </summary>
        public List<PartPoly> Polys;
        /// <summary>
        /// Thickness of polys
        /// </summary>
        public double Thickness;
        /// <summary>
        /// Type of bevel: U, 2D, Normal etc.
        /// </summary>
        public BevelEnum Bev;
        /// <summary>
        /// Custom name
        /// </summary>
        public string Name = "";
        /// <summary>
        /// Index of the poly used to generate this part
        /// </summary>
        public int PolyIndex = -1;
        /// <summary>
        /// Index of arc if this is a cut around an arc
        /// </summary>
        public int ArcIndex = -1;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="s"></param>
        public BevelSurface(Surface s) : base(s)
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="s"></param>
        /// <param name="polyidx"></param>
        /// <param name="arcidx"></param>
        /// <param name="bev"></param>
        public BevelSurface(Surface s, int polyidx, int arcidx, BevelEnum bev = BevelEnum.None) : base(s)
        {
            PolyIndex = polyidx;
            ArcIndex = arcidx;
            Bev = bev;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="s"></param>
        /// <param name="polys"></param>
        /// <param name="thickness"></param>
        public BevelSurface(Surface s, List<PartPoly> polys, double thickness) : base(s)
        {
            Polys = polys;
            Thickness = thickness;
        }
        /// <summary>
        /// Adds copy of the polys
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // Only PolyIndex, ArcIndex and Bev go through the constructor; Name, Thickness and
            // FillerSurface must be copied by hand, so a new field needs a line here too.
            var n = new BevelSurface(this, PolyIndex, ArcIndex, Bev);
            n.Name = Name;
            n.Thickness = Thickness;
            n.FillerSurface = FillerSurface;
            // Each PartPoly is copied, so moving or transforming the clone leaves the source polys
            // untouched. A null Polys stays null in the clone.
            if (Polys != null)
            {
                n.Polys = new List<PartPoly>();

                foreach (var p in Polys)
                {
                    n.Polys.Add(new PartPoly(p, true));
                }
            }
            return n;
        }
        /// <summary>
        /// Is this surface used to fill between flat polys and cut polys?
        /// </summary>
        public bool FillerSurface
        {
            get;
            internal set;
        }
        /// <summary>
        /// Transforms the poly's as wel as mesh
        /// </summary>
        /// <param name="xForm"></param>
        public override void TransformBy(Transformation xForm)
        {
            // The mesh is transformed first; the polys then follow with the same transformation so
            // both stay in step.
            base.TransformBy(xForm);

            if (Polys != null)
            {
                // The polys are 2D, so only the planar part of the 3D transformation reaches them.
                // A transform with Z rotation or tilt moves the mesh fully but the polys only in
                // XY.
                var mp = BevAPI.ToMatrix3d(xForm).AsMatrix2d();

                foreach (var p in Polys)
                {
                    p.Transform(mp);
                }
            }
        }
        /// <summary>
        /// Translates polys as well as the mesh
        /// </summary>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        /// <param name="dz"></param>
        public override void Translate(double dx, double dy, double dz = 0)
        {
            base.Translate(dx, dy, dz);

            if (Polys != null)
            {
                foreach (var p in Polys)
                {
                    // The polys are 2D, so dz moves only the mesh and the polys keep their XY
                    // position.
                    p.Translate(dx, dy);
                }
            }
        }
        /// <summary>
        /// Fired when double clicked
        /// </summary>
        public void OnDoubleClick()
        {
            // Errors from the command run are swallowed so a double click never throws into the
            // viewport.
            try
            {
                // The surface is selected first so that the Showcodes command acts on it.
                Selected = true;
                BevAPI.MainForm.RunCommand("Showcodes");

            }
            catch { }
        }
        /// <summary>
        /// Sets the surface color, if value is the surfacecolor and color is lighter
        /// then keep it lighter.
        /// </summary>
        public override Color Color
        {
            get
            {
                return base.Color;
            }
            set
            {
                // Fallback surface color used when no main form exists, for example before the UI
                // is up.
                var c = Color.FromArgb(94, 190, 142);
                var srfcolor = c;

                if (BevAPI.MainForm != null)
                {
                    srfcolor = BevAPI.MainForm.GetSurfaceColor();
                }

                // When the assigned color equals the general surface color, this fixed color is
                // used instead, keeping only the alpha of the value, so bevel surfaces stay apart
                // from plain surfaces.
                if (value == srfcolor)
                {
                    base.Color = Color.FromArgb(value.A, c);
                }
                else
                {
                    base.Color = value;
                }
            }
        }
    }
}
