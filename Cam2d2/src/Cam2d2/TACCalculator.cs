/*
 * Decides whether taper angle compensation (TAC) applies to a cut and builds a tilt vector for
 * each node. GetTACVectors checks TACShouldBeUsed, then builds rough vectors from each arc's tool
 * direction. It may then insert midpoints on straight edges whose tool directions turn sharply,
 * which replaces the caller's polygon. MixinTACVectors later tilts each node's ToolDir toward its
 * vector by an angle taken from the node's feed, and it needs one vector per polygon node.
 * ModVectorEndZ rescales computed vectors so their z component equals minus the thickness.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Cam2d2
{
    public static class TACCalculator
    {
        /// <summary>
        /// Returns false for a fixed or unset speed mode, or when the active TAC angle is zero
        /// within 1e-6. The active angle is the fixed angle if AWJFixedTAC is set, otherwise either
        /// TAC or TACFine. Otherwise it needs a single-head machine, ApplyTAC, and either a 3D5X
        /// part or a TaperMod polygon.
        /// </summary>
        public static bool TACShouldBeUsed(PrepCut cut, PartPoly cutpol, Machine2 mac, Material2 mat, ProcessSettings procSet)
        {

            if (mac.SpeedMode == SpeedMode.FixedSpeed || mac.SpeedMode == default(SpeedMode))
            {
                return false;
            }

            bool is3d5x = cut.Part.Is3D5X();
            bool macusestac = mat.SelectedThickness.AWJFixedTAC ? !Calc.IsZero(mat.SelectedThickness.AWJFixedTACAngle, 1e-6) : !Calc.IsZero(mat.TAC(mac), 1e-6) || !Calc.IsZero(mat.TACFine(mac), 1e-6);
            if (!macusestac)
            {
                return false;
            }

            var isoneheadcutting = mac.HeadType != HeadType.DualHeads;
            return (isoneheadcutting && procSet.ApplyTAC && (is3d5x || cutpol.TaperMod));
        }


        /// <summary>
        /// Same test as TACShouldBeUsed for callers without a cut or polygon: marking never uses
        /// TAC, and the 3D5X/TaperMod condition is dropped.
        /// </summary>
        public static bool TACShouldBeUsed3d5x(bool ismarking, Machine2 mac, Material2 mat, ProcessSettings procSet)
        {
            if (ismarking)
                return false;
            if (mac.SpeedMode == SpeedMode.FixedSpeed || mac.SpeedMode == default(SpeedMode))
            {
                return false;
            }
            bool macusestac = mat.SelectedThickness.AWJFixedTAC ? !Calc.IsZero(mat.SelectedThickness.AWJFixedTACAngle, 1e-6) : !Calc.IsZero(mat.TAC(mac), 1e-6) || !Calc.IsZero(mat.TACFine(mac), 1e-6);
            return mac.HeadType != HeadType.DualHeads && procSet.ApplyTAC && macusestac;
        }

        public static bool GetTACVectors(PrepCut cut, ref PartPoly cutpol, Machine2 mac, Material2 mat, ProcessSettings procSet, out List<Vector3d> tacvectors)
        {
            tacvectors = new List<Vector3d>();
            
            if (!TACShouldBeUsed(cut, cutpol, mac, mat, procSet))
            {
                // With TAC off, each node still gets a vertical vector of length thickness, so
                // callers always receive one vector per node.
                foreach (var node in cutpol)
                {
                    tacvectors.Add( new Vector3d(0, 0, -mat.Thickness));
                }
                return false;
            }

            var tacVectorsForRough = GetTACVectorsForStraightRough(cut,cutpol,mac,mat);
            // May replace cutpol with a polygon that has extra midpoint nodes and rebuilds the
            // vectors to match, so callers must keep the updated cutpol together with the returned
            // vectors.
            DivideTACForLargeTurns(mac,ref cutpol, ref tacVectorsForRough);

            tacvectors.AddRange(tacVectorsForRough);

            return true;
        }
        
        static void DebugDumpVectors(PartPoly cutpol, Vector3d[] tacVectorsForRough)
        {
            for (int i = 0; i < cutpol.NodeCount; i++)
            {
                var pp = cutpol[i];
                var tv = tacVectorsForRough[i];
                CadAPI.AddLine(new Line2d(pp.X, pp.Y, pp.X + tv.x, pp.Y + tv.y), DALVEREX.DORROTRA.CadColor.Green);
            }
        }

        /// <summary>
        /// Fallback vector for nodes that come before the first arc with a computed vector.
        /// </summary>
        static Vector3d negz = -Vector3d.ZAxis;

        public static void MixinTACVectors(Machine2 mac,Material2 mat,PartPoly cutpol, List<Vector3d> tacVectorsForRough, Compensation comp)
        {
            if(comp == Compensation.Off)
            {
                return;
            }
            if (cutpol.NodeCount != tacVectorsForRough.Count)
            {
                // There is no single correct repair for TAC when vector counts differ,
                // so fail loudly instead of inconsistently skipping vectors.
                throw new Exception("TAC vector count does not match cut polygon node count");
            }
            // The feeds returned for arguments 1 and 4 bound the range over which a node's feed is
            // mapped to a tilt angle.
            var maxTaperSpeed = DORROTRALispEngine.GetAWJFeed(mac, mat, mat.Thickness, 1);
            var minTaperSpeed = DORROTRALispEngine.GetAWJFeed(mac, mat, mat.Thickness, 4);
            var tac = mat.TAC(mac) * Math.PI / 180;
            var taccoarse = mat.TACFine(mac) * Math.PI / 180;

            if (mat.SelectedThickness.AWJFixedTAC)
            {
                tac = mat.SelectedThickness.AWJFixedTACAngle * Math.PI / 180;
                taccoarse = tac;
            }
            
            // With more than two nodes, the final node's scaling uses the Feed2 of the node before
            // it.
            if(cutpol.NodeCount > 2)
            cutpol[cutpol.NodeCount - 1].Feed = cutpol[cutpol.NodeCount - 2].Feed2;
            for (int i = 0; i < cutpol.NodeCount; i++)
            {

                // tacscaling is 0 at minTaperSpeed and 1 at maxTaperSpeed. It is capped at 1 but
                // has no lower bound, so feeds below the minimum extrapolate beyond taccoarse.
                var tacscaling = (cutpol[i].Feed - minTaperSpeed) / (maxTaperSpeed - minTaperSpeed);
                if (tacscaling > 1)
                    tacscaling = 1;
                // Example with tac 2° and taccoarse 4°: s=0 gives -4°, s=0.5 gives -3°, s=1 gives
                // -2°, and s=-0.5 gives -5°.
                var taspRad = -taccoarse + (taccoarse - tac) * tacscaling; // neg for right side
                var tacmaxangle = Math.Min(tac, taccoarse);
                // Keeps the magnitude at least the smaller of the two angles, so with 2° and 4°
                // the tilt is never below 2°.
                if (taspRad > -tacmaxangle)
                    taspRad = -tacmaxangle;
                if (comp == Compensation.ToolOnRight)
                    taspRad = -taspRad;
                var pp = cutpol[i];
                pp.ToolDir = ApplyTACVector(cutpol, i, pp.ToolDir, tacVectorsForRough[i], mat, taspRad);
            }
        }

        /// <summary>
        /// Returns the horizontal cut direction at a node: the first arc's start tangent at node 0,
        /// the last edge's end tangent at the final node, and otherwise the blend of incoming and
        /// outgoing directions.
        /// </summary>
        private static Vector3d GetCutDirAtPoint(PartPoly cutpol, int index)
        {
            if (index == 0)
            {
                var startDir = Vector2d.CreateFromAngle(cutpol.Arc(0).StartTangent);
                return new Vector3d(startDir.x, startDir.y, 0);
            }

            if (index == cutpol.NodeCount - 1)
            {
                var endDir = Vector2d.CreateFromAngle(cutpol.Arc(cutpol.EdgeCount - 1).EndTangent);
                return new Vector3d(endDir.x, endDir.y, 0);
            }

            var prvCutDir = -Vector2d.CreateFromAngle(cutpol.Arc(index - 1).EndTangent);
            var nxeCutDir = Vector2d.CreateFromAngle(cutpol.Arc(index).StartTangent);
            var p = cutpol[index].ToPoint();
            var pn = p + nxeCutDir;
            var pp = p + prvCutDir;
            // pn - pp equals the outgoing direction plus the incoming one. For example, arriving
            // along +x and leaving along +y gives (1,1), normalized to about (0.707, 0.707).
            var cutdir = pn - pp;
            cutdir.Normalize();
            return new Vector3d(cutdir.x, cutdir.y, 0);
        }

        private static Vector3d ApplyTACVector(PartPoly cutpol, int cutpolIndex, Vector3d orgToolDir, Vector3d tacVector, Material2 mat, double interpolatedAngle)
        {
            // The rotation axis is perpendicular to both the current tool direction and the TAC
            // vector.
            var axis = orgToolDir.Cross(tacVector);
            var cutDir = GetCutDirAtPoint(cutpol, cutpolIndex);
            // The cross product's sign depends on operand order, so the axis is turned against the
            // cut direction; a given angle sign then tilts to the same side relative to travel.
            if (axis.Dot(cutDir) > 0)
            {
                axis = -axis;
            }

            // Rescaling before and after the rotation keeps the result's z component at minus the
            // thickness.
            var res = ModVectorEndZ(orgToolDir, -mat.Thickness);
            res.Transform(Matrix3d.Rotate(Point3d.Origo, axis, interpolatedAngle));
            return ModVectorEndZ(res, -mat.Thickness);
        }

        /// <summary>
        /// CalcToolDir runs with the bevel set to None; the finally block restores the original
        /// bevel even if an exception is thrown.
        /// </summary>
        private static Vector3d[] GetTACVectorsForStraightRough(PrepCut cut, PartPoly cutpol, Machine2 mac, Material2 mat)
        {
            var oldBevel = cut.bevel;
            cut.bevel = BevelMode.None;
            try
            {
                bool fixedTAC = mat.SelectedThickness.AWJFixedTAC;
                Vector3d[] tacVectors = new Vector3d[cutpol.NodeCount];
                double TAC = fixedTAC ? mat.SelectedThickness.AWJFixedTACAngle : mat.TAC(mac);
                // Reaching here with TAC zero means TACFine is nonzero, so 0.01° with TACFine's
                // sign still gives a tilt direction.
                if (!fixedTAC && Calc.IsZero(TAC, 1e-6))
                {
                    TAC = 0.01 * Math.Sign(mat.TACFine(mac));
                }

                Arc2d lastArc = null;
                // The top chamfer spans the full thickness at the TAC angle in radians; the bottom
                // chamfer is empty.
                ChamferInfo chamfer = new ChamferInfo();
                chamfer.HeightTop = mat.Thickness;
                chamfer.AngleTop = TAC * Math.PI / 180;
                chamfer.HeightBottom = 0;
                chamfer.AngleBottom = 0;

                // init to null
                for (int i = 0; i < cutpol.NodeCount; i++)
                    tacVectors[i] = null;

                int arcindexStart = 0;
                while (true)
                {
                    // Records the search start before GetNextTACArc advances the index past
                    // skipped edges and the returned arc.
                    int arc_index = arcindexStart;
                    Arc2d a = GetNextTACArc(mac, cutpol, ref arcindexStart, cut.ParametricLength < 0);
                    if (a == null)
                        break;
                    // Arcs between 1e-4 and 1e-3 long pass GetNextTACArc but get no vector, and
                    // lastArc stays on the previous accepted arc.
                    if (a.Length < 1e-3)
                    {
                        tacVectors[arc_index] = null;
                    }
                    else
                    {
                        var zCutDir = PrepCut.CalcToolDir(cut, lastArc, chamfer, a, chamfer);
                        tacVectors[arc_index] = ModVectorEndZ(zCutDir, -mat.Thickness);
                        lastArc = a;
                    }
                }

                // Fills gaps forward: each null takes the most recent vector before it, or negz if
                // there is none. The last node is computed separately below.
                var t = negz;
                for (int i = 0; i < cutpol.NodeCount - 1; i++)
                {
                    if (tacVectors[i] != null)
                        t = tacVectors[i];
                    else
                    {
                        tacVectors[i] = t;
                    }
                }

                //last pos
                var lastzCutDir = PrepCut.CalcToolDir(cut, cutpol.Arc(cutpol.EdgeCount - 1), chamfer, null, null);
                // The last node uses the final edge with no following arc.
                tacVectors[cutpol.NodeCount - 1] =  ModVectorEndZ(lastzCutDir, -mat.Thickness);
                return tacVectors;
            }
            finally
            {
                cut.bevel = oldBevel;
            }
        }

        private static Vector3d ModVectorEndZ(Vector3d org, double newz)
        {
            // Scales org so its z component becomes newz, using length = newz / cos(angle to +Z).
            // Example: a vector 30° off -Z is 150° from +Z, and cos is -0.866, so newz -10 gives
            // length 11.55 and z -10.
            var l = (newz) / Math.Cos(org.Angle(Vector3d.ZAxis));
            return new Vector3d(org) { Length = l };
        }

        /// <summary>
        /// Returns the next edge, starting at l, that should get a TAC vector and leaves l one past
        /// it. Returns null when l is negative or no edges remain.
        /// </summary>
        private static Arc2d GetNextTACArc(Machine2 mac,PartPoly cutpol, ref int l, bool backward_cut)
        {

            int cutPoly_cnt = cutpol.EdgeCount;
            if (l < 0)
                return null;
            while (l < cutPoly_cnt)
            {
                var a = cutpol.Arc(l);
                if (a.Length < 0.0001)
                {
                    l++;
                    continue;
                }

                //skip tac around certain radius
                //to enable calculation inside tac radius device
                if (!a.Linear)
                {
                    // Arcs whose bulge sign matches the cut direction are skipped when the radius
                    // is within half the tool diameter. Arcs bending the other way are skipped
                    // when the radius is within half of MaxToolDiameter minus the tool diameter.
                    // With tool 1.0 and maximum 4.0 the thresholds are 0.5 and 1.5.
                    if (a.Bulge > 0 && !backward_cut || a.Bulge < 0 && backward_cut)
                    {
                        if (a.Radius <= mac.ToolDiameter / 2 + 1e-6)
                        {
                            l++;
                            continue;
                        }
                    }
                    else if (a.Bulge > 0 && backward_cut || a.Bulge < 0 && !backward_cut)
                    {
                        if (a.Radius <= (CamAPI.MaxToolDiameter()- mac.ToolDiameter) / 2 + 1e-6)
                        {
                            l++;
                            continue;
                        }
                    }
                }

                l++;

                return a;
            }
            return null;
        }

        /// <summary>
        /// Inserts one midpoint node on each straight edge whose end nodes' horizontal ToolDir
        /// differs by more than 30° and whose length exceeds twice MinLineLength. It then replaces
        /// both cutpol and tacvectors with the rebuilt sequences.
        /// </summary>
        private static void DivideTACForLargeTurns(Machine2 mac, ref PartPoly cutpol, ref Vector3d[] tacvectors)
        {
            var maxAngle = 30 * Math.PI / 180.0;


            PartPoly p2 = new PartPoly(cutpol,false);
            List<Vector3d> t2 = new List<Vector3d>();
            for (int i = 0; i < cutpol.EdgeCount; i++)
            {
                p2.Add(new PartPoint(cutpol[i]));
                t2.Add(new Vector3d(tacvectors[i]));
                var a = cutpol.Arc(i);
                if (a.Linear)
                {
                    var tc1 = new Vector2d(cutpol[i].ToolDir.x, cutpol[i].ToolDir.y);
                    var tc2 = new Vector2d( cutpol[i+1].ToolDir.x, cutpol[i + 1].ToolDir.y);
                    // Compares the nodes' current ToolDir in the XY plane, not their TAC vectors.
                    var angle = Math.Abs(tc1.DifferentialAngle(tc2));
                    if (angle > maxAngle && a.Length > mac.MinLineLength * 2)
                    {
                        PartPoint pp = new PartPoint(cutpol[i]);
                        // The midpoint starts as a copy of node i. If that node carries a
                        // loopPoly, the ToolDir is taken from the loop's last node Tag when the
                        // Tag is a Vector3d, and the loop is removed from the copy.
                        if (pp.loopPoly != null)
                        {
                            if (pp.loopPoly.NodeCount > 1)
                            {
                                var tdtmp = pp.loopPoly[pp.loopPoly.NodeCount - 1].Tag as Vector3d;
                                if (tdtmp != null)
                                    pp.ToolDir = tdtmp;
                            }
                            pp.loopPoly = null;
                        }
                            
                        var pm = a.MidPoint;
                        pp.x = pm.x;
                        pp.y = pm.y;
                        // The inserted node's TAC vector is interpolated halfway between the
                        // edge's two end vectors.
                        var td = ToolpathDivider.InterpolateToolDir(tacvectors[i], tacvectors[i + 1], a, 0.5);
                        p2.Add(pp);
                        t2.Add(td);
                    }
                }
            }

            // The loop visits only edge start nodes, so the last node and its vector are appended
            // here.
            p2.Add(new PartPoint(cutpol[cutpol.NodeCount-1]));
            t2.Add(new Vector3d(tacvectors[cutpol.NodeCount-1]));
            cutpol = p2;
            tacvectors = t2.ToArray();
        }
    }
}
