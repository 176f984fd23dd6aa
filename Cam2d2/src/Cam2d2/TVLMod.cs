using DALVEREX.Genamo;
using System;

namespace Cam2d2
{
    /// <summary>
    /// Represents the tangential and vertical laging.
    /// </summary>
    class TVLMod
    {
        Vector3d tv1;
        Vector3d tv2;
        Vector3d tacvec;        //computed tac vector.
        //raw user values
        public double tac;
        double voc;
        double lag;
        public bool inside;
        double par;
        double distfrominside;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="tv1">Direction of the lag</param>
        /// <param name="tv2"></param>
        /// <param name="tacvec"></param>
        /// <param name="tac"></param>
        /// <param name="voc"></param>
        /// <param name="lag"></param>
        /// <param name="inside"></param>
        /// <param name="par"></param>
        /// <param name="distfrominside"></param>
        public TVLMod(Vector3d tv1, Vector3d tv2, Vector3d tacvec, double tac, 
                     double voc, double lag, bool inside, double par, double distfrominside)
        {
            this.tv1 = tv1;
            this.tv2 = tv2;
            this.tacvec = tacvec;
            this.tac = tac;
            this.voc = voc;     
            this.lag = lag;
            this.inside = inside;
            this.par = par;
            this.distfrominside = distfrominside;
        }

        /// <summary>
        /// Modifies the cut direction of the segment with the lag and time alignment offset.
        /// The lag is faded in and out depending on the distance from the inside.
        /// </summary>
        public void Apply(PrepCut3d.Point3DVec seg, bool apply_lag, bool apply_tac)
        {
            double factor = 0.8;
            // The fade rises from 0 at the inside to 1 when distfrominside equals lag, then falls
            // back to 0 at twice lag. With lag 2: dist 1 gives 0.5, dist 2 gives 1, dist 3 gives
            // 0.5, dist 4 or more gives 0.
            double fade = distfrominside / (2.0 * lag);
            fade = Calc.Clamp(fade, 0.0, 1.0);
            fade *= 2.0;
            if (fade > 1.0 && fade <= 2.0)
                fade = 2.0 - fade;

            // For a positive scale, full fade raises it to at least 0.8. With par 0.5: scale 0.4
            // rises to 0.6 at fade 0.5.
            double scale = factor * par;
            if (scale > 0)
                scale = Calc.Interpolate(scale, Math.Max(scale, factor), fade);

            double lagdist = lag * scale;
            // A zero lag at zero distance can give NaN here; the lag is then dropped.
            if (double.IsNaN(lagdist))
                apply_lag = false;
            if (!apply_lag)
                lagdist = 0;
            if (!apply_tac)
                tac = 0;

            // The new cut direction is the old one minus the lag and tac offsets, since v works
            // out to -CutDir plus those offsets.
            Point3d p = seg.Position - seg.CutDir + tv1 * lagdist + tacvec * tac;
            Vector3d v = new Vector3d(seg.Position, p);
            // The old direction is copied before it is overwritten.
            seg.CutDirOriginal = new Vector3d(seg.CutDir);
            seg.CutDir = -v;
        }
        
        /// <summary>
        /// Modifies the cut direction of the segment with the full lag and time alignment offset.
        /// </summary>
        /// <param name="seg"></param>
        /// <param name="apply_lag"></param>
        /// <param name="apply_tac"></param>
        /// <param name="prv"></param>
        /// <param name="nxt"></param>
        public void Apply2(PrepCut3d.Point3DVec seg, bool apply_lag, bool apply_tac, 
            PrepCut3d.Point3DVec prv, PrepCut3d.Point3DVec nxt) {
            
            // Unlike Apply, the full lag is used with no fade or par scaling.
            double lagdist = lag;
            if (double.IsNaN(lagdist))
                apply_lag = false;
            if (!apply_lag)
                lagdist = 0;
            if (!apply_tac)
                tac = 0;

            var p = seg.Position - seg.CutDir + tv1 * lagdist + tacvec * tac;
            var v = new Vector3d(seg.Position, p);

            //for the onscreen display of the vectors.
            seg.CutDirOriginal = new Vector3d(seg.CutDir);
            seg.CutDir = -v;
        }



        //modify the time align offset to maintain voc.
        internal Vector3d GetVOC()
        {
            // This is the cosine of half the angle between tv1 and tv2. At 60 degrees it is about
            // 0.866, so voc 1 becomes about 1.155. A non-positive value skips the division. voc is
            // changed in place, so repeated calls compound.
            var theta = Math.Cos(tv1.Angle(tv2) * 0.5);
            if (theta > 0)
                voc /= theta;

            return tacvec * voc;
        }

    }





}
