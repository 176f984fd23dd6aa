/*
 * Supplies cutting-rate factors by reading per-thickness entries from the current material and
 * machine, and blends the two nearest stored thicknesses when the requested one has no entry of
 * its own. Most public methods call GetMatThickness to get a bracketing pair and a 0..1 blend
 * factor, then blend one property of each entry. TVL and ZeroTACFeed prefer a per-material TVL
 * file loaded at construction. When no such file or data exists, TVL builds its curves from the
 * older per-thickness settings. Several methods change the material's SelectedThickness while they
 * read, and restore the earlier selection before returning, so callers see it unchanged.
 */
using System;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

using DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
    public class FormulaMaterial
    {
        /// <summary>
        /// The material, machine and optional TVL table are shared by every method. tm stays null
        /// when no TVL file exists at the resolved path, and each TVL-based method checks for that.
        /// </summary>
        Material2 mat;
        Machine2 mac;
        TVLMat tm;

        /// <summary>
        /// Uses the application's current material and machine, or the defaults from CamAPI. The
        /// TVL file name comes from the material for the machine's cutting parameter. A name that
        /// starts with a drive prefix has that prefix replaced and is looked up under the resource
        /// path; any other name is looked up under the shared path, and the .tvl extension is added
        /// in both cases.
        /// </summary>
        public FormulaMaterial()
        {
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            string TVLMaterialFile = mat.GetTVLFile(mac.CutPar);
            string rootLocation = "asdsd";
            if (TVLMaterialFile.StartsWith("C:"))
            {
                TVLMaterialFile = TVLMaterialFile.Replace("C:", "asdsd");
                rootLocation = CoreAPI.PathRes + "\\TVLMaterial\\" + TVLMaterialFile + ".tvl";
            }
            else
            {
                rootLocation = CoreAPI.PathShared + "\\TVLMaterial\\" + TVLMaterialFile + ".tvl";
            }

            // A missing file is not an error: tm stays null and the TVL methods fall back to the
            // old-style thickness settings.
            if (System.IO.File.Exists(rootLocation))
            {
                tm = new TVLMat(rootLocation, false, "asdsd");
            }
        }

        /// <summary>
        /// Resolves the path and loads the TVL file the same way as the parameterless constructor,
        /// but for a material and machine supplied by the caller.
        /// </summary>
        public FormulaMaterial(Material2 mat, Machine2 mac)
        {
            this.mat = mat;
            this.mac = mac;

            string TVLMaterialFile = mat.GetTVLFile(mac.CutPar);
            string rootLocation = "asdsd";
            if (TVLMaterialFile.StartsWith("C:"))
            {
                TVLMaterialFile = TVLMaterialFile.Replace("C:", "asdsd");
                rootLocation = CoreAPI.PathRes + "\\TVLMaterial\\" + TVLMaterialFile + ".tvl";
            }
            else
            {
                rootLocation = CoreAPI.PathShared + "\\TVLMaterial\\" + TVLMaterialFile + ".tvl";
            }

            if (System.IO.File.Exists(rootLocation))
            {
                tm = new TVLMat(rootLocation, false, "asdsd");
            }
        }

        public double ArcFac
        {
            // Read straight from the material; no thickness blending applies.
            get { return mat.ArcFac; }
        }

        /// <summary>
        /// Blends the water acceleration distance of the two bracketing thickness entries and
        /// divides it by lag. Returns 1.0 when the material has no thickness entries at all. A lag
        /// of 0 gives an infinite or NaN double rather than an exception.
        /// </summary>
        public double AccWater(double thickness, double lag)
        {
            MaterialThickness m0, m1;
            double fac = GetMatThickness(thickness, out m0, out m1);

            if (fac < 0) { return 1.0; }

            double acc = Calc.Interpolate(m0.WaterAccDist, m1.WaterAccDist, fac);
            return acc / lag;
        }

        /// <summary>
        /// Counterpart of AccWater that uses the water deceleration distance, with the same 1.0
        /// fallback and the same division by lag.
        /// </summary>
        public double DecWater(double thickness, double lag)
        {
            MaterialThickness m0, m1;
            double fac = GetMatThickness(thickness, out m0, out m1);

            if (fac < 0) { return 1.0; }

            double acc = Calc.Interpolate(m0.WaterDecDist, m1.WaterDecDist, fac);
            return acc / lag;
        }

        /// <summary>
        /// Returns the inner-corner acceleration factor for the quality, blended between the
        /// bracketing thicknesses. Unlike the other factor methods, its fallback when there are no
        /// thickness entries is 6 rather than 1.0.
        /// </summary>
        public double AccIn(double thickness, Quality q)
        {
            MaterialThickness m0, m1;
            double fac = GetMatThickness(thickness, out m0, out m1);

            if (fac < 0) { return 6; }

            double acc = Calc.Interpolate(m0.InnerCornerAccFactor(q), m1.InnerCornerAccFactor(q), fac);
            return acc;
        }

        /// <summary>
        /// Returns the inner-corner deceleration factor, blended the same way, or 1.0 when the
        /// material has no entries.
        /// </summary>
        public double DecIn(double thickness, Quality q)
        {
            MaterialThickness m0, m1;
            double fac = GetMatThickness(thickness, out m0, out m1);

            if (fac < 0) { return 1.0; }

            double dec = Calc.Interpolate(m0.InnerCornerDecFactor(q), m1.InnerCornerDecFactor(q), fac);
            return dec;
        }

        /// <summary>
        /// Returns the outer-corner acceleration factor, with the same blend and a 1.0 fallback.
        /// </summary>
        public double AccOut(double thickness, Quality q)
        {
            MaterialThickness m0, m1;
            double fac = GetMatThickness(thickness, out m0, out m1);

            if (fac < 0) { return 1.0; }

            double acc = Calc.Interpolate(m0.OuterCornerAccFactor(q), m1.OuterCornerAccFactor(q), fac);
            return acc;
        }

        /// <summary>
        /// Returns the outer-corner deceleration factor, with the same blend and a 1.0 fallback.
        /// </summary>
        public double DecOut(double thickness, Quality q)
        {
            MaterialThickness m0, m1;
            double fac = GetMatThickness(thickness, out m0, out m1);

            if (fac < 0) { return 1.0; }

            double dec = Calc.Interpolate(m0.OuterCornerDecFactor(q), m1.OuterCornerDecFactor(q), fac);
            return dec;
        }

        /// <summary>
        /// Returns the outer-corner feed factor. Water machines get 1.0 before any thickness lookup
        /// is made.
        /// </summary>
        public double LowFeedOuter(double thickness, Quality q)
        {
            if (mac.Type == MachineType.WATER) //X.X hack for water mode
            {
                return 1.0;
            }

            MaterialThickness m0, m1;
            double fac = GetMatThickness(thickness, out m0, out m1);

            if (fac < 0) { return 1.0; }

            double corner = Calc.Interpolate(m0.CornerFactorOuter(q), m1.CornerFactorOuter(q), fac);
            return corner;
        }

        /// <summary>
        /// Inner-corner counterpart of LowFeedOuter. Its fallback when there are no thickness
        /// entries is 0.5, not 1.0.
        /// </summary>
        public double LowFeedInner(double thickness, Quality q)
        {
            if (mac.Type == MachineType.WATER) //X.X hack for water mode
            {
                return 1.0;
            }

            MaterialThickness m0, m1;
            double fac = GetMatThickness(thickness, out m0, out m1);

            if (fac < 0) { return 0.5; }

            double corner = Calc.Interpolate(m0.CornerFactorInner(q), m1.CornerFactorInner(q), fac);
            return corner;
        }

        /// <summary>
        /// Returns the step factor for the quality, or 0.1 when the material has no thickness
        /// entries.
        /// </summary>
        public double StepFactor(double thickness, Quality q)
        {
            MaterialThickness m0, m1;
            double fac = GetMatThickness(thickness, out m0, out m1);

            if (fac < 0) { return 0.1; }

            double s0 = m0.StepFactor(q);
            double s1 = m1.StepFactor(q);

            // Water machines replace the quality-based step with the fraction of the high speed
            // lost per step. For example, high 100, low 40 and 3 steps give (100 - 40) / (100 * 3)
            // = 0.2. A non-positive step count is first set to 1 on the entry itself, so that
            // change stays in the material data.
            if(mac.Type == MachineType.WATER)
            {
                if(m0.WaterSteps <= 0) { m0.WaterSteps = 1; }
                s0 = (m0.WaterHighSpeed - m0.WaterLowSpeed) / (m0.WaterHighSpeed * m0.WaterSteps);

                if (m1.WaterSteps <= 0) { m1.WaterSteps = 1; }
                s1 = (m1.WaterHighSpeed - m1.WaterLowSpeed) / (m1.WaterHighSpeed * m1.WaterSteps);
            }

            double step = Calc.Interpolate(s0, s1, fac);
            return step;
        }

        /// <summary>
        /// Finds the entries that bracket the thickness and returns the blend factor for
        /// Calc.Interpolate. On an exact match it returns 0 with both outputs set to that entry.
        /// With entries on both sides it maps the thickness from the [t1, t2] range onto 0..1, so
        /// 15 between 10 and 20 gives 0.5. With only an entry above it returns 1 with both outputs
        /// set to that entry, and with only an entry below it returns 0 with both set to that
        /// entry. With no entries it returns -1 and both outputs stay null, which callers treat as
        /// the signal to use their fallback constant.
        /// </summary>
        private double GetMatThickness(double thickness, out MaterialThickness t1, out MaterialThickness t2)
        {
            t1 = null;
            t2 = null;

            // The Select* calls move the material's selection, so the original is kept here and
            // restored on every return path.
            MaterialThickness thick = mat.SelectedThickness;

            if (mat.SelectThickness(thickness))
            {
                t1 = mat.SelectedThickness;
                t2 = t1;
                mat.SelectedThickness = thick;
                return 0;
            }

            //First, either s0 or s1 can be lower than this straight cut thickness, 
            //and the other is greater, get the closest one (either greater or lower)
            if (mat.SelectThicknessBelow(thickness))
            {
                t1 = mat.SelectedThickness;
            }

            if (mat.SelectThicknessAbove(thickness))
            {
                t2 = mat.SelectedThickness;
            }

            mat.SelectedThickness = thick;

            if (t1 == null && t2 == null) { return -1; }

            if (t1 != null && t2 != null)
            {
                return Calc.Map(thickness, t1.Thickness, t2.Thickness, 0, 1);
            }

            if (t1 == null)
            {
                t1 = t2;
                return 1;
            }

            // (t2 == null)
            t2 = t1;
            return 0; //cut thickness is greater than any value so far from the list
        }

        /// <summary>
        /// Returns the raw TVL data for the thickness from the file, or null when no file was
        /// loaded or the table returns nothing for it.
        /// </summary>
        public TVLData GetTVLData(double thickness)
        {
            TVLData td = null;

            if (tm != null)
            {
                td = tm.GetTVL(thickness);
            }

            return td;
        }

        /// <summary>
        /// Outputs TAC, VOC and lag for a feed at the given thickness. File data is used when
        /// present, with the material's TAC adjustment subtracted from TAC. Otherwise the two
        /// bracketing old-style entries are turned into TVL curves and blended, with lag forced to
        /// 0 and no adjustment applied. If neither source exists, all three outputs stay 0.
        /// </summary>
        public void TVL(double thickness, double feed, out double tac, out double voc, out double lag)
        {
            MaterialThickness thick = mat.SelectedThickness;

            tac = voc = lag = 0;
            TVLData td = null;

            if (tm != null)
            {
                td = tm.GetTVL(thickness);
            }

            if (td == null)
            { //here we need to make the TVL from the old style material settings

                MaterialThickness m0;
                MaterialThickness m1;
                if (GetMatThickness(thickness, out m0, out m1) >= 0)
                {
                    TVLData tvl0 = GetOldTVL(m0);
                    TVLData tvl1 = GetOldTVL(m1);


                    // Blends the two curves for the requested thickness. When GetMatThickness
                    // returned the same entry twice, both inputs are the same curve.
                    td = new TVLData(tvl0, tvl1, thickness);

                    lag = 0.0;
                    tac = td.GetTac(feed);
                    voc = td.GetVoc(feed);
                }
            } else
            {
                lag = td.GetLag(feed);
                tac = td.GetTac(feed);  
                voc = td.GetVoc(feed);

                tac = tac - TACAdjustment(thickness);
            }


            // Clamping happens after the adjustment, so a negative TAC from either path becomes 0
            // only when the machine asks for it.
            if (mac.ClampTAC && tac < 0) { tac = 0; }

            mat.SelectedThickness = thick;
        }

        /// <summary>
        /// Builds two-point TVL curves for a single entry from its AWJ dynamic values. The entry is
        /// selected first because GetAWJFeed reads feeds from the material's current selection, and
        /// the previous selection is restored before returning.
        /// </summary>
        private TVLData GetOldTVL(MaterialThickness mt)
        {
            MaterialThickness thick = mat.SelectedThickness;
            mat.SelectedThickness = mt;


            double lagVOC6 = mt.GetAWJDynA(mac);
            double lagVOC5 = mt.AWJDynB(mac);

            double tacVOC6 = mt.GetAWJDynC(mac);
            double tacVOC5 = mt.AWJDynD(mac);

            double highFeed;
            double lowfeed;
            // Only the high feed of each quality is kept: Rough sets the rough end of the curves
            // and XFine sets the fine end.
            GetAWJFeed(mac, mat, Quality.Rough, out highFeed, out lowfeed);

            double roughFeed = highFeed;

            GetAWJFeed(mac, mat, Quality.XFine, out highFeed, out lowfeed);

            double fineFeed = highFeed;

            TVLData td = new TVLData();
            td.Thickness = mt.Thickness;

            // VOC runs from the dynamic difference at the fine feed down to 0 at the rough feed,
            // while LAG is 0 at both points.
            td.VOC.Add(new Point2d(fineFeed, tacVOC6 - lagVOC6));
            td.VOC.Add(new Point2d(roughFeed, 0));

            td.LAG.Add(new Point2d(fineFeed, 0));
            td.LAG.Add(new Point2d(roughFeed, 0));

            // The TAC line passes through the two dynamic differences at the fine and rough feeds.
            // It is sampled at feed 0 and at twice the rough feed, so the stored points cover that
            // whole span.
            Line2d tac = new Line2d(fineFeed, tacVOC5 - tacVOC6, roughFeed, lagVOC5 - lagVOC6);
            double tacY = tac.GetY(0);
            double tacY2 = tac.GetY(roughFeed * 2);

            // A fixed TAC angle replaces the line with a constant. For thickness 10 and 1 degree,
            // -2 * 10 * tan(0.01745) is about -0.349 at both points.
            if (mt.AWJFixedTAC)
            {
                double val = -2.0 * mat.SelectedThickness.Thickness * Math.Tan(mat.SelectedThickness.AWJFixedTACAngle * (Math.PI / 180.0));
                td.TAC.Add(new Point2d(0, val));
                td.TAC.Add(new Point2d(roughFeed * 2, val));
            }
            else
            {
                td.TAC.Add(new Point2d(0, tacY));
                td.TAC.Add(new Point2d(roughFeed * 2, tacY2));
            }


            td.Update();


            mat.SelectedThickness = thick;

            return td;
        }

        //This is awjcalcfeeds in the old code, except it doesnt set any data, it just spits it out
        public void CalcFeeds(double thickness, Quality qual, out double highfeed, out double lowfeed)
        {
            highfeed = lowfeed = 0;                 //set these just to make the compiler stop complaining
            // Before any selection moves, the current entry's pressure and abrasive-flow settings
            // are kept in thick. They are copied onto each entry that gets selected, so feeds are
            // computed with the current settings rather than each entry's stored ones.
            MaterialThickness thick = mat.SelectedThickness;
            double curThickness = thick.Thickness;

            if (mat.SelectThickness(thickness))     //if there is a speed card for this precise thickness
            {
                if(mac.Type == MachineType.WATER)
                {
                    highfeed = mat.SelectedThickness.WaterHighSpeed;
                    lowfeed = mat.SelectedThickness.WaterLowSpeed;
                }
                else
                {
                    mat.SelectedThickness.AWJCuttingPressure = thick.AWJCuttingPressure;
                    mat.SelectedThickness.AWJCuttingPressureByMachine = thick.AWJCuttingPressureByMachine;
                    mat.SelectedThickness.AWJCuttingAbrasiveFlow = thick.AWJCuttingAbrasiveFlow;
                    mat.SelectedThickness.AWJCuttingAbrasiveFlowByMachine = thick.AWJCuttingAbrasiveFlowByMachine;

                    GetAWJFeed(mac, mat, qual, out highfeed, out lowfeed);
                }
                // The earlier selection is restored by its thickness value, not by object, and
                // this happens on every return path.
                mat.SelectThickness(curThickness);
                return;
            }

            //Here is where we want to actually interpolate between the speed chart thicknesses
            //First, either s0 or s1 can be lower than this straight cut thickness, 
            //and the other is greater, get the closest one (either greater or lower)
            if (mat.SelectThicknessBelow(thickness))
            {
                //save the thickness
                double lowThickness = mat.Thickness;  //we need this at the end to put back the selected thickness!

                //get the feed info
                mat.SelectedThickness.AWJCuttingPressure = thick.AWJCuttingPressure;
                mat.SelectedThickness.AWJCuttingPressureByMachine = thick.AWJCuttingPressureByMachine;
                mat.SelectedThickness.AWJCuttingAbrasiveFlow = thick.AWJCuttingAbrasiveFlow;
                mat.SelectedThickness.AWJCuttingAbrasiveFlowByMachine = thick.AWJCuttingAbrasiveFlowByMachine;

                // A lower entry was found, so its feeds are taken first. If an upper entry also
                // exists, the two are blended by thickness. With no upper entry, control falls
                // through to the single-side paths below.
                double high0 = 0, high1 = 0, low0 = 0, low1 = 0;
                if(mac.Type == MachineType.WATER)
                {
                    high0 = mat.SelectedThickness.WaterHighSpeed;
                    low0 = mat.SelectedThickness.WaterLowSpeed;
                } else
                {
                    GetAWJFeed(mac, mat, qual, out high0, out low0);
                }

                if (mat.SelectThicknessAbove(thickness))
                {
                    double highThickness = mat.Thickness;  //we need this at the end to put back the selected thickness!

                    mat.SelectedThickness.AWJCuttingPressure = thick.AWJCuttingPressure;
                    mat.SelectedThickness.AWJCuttingPressureByMachine = thick.AWJCuttingPressureByMachine;
                    mat.SelectedThickness.AWJCuttingAbrasiveFlow = thick.AWJCuttingAbrasiveFlow;
                    mat.SelectedThickness.AWJCuttingAbrasiveFlowByMachine = thick.AWJCuttingAbrasiveFlowByMachine;
                    if (mac.Type == MachineType.WATER)
                    {
                        high1 = mat.SelectedThickness.WaterHighSpeed;
                        low1 = mat.SelectedThickness.WaterLowSpeed;
                    }
                    else
                    {
                        GetAWJFeed(mac, mat, qual, out high1, out low1);
                    }

                    //blend the feeds
                    double fac = Calc.Map(thickness, lowThickness, highThickness, 0, 1);
                    // High and low feeds use the same factor; for example, factor 0.5 between 200
                    // and 100 gives 150.
                    highfeed = Calc.Interpolate(high0, high1, fac);
                    lowfeed = Calc.Interpolate(low0, low1, fac);

                    mat.SelectThickness(curThickness);
                    return;
                }
            }

            // Only a thinner entry exists. A copy of it, with its thickness set to the requested
            // value, becomes the selection, so AWJ feeds are computed for the requested thickness.
            // Water speeds are read from that copy as they are.
            if (mat.SelectThicknessBelow(thickness))
            {
                MaterialThickness dummy = mat.SelectedThickness.Copy();
                dummy.Thickness = thickness;

                mat.SelectedThickness = dummy;

                mat.SelectedThickness.AWJCuttingPressure = thick.AWJCuttingPressure;
                mat.SelectedThickness.AWJCuttingPressureByMachine = thick.AWJCuttingPressureByMachine;
                mat.SelectedThickness.AWJCuttingAbrasiveFlow = thick.AWJCuttingAbrasiveFlow;
                mat.SelectedThickness.AWJCuttingAbrasiveFlowByMachine = thick.AWJCuttingAbrasiveFlowByMachine;

                if (mac.Type == MachineType.WATER)
                {
                    highfeed = mat.SelectedThickness.WaterHighSpeed;
                    lowfeed = mat.SelectedThickness.WaterLowSpeed;
                }
                else
                {
                    GetAWJFeed(mac, mat, qual, out highfeed, out lowfeed);
                }

                mat.SelectThickness(curThickness);
                return;
            }


            // Same handling when only a thicker entry exists.
            if (mat.SelectThicknessAbove(thickness))
            {
                MaterialThickness dummy = mat.SelectedThickness.Copy();
                dummy.Thickness = thickness;

                mat.SelectedThickness = dummy;

                mat.SelectedThickness.AWJCuttingPressure = thick.AWJCuttingPressure;
                mat.SelectedThickness.AWJCuttingPressureByMachine = thick.AWJCuttingPressureByMachine;
                mat.SelectedThickness.AWJCuttingAbrasiveFlow = thick.AWJCuttingAbrasiveFlow;
                mat.SelectedThickness.AWJCuttingAbrasiveFlowByMachine = thick.AWJCuttingAbrasiveFlowByMachine;

                if (mac.Type == MachineType.WATER)
                {
                    highfeed = mat.SelectedThickness.WaterHighSpeed;
                    lowfeed = mat.SelectedThickness.WaterLowSpeed;
                }
                else
                {
                    GetAWJFeed(mac, mat, qual, out highfeed, out lowfeed);
                }

                mat.SelectThickness(curThickness);
                return;
            }


            //to here... but we don't have a speed card for this thickness in this material
            //so find out what the feed should be using this material and machine pressure

            mat.SelectedThickness.AWJCuttingPressure = thick.AWJCuttingPressure;
            // No entry lies on either side. Water machines read speeds from the current selection,
            // and AWJ feeds come from the abrasive model for the requested thickness.
            mat.SelectedThickness.AWJCuttingPressureByMachine = thick.AWJCuttingPressureByMachine;
            mat.SelectedThickness.AWJCuttingAbrasiveFlow = thick.AWJCuttingAbrasiveFlow;
            mat.SelectedThickness.AWJCuttingAbrasiveFlowByMachine = thick.AWJCuttingAbrasiveFlowByMachine;

            if (mac.Type == MachineType.WATER)
            {
                highfeed = mat.SelectedThickness.WaterHighSpeed;
                lowfeed = mat.SelectedThickness.WaterLowSpeed;
            }
            else
            {
                Abrasive a = new Abrasive(mat, mac);
                // Passes true with the requested thickness, whereas GetAWJFeed passes false with
                // the selected entry's thickness.
                AbrQual q = a.GetFeed(qual, thickness, true);
                highfeed = q.High;
                lowfeed = q.Low;
            }

            mat.SelectThickness(curThickness);
            return;
        }

        /// <summary>
        /// Computes feeds for the material's current selection. Automatic entries go through
        /// Abrasive2.SpeedInfo, and its extra outputs are discarded; other entries use the abrasive
        /// model at the selected thickness.
        /// </summary>
        private void GetAWJFeed(Machine2 mac, Material2 mat, Quality qual, out double hf, out double lf)
        {
            if (mat.SelectedThickness.AWJAutomatic)
            {
                int dummy0;
                double dummy1, dummy2;
                Abrasive2.SpeedInfo(mat, mac, qual, out hf, out lf, out dummy0,
                             out dummy1, out dummy2);
            }
            else
            {
                Abrasive abr = new Abrasive(mat, mac);
                AbrQual q = abr.GetFeed(qual, mat.Thickness, false);
                hf = q.High;
                lf = q.Low;
            }
        }

        /// <summary>
        /// Returns the TAC adjustment for a thickness: an exact entry's value, or a blend of the
        /// nearest entries below and above. The scan keeps the last entry below and stops at the
        /// first above, so it brackets correctly only when AvailableThicknesses is in ascending
        /// order. Thicknesses outside the listed range, or an empty list, give 0.
        /// </summary>
        internal double TACAdjustment(double thickness)
        {
            MaterialThickness tjust0 = null;
            MaterialThickness tjust1 = null;
            foreach (MaterialThickness m in mat.AvailableThicknesses)
            {
                if (Calc.Equals(m.Thickness, thickness))
                {
                    return m.TACAdjustment;
                }

                if (m.Thickness < thickness)
                {
                    tjust0 = m;
                }
                else if (m.Thickness > thickness)
                {
                    tjust1 = m;
                    break;
                }
            }

            if (tjust0 == null || tjust1 == null)
            {
                return 0;
            }

            double fac = Calc.Map(thickness, tjust0.Thickness, tjust1.Thickness, 0, 1);
            return Calc.Interpolate(tjust0.TACAdjustment, tjust1.TACAdjustment, fac);
        }

        /// <summary>
        /// Returns the feed at which the file's TAC curve reaches 0, or -1 when no file was loaded
        /// or it holds no data for the thickness. Old-style settings are not consulted here.
        /// </summary>
        internal double ZeroTACFeed(double thickness)
        {
            TVLData td = null;

            if (tm != null)
            {
                td = tm.GetTVL(thickness);
            }

            if (td == null)
            {
                return -1;
            }

            return td.GetFeedForTAC(0);
        }
    }
}
