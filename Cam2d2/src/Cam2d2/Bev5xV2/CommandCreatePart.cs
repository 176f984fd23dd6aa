/*
 * Builds a part entity from the current 5-axis bevel viewport and places it into the main drawing.
 * CreatePart4Internal stores the viewport's zero, probe and data points and fingers as part
 * attributes, and can snapshot the viewport. It then turns each toolpath into a PrepCut4
 * operation, or into a PrepCut4Slave that reuses the PrepCut4 built for the same block name, and
 * adds microjoints, rapids and a closing rapid in sorted execution order. Create2DPart supplies
 * the part outline, either by flattening selected surfaces or by projecting the model's triangles
 * and taking their union. Unless simulating, dialogs then decide whether the part is added as new,
 * replaces parts sharing the main form's pdef, or the form is closed without a part.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;

using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

using DALVEREX.DORROTRA.CAD;
using System.Drawing;
using System.IO;
using devDept.Geometry;
using DALVEREX.DORROTRA.Commands;
using System.Security.Policy;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using System.Xml.Linq;
using OpenTK;
using PSN;
using System.Runtime.Remoting.Contexts;
using System.Text;
using Cam2d2.Bev5xV2;
using Entity = devDept.Eyeshot.Entities.Entity;
using Vector3d = DALVEREX.Genamo.Vector3d;
using Matrix3d = DALVEREX.Genamo.Matrix3d;
using Matrix2d = DALVEREX.Genamo.Matrix2d;

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// Has only static members and no fields; the methods share state through the static BevAPI,
    /// StockForm, Tube5XForm and CoreAPI members.
    /// </summary>
    class CommandCreatePart
    {
        /// <summary>
        /// Runs with sim and fromlisp both false, so the full path with dialogs and drawing changes
        /// runs, and the returned entity is discarded.
        /// </summary>
        [Command("CreatePart4")]
        public static void CreatePart4()
        {
            CreatePart4Internal();
        }

        /// <summary>
        /// With sim set, the part is built and returned before any dialog or drawing change;
        /// fromlisp forces the viewport snapshot even when sim is set. Every path without sim
        /// returns null, including a successful insert.
        /// </summary>
        public static EntityPart CreatePart4Internal(bool sim = false, bool fromlisp = false)
        {

            // Filled later with the drawing nodes whose part definition is the main form's pdef,
            // so they can be swapped for the new part.
            List<LinkListNode<DALVEREX.DORROTRA.Entity>> partstoreplace;


            Material2 Mat;
            Machine2 Mac;

            // Mac supplies HeadDefaultTool for the initial tool mask set below.
            CamAPI.GetMatMacOrDefault(out Mat, out Mac);

            BevAPI.SetCommand(LTF.CreatePart);

            // The first EntityRapid found supplies rapids between paths and the final rapid; when
            // none exists, only rapids stored on the paths themselves are used.
            EntityRapid enrapid = null;

            foreach (Entity ent in BevAPI.Viewport.Entities)
            {
                if (ent is EntityRapid)
                {
                    enrapid = ent as EntityRapid;
                    break;
                }

            }

            // Starting outline of the part; SetPartProperties or the export choice later replaces
            // the geometry with the flattened outline.
            Region2d OuterRgn = new Region2d();

            //----------------------------------------------------------------------
            // Add Viewport extents here.

            Extents3d vpext = new Extents3d(BevAPI.Viewport.Entities.BoxMin, BevAPI.Viewport.Entities.BoxMax);

            // An empty viewport gives infinite box bounds, so DX is infinite and OuterRgn stays
            // empty. Entities spanning x 0..100 and y 0..50 give the rectangle
            // (0,0),(100,0),(100,50),(0,50).
            if (!double.IsInfinity(vpext.DX))
            {
                Poly2d vpoly = new Poly2d();

                // It can be that drawing is empty or mostly empty, no extent.

                vpoly.Add(new Point2d(vpext.MinPoint.X, vpext.MinPoint.Y));
                vpoly.Add(new Point2d(vpext.MaxPoint.X, vpext.MinPoint.Y));
                vpoly.Add(new Point2d(vpext.MaxPoint.X, vpext.MaxPoint.Y));
                vpoly.Add(new Point2d(vpext.MinPoint.X, vpext.MaxPoint.Y));
                vpoly.Closed = true;

                OuterRgn.Add(vpoly);
            }

            // The MinValue start is overwritten at once by the model's top Z.
            double maxz = double.MinValue;

            // Start by assigning max to Z in viewport.

            maxz = BevAPI.ModelExtents.MaxPoint.Z;

            EntityPart Ent = new EntityPart(new PartDef(OuterRgn, ad.ajm.jnj(),1, 0.0, ContourFlags.None), new Matrix2d());
            // The tool mask sets one bit for the default head tool: HeadDefaultTool 3 gives 2^2 =
            // 4. Distance and Dir keep the values Ent.Tools already held after construction.
            Ent.Tools = new ToolConfig((int)Math.Pow(2, Mac.HeadDefaultTool - 1), //Only Tool 1 by default
            Ent.Tools.Distance, Ent.Tools.Dir);


            //---------------------------------------------------------------------
            // Properties of the part

            if (BevAPI.MainForm.pdef != null) BevAPI.MainForm.pdef.CopyPropertiesTo(Ent.Part.Part);

 

            // Values are written with RealToStringExact so they read back as the same doubles.
            Ent.Part.Part.SetAttribute(ad.ajm.jnk(), DALVEREX.DORROTRA.Format.RealToStringExact(maxz));
            Ent.Part.Part.SetAttribute(ad.ajm.jnl(), DALVEREX.DORROTRA.Format.RealToStringExact(BevAPI.Viewport.StockDZ));

            // Zero point coordinates go into three separate attributes, X, Y and Z.
            Ent.Part.Part.SetAttribute(ad.ajm.hui(), DALVEREX.DORROTRA.Format.RealToStringExact(BevAPI.Viewport.ZeroPoint.X));
            Ent.Part.Part.SetAttribute(ad.ajm.huj(), DALVEREX.DORROTRA.Format.RealToStringExact(BevAPI.Viewport.ZeroPoint.Y));
            Ent.Part.Part.SetAttribute(ad.ajm.huk(), DALVEREX.DORROTRA.Format.RealToStringExact(BevAPI.Viewport.ZeroPoint.Z));

            // Probe attributes are written only when a probe point exists, so a reader must handle
            // their absence.
            if (BevAPI.Viewport.ProbePoint != null)
            {
                Ent.Part.Part.SetAttribute(ad.ajm.jnm(), DALVEREX.DORROTRA.Format.RealToStringExact(BevAPI.Viewport.ProbePoint.X));
                Ent.Part.Part.SetAttribute(ad.ajm.jnn(), DALVEREX.DORROTRA.Format.RealToStringExact(BevAPI.Viewport.ProbePoint.Y));
                Ent.Part.Part.SetAttribute(ad.ajm.jno(), DALVEREX.DORROTRA.Format.RealToStringExact(BevAPI.Viewport.ProbePoint.Z));
            }

            // Both lists start from the same initial string, and every value appended below is
            // followed by the ad.ajm.ejy() separator.
            string pvecsnames = ad.ajm.dkb();
            String vecsdata = ad.ajm.dkb();

            foreach (DataPoint point in BevAPI.Viewport.DataPoints)
            {
                // Semicolons in point names become colons, so a name cannot carry a semicolon into
                // the stored list, e.g. "a;b" is stored as "a:b".
                string noms = point.name.Replace(';', ':');

                // Each data point adds four fields here (name, X, Y, Z) and three to vecsdata
                // (direction X, Y, Z), so N points give 4N and 3N fields.
                pvecsnames += noms + ad.ajm.ejy();
                pvecsnames += DALVEREX.DORROTRA.Format.RealToStringExact(point.X) + ad.ajm.ejy();
                pvecsnames += DALVEREX.DORROTRA.Format.RealToStringExact(point.Y) + ad.ajm.ejy();
                pvecsnames += DALVEREX.DORROTRA.Format.RealToStringExact(point.Z) + ad.ajm.ejy();

                vecsdata += DALVEREX.DORROTRA.Format.RealToStringExact(point.vec.X) + ad.ajm.ejy();
                vecsdata += DALVEREX.DORROTRA.Format.RealToStringExact(point.vec.Y) + ad.ajm.ejy();
                vecsdata += DALVEREX.DORROTRA.Format.RealToStringExact(point.vec.Z) + ad.ajm.ejy();
            }

            // Drops the last character so each list ends without the separator appended after its
            // last field.
            if (pvecsnames.Length > 0) pvecsnames = pvecsnames.Remove(pvecsnames.Length - 1);
            if (vecsdata.Length > 0) vecsdata = vecsdata.Remove(vecsdata.Length - 1);

            Ent.Part.Part.SetAttribute(ad.ajm.jnp(), pvecsnames);
            Ent.Part.Part.SetAttribute(ad.ajm.jnq(), vecsdata);


            //--------

            string fs = string.Join(ad.ajm.ejy(), BevAPI.Viewport.Fingers.Prep());
            // Finger data is joined with the same separator used for the data point lists.
            Ent.Part.Part.SetAttribute(ad.ajm.jnr(), fs);

            // Non-short-circuit OR, same result as ||: the viewport is saved unless sim is set
            // without fromlisp.
            if ((!sim) | fromlisp)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    SaveLoad.Save(BevAPI.Viewport, ms);
                    ms.Position = 0;
                    // The saved viewport bytes and the stock from StockForm are stored on the part
                    // together.
                    Ent.Part.Part.Bev5XData = ms.ToArray();

                    Ent.Part.Part.Bev5XStock = StockForm.GetStock();

                }
            }

            // One PrepCut4 per block name, built from the last non-slave path with that name;
            // slaves look their master up here.
            Dictionary<String, PrepCut4> blocks = new Dictionary<string, PrepCut4>();
            // Inverse of each master path's transform per block name, combined later with a
            // slave's own transform.
            Dictionary<String, Matrix3d> firstmatrix = new Dictionary<string, Matrix3d>();



            // Paths in processing order, slaves included; measpoints counts non-slave paths that
            // have a measure point.
            List<EntityToolPath> paths = new List<EntityToolPath>();
            int measpoints = 0;

            // Get all paths

            List<EntityToolPath> spaths = new List<EntityToolPath>();

            foreach (Entity ent in BevAPI.Viewport.Entities)
            {
                if (ent is EntityToolPath)
                {
                    spaths.Add(ent as EntityToolPath);
                }
            }

            // Paths with a measure point come first, then the rest, each group ordered by
            // Position. Example: A(5, measure), B(1, none), C(3, measure) sorts to C, A, B.
            spaths.Sort((a, b) =>
            {
                if (a.MeasurePoint != null && b.MeasurePoint != null) return a.Position.CompareTo(b.Position);

                if (a.MeasurePoint == null && b.MeasurePoint == null) return a.Position.CompareTo(b.Position);
                if (a.MeasurePoint != null) return -1;
                if (b.MeasurePoint != null) return 1;
                return 0;
            });

            // Sentinels that stay unchanged if no non-slave path without a measure point has a
            // subcurve; the range attributes are then skipped.
            double maxmaxz = Double.MinValue;
            double minmaxz = Double.MaxValue;

            foreach (Entity obj in spaths)
            {
                if (obj is EntityToolPath)
                {
                    EntityToolPath Path = obj as EntityToolPath;
                    // Slaves are added too, so paths.Count - 2 below indexes the path added just
                    // before the current one, which may be a slave.
                    paths.Add(Path);

                    if (!Path.Slave) // If toolpath isn't Slave, create regular PrepCut
                    {
                        var BlockRef = Path.GetBlock();

                        // Used to rotate the fixed vector and the lead plane normals into the
                        // path's placement.
                        Matrix3d TransFormRot = BevAPI.ToMatrix3d(Path.Transformation);

                        // A later non-slave path with the same block name overwrites this inverse
                        // and the PrepCut4 in blocks.
                        firstmatrix[BlockRef.BlockName] =  TransFormRot.Inverse;
                        
                        bool IsStop = BlockRef.IsStop;

                        // Get vectors and lines for path using the toolpath settings.

                        var vectors = new List<List<PrepCut3d.Point3DVec>>();

                        // Recalculate fills vectors, which become the cut lines of the 5X data.
                        Path.Recalculate(false, vectors);

                        CompCurve crv = Path.SubCurve();

                        // The Z range covers only paths with a subcurve and no measure point;
                        // minmaxz takes the lowest bottom and maxmaxz the highest top.
                        if (crv != null)
                        {
                            if (Path.MeasurePoint == null)
                            {
                                Extents3d ext = crv.Extents;

                                maxmaxz = Math.Max(ext.MaxPoint.Z, maxmaxz);
                                minmaxz = Math.Min(ext.MinPoint.Z, minmaxz);
                            }
                        }

                        PrepCut4 Prep = new PrepCut4(Ent.Part.Part);
                        ToolpathData5X newToolpathData = new ToolpathData5X();

                        // Overcut is set only on a closed subcurve with overcut enabled and a
                        // positive length; otherwise the default of ToolpathData5X stays.
                        if (Path.IsSubcurveClosed())
                        {
                            if (Path.Settings.UseOvercut && Path.Settings.GetOvercut > 0)
                            {
                                newToolpathData.overcut = Path.Settings.GetOvercut;
                            }
                        }

                        newToolpathData.lines = vectors;
                        newToolpathData.HeadPos = Path.HeadPos;
                        newToolpathData.ExtraStandoff = BlockRef.ExtraStandoff;
                        newToolpathData.Subcurve = Path.GetSubCurvePoly3d();

                        newToolpathData.vertices = Path.GetBottomVertices();

                        newToolpathData.Engagement = Path.Settings.Engagement;
                        newToolpathData.ToolPos = Path.Settings.ToolPos;

                        // Tube radius is kept only when StockForm.StockMode is 4; any other mode
                        // zeroes it, while the tube axis is always copied.
                        newToolpathData.TubeRadius = StockForm.TubeRadius;
                        newToolpathData.TubeAxis = StockForm.TubeAxis;

                        if (StockForm.StockMode != 4)
                        {
                            newToolpathData.TubeRadius = 0.0;
                        }


                        // The engagement plane is moved with the path unless it is exactly the XY
                        // plane (origin Z 0, axis exactly ±Z).
                        if (!IsXYPlane(newToolpathData.Engagement.Plane))
                        {
                            newToolpathData.Engagement.Plane.TransformBy(Path.Transformation);
                        }

                        // The offset plane is rebuilt from cloned, transformed origin and Z axis,
                        // so only those two are carried over; the in-plane axes come from the
                        // Plane constructor.
                        Plane tmpPlane = newToolpathData.ToolPos.OffsetPlane;

                        Point3D publicOrigin = (Point3D)tmpPlane.Origin.Clone();
                        Vector3D publicAxisZ = (Vector3D)tmpPlane.AxisZ.Clone();

                        publicOrigin.TransformBy(Path.Transformation);
                        publicAxisZ.TransformBy(Path.Transformation);

                        tmpPlane = new Plane(publicOrigin, publicAxisZ);


                        newToolpathData.ToolPos.OffsetPlane = tmpPlane;

                        // The fixed offset is moved as the point (0,0,offset) and only its new Z
                        // is kept; a pure shift of 10 in Z turns offset 5 into 15.
                        Point3D setoffset = new Point3D(0,0, newToolpathData.ToolPos.FixedOffset);

                        setoffset.TransformBy(Path.Transformation);

                        newToolpathData.ToolPos.FixedOffset = setoffset.Z;

                        // Marking in the 5X data is always false; the path's marking setting goes
                        // to Prep.Marking instead.
                        newToolpathData.Marking = false;
                        newToolpathData.CutType = Path.Settings.CutType;
                        newToolpathData.Loops = Path.Settings.Loops;
                        newToolpathData.LoopsTilt = Path.Settings.LoopsTilt;
                        newToolpathData.LoopsAngle = Path.Settings.LoopsAngle;
                        newToolpathData.LoopsTiltByMachine = Path.Settings.LoopsTiltByMachine;
                        newToolpathData.LoopsMinimal = Path.Settings.LoopsMinimal;
                        newToolpathData.LoopsType = Path.Settings.LoopsType;
                        newToolpathData.LoopsMinRadius = Path.Settings.LoopsMinRadius;

                        Prep.Data5X = newToolpathData;

                        // -1.0 is stored when the tool diameter is taken from the machine; the
                        // same rule applies to FlattenAcc below.
                        Prep.ToolDiameter = Path.Settings.ToolDiameterByMachine ? -1.0 : Path.Settings.ToolDiameter;
                        
                        // Stop data comes from the block, with the path name as the stop message.
                        if (IsStop)
                        {
                            Prep.Stop = true;
                            Prep.ConditionalStop = BlockRef.StopConditional;
                            Prep.StopMessage = Path.Name;
                            Prep.StopPos = new Point3d(Path.StopPos.X, Path.StopPos.Y, Path.StopPos.Z);
                        }
                        // Data and measure points are copied with Quality.None; each measure point
                        // also counts toward measpoints.
                        if (Path.DataPoint != null)
                        {
                            Prep.DataPoint = new PrepCut3d.Point3DVec(new Point3d(Path.DataPoint.X, Path.DataPoint.Y, Path.DataPoint.Z),
                                new Vector3d(Path.DataPoint.vec.X, Path.DataPoint.vec.Y, Path.DataPoint.vec.Z), Quality.None);
                            Prep.DataPointProbeDir = Path.DataPoint.ProbeDirection;
                        }
                        if (Path.MeasurePoint != null)
                        {
                            Prep.MeasurePoint = new PrepCut3d.Point3DVec(new Point3d(Path.MeasurePoint.X, Path.MeasurePoint.Y, Path.MeasurePoint.Z),
                                new Vector3d(Path.MeasurePoint.vec.X, Path.MeasurePoint.vec.Y, Path.MeasurePoint.vec.Z), Quality.None);
                            Prep.MeasureAttribute = Path.MeasurePoint.name;
                            measpoints++;
                        }
                        Prep.quality = Path.Settings.Quality;
                        Prep.piercing = Path.Settings.Piercing;

                        // Only fixed-type cuts carry a fixed vector, rotated by the path
                        // transform.
                        if (Path.Settings.CutType == CuttingType.Fixed)
                        {
                            Prep.FixedVector = new Vector3d(Path.Settings.FixedVector.X, Path.Settings.FixedVector.Y, Path.Settings.FixedVector.Z);
                            Prep.FixedVector.Transform(TransFormRot);
                        }

                        // Order matters: drilling clears tilted piercing, but a set tube axis
                        // turns it back on even for drilling.
                        Prep.TiltedPiercing = Path.Settings.TiltedPiercing;

                        if (Prep.piercing == PiercingType.Drilling) Prep.TiltedPiercing = false;

                        if (Tube5XForm.Axis != null) 
                        { 
                            Prep.TiltedPiercing = true; 
                        }

                        Prep.FlattenAcc = Path.Settings.AccuracyByMachine ? -1.0 : Path.Settings.Accuracy;
                        // The Kerf setting is cast straight to Compensation, so their numeric
                        // values must match.
                        Prep.Compensation = (Compensation)Path.Settings.Kerf;

                        Point3D posstart = Path.LeadinPos();
                        Vector3D vstart = Path.LeadinVec();
                        Vector3D vend = Path.LeadoutVec();

                        // The lead-in arc is reversed after conversion; a conversion that returns
                        // null leaves LeadinArc null.
                        if (Path.LeadinArc() != null)
                        {
                            Prep.LeadinArc = BevAPI.ArcToArc3d(Path.LeadinArc());
                            if (Prep.LeadinArc != null) Prep.LeadinArc.Reverse(); 
                        }
                        if (Path.LeadoutArc() != null)
                            Prep.LeadoutArc = BevAPI.ArcToArc3d(Path.LeadoutArc());

                        Prep.LeadinVec = new Vector3d(vstart.X, vstart.Y, vstart.Z);
                        Prep.LeadoutVec = new Vector3d(vend.X, vend.Y, vend.Z);
                        // Lead points carry a +Z vector and two 200.0 values; lead plane normals
                        // are rotated like the fixed vector.
                        Prep.Leadin = new PrepCut3d.Point3DVec(new Point3d(posstart.X, posstart.Y, posstart.Z), new Vector3d(0, 0, 1), 200.0, 200.0);
                        Prep.Leadinplane = new Vector3d(Path.Settings.Leads.LeadinPlane.AxisZ.X, Path.Settings.Leads.LeadinPlane.AxisZ.Y, Path.Settings.Leads.LeadinPlane.AxisZ.Z);
                        Prep.Leadinplane.Transform(TransFormRot);


                        Point3D posend = Path.LeadoutPos();
                        Prep.Leadout = new PrepCut3d.Point3DVec(new Point3d(posend.X, posend.Y, posend.Z), new Vector3d(0, 0, 1), 200.0, 200.0);
                        Prep.Leadoutplane = new Vector3d(Path.Settings.Leads.LeadoutPlane.AxisZ.X, Path.Settings.Leads.LeadoutPlane.AxisZ.Y, Path.Settings.Leads.LeadoutPlane.AxisZ.Z);
                        Prep.Leadoutplane.Transform(TransFormRot);

                        Prep.Name = Path.Name;
                        Prep.Marking = Path.Settings.Marking;

                        // Must follow the compensation assignment above, since marking forces
                        // compensation off.
                        if (Prep.Marking) Prep.Compensation = Compensation.Off;

                        Prep.RapidPos = Path.DefaultRapidZ;

                        // A rapid stored on the path wins; otherwise only a measure-point path
                        // with a predecessor gets the EntityRapid route from the previous path.
                        if (Path.Rapid != null)
                        {
                            Prep.Rapid = Path.Rapid.ToPoly3d();
                        }
                        else
                        {
                            if ((Path.MeasurePoint != null) && paths.Count > 1 && (enrapid != null))
                            {
                                Prep.Rapid = enrapid.GetRapidBetween(paths[paths.Count - 2], Path);
                            }
                        }

                        Prep.SixAxis = Path.Settings.SixAxis;
                        Prep.SixAxisMinimizeTilt = Path.Settings.SixAxisMinimizeTilt;
                        Prep.SixAxisToCenter = Path.Settings.SixAxisToCenter;
                        Prep.SixAxisRot = Path.Settings.SixAxisRot;
                        Prep.SupressTilt = Path.Settings.SupressTilt;
                        Prep.ToggleStart = Path.Settings.ToggleStart;
                        Prep.TACOn = Path.Settings.TACOn;
                        Prep.VOCOn = Path.Settings.VOCOn;
                        Prep.LAGOn = Path.Settings.LAGOn;
                        Prep.NoSpeedRamping = Path.Settings.NoSpeedRamping;
                        Prep.Attribute = Path.Settings.Attribute;

                        if (Tube5XForm.Axis != null)
                        {
                            Prep.TubeAxis = new Line3d(Tube5XForm.Axis.StartPoint.X, Tube5XForm.Axis.StartPoint.Y, Tube5XForm.Axis.StartPoint.Z, Tube5XForm.Axis.EndPoint.X, Tube5XForm.Axis.EndPoint.Y, Tube5XForm.Axis.EndPoint.Z);
                        }

                        // Replaces any earlier PrepCut4 stored under this block name.
                        blocks[BlockRef.BlockName] = Prep;
                    }
                }
            }

            // Both range attributes are written only when at least one path updated the range.
            if ((maxmaxz > Double.MinValue) && (minmaxz < Double.MaxValue))
            {
                Ent.Part.Part.SetAttribute(ad.ajm.jns(), minmaxz);
                Ent.Part.Part.SetAttribute(ad.ajm.jnt(), maxmaxz);
            }

            Ent.Part.Part.SetAttribute(ad.ajm.jnu(), measpoints);

            // Sort, because measure point typically are switches. Would be better if found based on path operation.. Should be better but first priority atm.
            paths.Sort((a, b) =>
            {
                // Same comparator as the spaths sort above.
                if (a.MeasurePoint != null && b.MeasurePoint != null) return a.Position.CompareTo(b.Position);

                if (a.MeasurePoint == null && b.MeasurePoint == null) return a.Position.CompareTo(b.Position);
                if (a.MeasurePoint != null) return -1;
                if (b.MeasurePoint != null) return 1;
                return 0;
            });

            //Execute this in correct order. That's important when processing macro and micro joints



           // Update the microjoint list with the transformed microjoints.
            // Needed to handle relationships between cuts in different formats.

            foreach (KeyValuePair<string, PrepCut4> pair in blocks)
            {
                // For each block, the first path in sorted order with that name, slave or not,
                // supplies the microjoints, moved by that path's transformation; break stops at
                // that match.
                foreach (EntityToolPath p in paths)
                {
                    ToolPathBlock BlockRef = p.GetBlock();

                    if (BlockRef.BlockName == pair.Key) {

                        foreach (Microjoint5X ocutj in BlockRef.MicroJoints)
                        {
                            // The transform is applied to a new Microjoint5X built from the
                            // block's one, not to the block's own.
                            Microjoint5X cutj = new Microjoint5X(ocutj);
                            cutj.Transform(p.Transformation);
                            pair.Value.MicroJoints.Add(cutj);
                        }

                        break;
                    }
                }


            }



            // And finally make sure all objects are dumped in execution order.

            EntityToolPath pre = null;
            // pre and lastprep hold the previous path and operation, used for rapids and for
            // folding the end rapid.
            PrepBase lastprep = null;

            foreach (EntityToolPath p0 in paths)
            {
                ToolPathBlock BlockRef = p0.GetBlock();
                bool first = true;
                // A slave needs a non-slave path with the same block name, otherwise this lookup
                // throws KeyNotFoundException.
                PrepCut4 Prep = blocks[BlockRef.BlockName];

                if (p0.Slave)
                {
                    Matrix3d TransFormRot = BevAPI.ToMatrix3d(p0.Transformation);

                    // The slave operation reuses the master PrepCut4 with a matrix combining the
                    // master's inverse transform and the slave's transform.
                    PrepCut4Slave prepslave = new PrepCut4Slave(firstmatrix[BlockRef.BlockName] * TransFormRot, Prep);
                    prepslave.RapidPos = p0.DefaultRapidZ;


                    if (p0.Rapid != null)
                    {
                        prepslave.Rapid = p0.Rapid.ToPoly3d();
                    }
                    else
                    {
                        // For the first path pre is still null, so GetRapid receives null as the
                        // starting path.
                        if (first && (enrapid != null)) prepslave.Rapid = enrapid.GetRapid(pre, p0);
                    }


                    Ent.Part.OperationsAdd(prepslave);
                    lastprep = prepslave;
                }
                else
                {
                    // A master keeps a rapid set earlier (its own or a measure-point route) and
                    // otherwise gets one from EntityRapid.
                    if (first && (enrapid != null) && (Prep.Rapid == null)) Prep.Rapid = enrapid.GetRapid(pre, p0);

                    Ent.Part.OperationsAdd(Prep);
                    lastprep = Prep;
                }

                first = false;
                pre = p0;



            }

            // A closing rapid is added only when there is an EntityRapid with an end rapid and at
            // least one path, so pre is set here.
            if ((enrapid != null) && (enrapid.EndRapid != null) && (paths.Count > 0))
            {
                PrepCut4 prep = new PrepCut4(Ent.Part.Part);

                prep.Rapid = enrapid.EndRapid.ToPoly3d();

                bool docreate = true;

                // A single-node end rapid whose XY end is within 0.0001 of the last lead-out is
                // folded into the last operation as EndRapidPos. Leadout (10,20) with end
                // (10,20,50) gives EndRapidPos 50 and no new operation.
                if (prep.Rapid.NodeCount == 1)
                {
                    if (lastprep != null)
                    {
                        Point2d rapidstart = new Point2d(pre.LeadoutPos().X, pre.LeadoutPos().Y);
                        Point2d rapidpoint = new Point2d(enrapid.EndRapid.EndPoint.X, enrapid.EndRapid.EndPoint.Y);

                        if (rapidstart.Distance(rapidpoint) < 0.0001)
                        {
                            if (lastprep is PrepCut4)
                            {
                                (lastprep as PrepCut4).EndRapidPos = enrapid.EndRapid.EndPoint.Z;
                                docreate = false;
                            }
                            else if (lastprep is PrepCut4Slave)
                            {
                                (lastprep as PrepCut4Slave).EndRapidPos = enrapid.EndRapid.EndPoint.Z;
                                docreate = false;
                            }
                        }
                    }
                }


                if (docreate)
                {
                    // Otherwise a separate operation is added with zero lead vectors, lead-in at
                    // the rapid start and lead-out at its end.
                    prep.Name = ad.ajm.jnv();

                    Point3D start = enrapid.EndRapid.StartPoint;
                    Point3D end = enrapid.EndRapid.EndPoint;

                prep.LeadinVec = new Vector3d(0, 0, 0);
                prep.LeadoutVec = new Vector3d(0, 0, 0);
                prep.Leadin = new PrepCut3d.Point3DVec(
                        new Point3d(start.X, start.Y, start.Z),
                        new Vector3d(0, 0, 1), 200.0, 200.0);
                    prep.Leadout = new PrepCut3d.Point3DVec(
                        new Point3d(end.X, end.Y, end.Z),
                        new Vector3d(0, 0, 1), 200.0, 200.0);

                    Ent.Part.OperationsAdd(prep);
                }

            }

            if (Tube5XForm.Axis != null) Ent.Part.Part.Bev5XCurves = false;  //Always triangulate if Tube cutting

            // Composite curves with EntityData are projected onto XY at 0.001 tolerance and kept
            // as other objects; points with EntityData become magenta points attached to the part.
            foreach (Entity ent in BevAPI.Viewport.Entities)
            {
                if (ent is devDept.Eyeshot.Entities.CompositeCurve)
                {
                    if (ent.EntityData != null)
                    {
                        Poly2d p2d = CommandExport.Project(ent as devDept.Eyeshot.Entities.CompositeCurve, Plane.XY, Plane.XY.AxisZ, 0.001);

                        if (p2d != null) Ent.Part.Part.OtherObjects.Add(new PartPoly(p2d, null));
                    }

                }
                else if (ent is devDept.Eyeshot.Entities.Point)
                {
                    if (ent.EntityData != null)
                    {
                        devDept.Eyeshot.Entities.Point point = ent as devDept.Eyeshot.Entities.Point;

                        EntityPoint p2 = new EntityPoint(point.StartPoint.X, point.StartPoint.Y);
                        p2.Color = CadColor.Magenta;
                        Ent.Part.Part.AttachedObjects.Add(p2);
                    }
                }
            }

            // Simulation stops here, before any dialog, drawing change or form close.
            if (sim) return Ent;

            BevAPI.MainForm.PartToMove = null;

            // A non-null pdef means an existing part definition is being edited; QuitForm picks
            // what happens to it.
            PartDef PDef = BevAPI.MainForm.pdef;

            if (PDef != null)
            {
                using (QuitForm form = new QuitForm())
                {
                    // Cancelling the dialog leaves the drawing unchanged.
                    if (form.ShowDialog() != DialogResult.OK) return null;

                    // Mode 1 copies name, quantity, customer and date from the old definition,
                    // then runs the properties dialog and adds the part as a new entity.
                    if (form.QuitMode == 1)
                    {
                        Ent.Part.Part.Name = PDef.Name;
                        Ent.Part.Part.Quantity = PDef.Quantity;
                        Ent.Part.Part.Customer = PDef.Customer;
                        Ent.Part.Part.Date = PDef.Date;

                        if (!SetPartProperties(Ent, BevAPI.FileName)) return null;

                        if (Tube5XForm.Axis == null) TranslateToFreePos(Ent);   //Don't translate if Tube cutting

                        CoreAPI.CurrentDrawing.AddEntity(Ent);
                        Ent.Part.Part.SetAttribute(ad.ajm.jnw(), BevAPI.FileName);
                        PDef = null;
                    }
                    else if (form.QuitMode == 2)
                    {
                        DirectDrawUtil.ZoomExtents(CoreAPI.CurrentDrawing);
                        BevAPI.MainForm.Close();
                        return null;
                    }
                    else
                    {
                        // Other modes ask for an export method: -1 cancels, 0 flattens with
                        // curves, 1 triangulates; any other value keeps the current geometry.
                        int i = ExportMethodForm.SelectExportMethod(PDef.Bev5XCurves);
                        if (i == -1) return null;
                        if (i == 0)
                        {
                            Region2d CurvedPart = Create2DPart();

                            Ent.Part.Part.Geometry.Clear();

                            Ent.Part.Part.Original = CurvedPart;
 
                            Ent.Part.Part.Bev5XCurves = true;

                            foreach (Poly2d p in CurvedPart)
                            {
                                PartPoly PartPoly = new PartPoly(p);
                                PartPoly.ContourFlags = ContourFlags.None;
                                Ent.Part.Part.Geometry.Add(PartPoly);
                            }
                        }
                        else if (i == 1)
                        {
                            Region2d StraightPart = Create2DPart(true);

                            Ent.Part.Part.Geometry.Clear();

                            Ent.Part.Part.Original = StraightPart;
                            Ent.Part.Part.Bev5XCurves = false;

                            foreach (Poly2d p in StraightPart)
                            {
                                PartPoly PartPoly = new PartPoly(p);
                                PartPoly.ContourFlags = ContourFlags.None;
                                Ent.Part.Part.Geometry.Add(PartPoly);
                            }
                        }

                    }

                }

                // Every drawing entity whose part definition is PDef is replaced by a copy of Ent
                // that keeps that entity's matrix and tool configuration.
                partstoreplace = new List<LinkListNode<DALVEREX.DORROTRA.Entity>>();

                CoreAPI.TraverseEntities(ent =>
                {
                    EntityPart ep = ent.Data as EntityPart;

                    if ((ep != null) && (ep.Part.Part == PDef)) partstoreplace.Add(ent);
                });

                // Replace all parts with new part

                foreach (LinkListNode<DALVEREX.DORROTRA.Entity> pt in partstoreplace)
                {
                    EntityPart ep = pt.Data as EntityPart;

                    EntityPart newent = new EntityPart(Ent);

                    newent.Matrix = new Matrix2d(ep.Matrix);
                    newent.Tools = new ToolConfig(ep.Tools);

                    CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, pt, newent);
                }

            } else
            {
                // Without a pdef the part is always added as a new entity after the properties
                // dialog.
                if (!SetPartProperties(Ent, BevAPI.FileName)) return null;

                if (Tube5XForm.Axis == null) TranslateToFreePos(Ent);

                CoreAPI.CurrentDrawing.AddEntity(Ent);
                Ent.Part.Part.SetAttribute(ad.ajm.jnw(), BevAPI.FileName);
            }

            // Reached after a successful insert or replacement; the viewport is marked saved and
            // the form closed.
            BevAPI.Viewport.FlagSaved();
            BevAPI.MainForm.Close();
            DirectDrawUtil.ZoomExtents(CoreAPI.CurrentDrawing);

            return null;
        }

        /// <summary>
        /// Writes one Calc.BosseSeg line per polyline segment, each built as an Arc3d from the
        /// segment's start and end, overwriting fname.
        /// </summary>
        private static void ToBosseFile(List<Poly3d> rapidpolys, string fname, int col)
        {
            StringBuilder sb = new StringBuilder();

            foreach(Poly3d p in rapidpolys)
            {
                for(int i = 0; i < p.EdgeCount; i++)
                {
                    Line3d seg = p.Segment(i);
                    Arc3d arcseg = new Arc3d(seg.Start, seg.End);
                    sb.AppendLine(Calc.BosseSeg(arcseg, col));

                }

            }
            File.WriteAllText(fname, sb.ToString());

        }

        /// <summary>
        /// Exact comparisons: the origin's X and Y are not checked, and an axis of -Z also counts
        /// as XY.
        /// </summary>
        private static bool IsXYPlane(Plane plane)
        {
            if (plane.Origin.Z != 0.0) return false;
            if (plane.AxisZ.X != 0.0) return false;
            if (plane.AxisZ.Y != 0.0) return false;
            if (Math.Abs(plane.AxisZ.Z) != 1.0) return false;

            return true;
        }

        /// <summary>
        /// mj[i-1] sits between cuts[i-1] and cuts[i]; with SpeedUp set, cuts[i] is appended to the
        /// current block along with a transformed copy of that microjoint, otherwise it starts a
        /// new block. Cuts A, B, C with SpeedUp [true, false] give [A+B, C]. Needs at least one cut
        /// and cuts.Count-1 microjoints.
        /// </summary>
        private static List<PrepCut3d> MergeMJSpeed(List<PrepCut3d> cuts, List<Microjoint5X> mj, Transformation t)
        {
            List<PrepCut3d> blocks = new List<PrepCut3d>();

            blocks.Add(cuts[0]);

            for (int i = 1; i < cuts.Count; i++)
            {
                if (mj[i - 1].SpeedUp)
                {
                    blocks[blocks.Count - 1].Append(cuts[i]);

                    Microjoint5X mj2 = new Microjoint5X(mj[i - 1]);

                    mj2.Transform(t);

                    blocks[blocks.Count - 1].MicroJoints.Add(mj2);
                }
                else
                {
                    blocks.Add(cuts[i]);
                }
            }

            return blocks;
        }

        /// <summary>
        /// Without triangulate, the user's selected surfaces are flattened; if that yields null, or
        /// triangulate is set, model triangles are projected to XY and unioned. Polygons of area
        /// 0.1 or less are dropped before arc fitting, and an empty result falls back to the
        /// viewport's bounding rectangle.
        /// </summary>
        public static Region2d Create2DPart(bool triangulate=false)
        {

            List<Entity> ents = new List<Entity>();

            // With no non-bevel surface in the viewport, ents stays empty.
            if (!triangulate) ents = SelectSurfacesForFlatten();


            // The working window is disposed just before returning.
            var window = BevAPI.ShowNonModalInfo(LTF.Working, ad.ajm.jjm());

            Region2d CurvedPart = new Region2d();
            Region2d Curved = null;

            {

                if (!triangulate) Curved = CommandExport.FlattenModel(ents);

                if (Curved != null)
                {
                    CurvedPart = Curved;
                }
                else
                { 
                    Region2d StraightPart = new Region2d();

                    List<Triangle3d> triangles = BevAPI.GetTriangles();

                    foreach(Triangle3d t in triangles)
                    {
                    Poly2d poly = new Poly2d();

                        // Add and Save Original Vertices to get better accuracy
  
                        poly.Add(new Point2d(t.p1.x, t.p1.y));
                        poly.Add(new Point2d(t.p2.x, t.p2.y));
                        poly.Add(new Point2d(t.p3.x, t.p3.y));
                        poly.Closed = true;
                        
                        // Triangles of area 1e-6 or less are dropped; the rest are forced CCW so
                        // the union treats all as filled areas. Triangle (0,0),(1,0),(0,1) has
                        // area 0.5 and is kept.
                        if (poly.Area > 0.000001)
                        {
                            poly.Direction = Direction.CCW;
                            StraightPart.Add(poly);
                        }
                    }

                    // Make sure surfaces doesn't overlap with Unions here??

                    foreach (Poly2d Poly in ClipperBoolean.Union(StraightPart))
                    {
                        CurvedPart.AddRaw(Poly);
                    }

                    // The union is cleaned at 0.01 and unioned again to merge pieces left after
                    // cleaning.
                    CurvedPart.Clean(0.01);

                    CurvedPart = ClipperBoolean.Union(CurvedPart);
                 }

                Region2d cleanup = new Region2d();

                // Drop tiny polygons before arc fitting.

                foreach (Poly2d p in CurvedPart)
                {
                    if (p.Area > 0.1)
                    {
                        cleanup.Add(p);
                    }
                }

                cleanup.Clean();

                CurvedPart = cleanup.ArcFit(0.02);
            }

            // Before creating new part.

            if (CurvedPart.Count <= 0)
            {
                // The fallback rectangle uses the same viewport box as the initial part outline.
                Extents3d vpext = new Extents3d(BevAPI.Viewport.Entities.BoxMin, BevAPI.Viewport.Entities.BoxMax);

                Poly2d p0 = new Poly2d();

                // It can be that drawing is empty or mostly empty, no extent.

                p0.Add(new Point2d(vpext.MinPoint.X, vpext.MinPoint.Y));
                p0.Add(new Point2d(vpext.MaxPoint.X, vpext.MinPoint.Y));
                p0.Add(new Point2d(vpext.MaxPoint.X, vpext.MaxPoint.Y));
                p0.Add(new Point2d(vpext.MinPoint.X, vpext.MaxPoint.Y));
                p0.Closed = true;

                CurvedPart.Add(p0);
            }

            window.Dispose();

            return CurvedPart;
        }

        /// <summary>
        /// Returns an empty list unless some Surface that is not a BevelSurface exists; the
        /// selection itself accepts any Surface, bevel surfaces included.
        /// </summary>
        private static List<Entity> SelectSurfacesForFlatten()
        {
            bool hassurface = false;

            foreach (Entity e in BevAPI.Viewport.Entities)
            {
                if ((e is devDept.Eyeshot.Entities.Surface) && !(e is BevelSurface))
                {
                    hassurface = true;
                    break;
                }
            }

            List<Entity> sents = new List<Entity>();

            if (hassurface)
            {
                foreach (Entity ent in BevAPI.SelectEntitites(LTF.SelectSurfaces, ent0 => (ent0 is devDept.Eyeshot.Entities.Surface), false))
                {
                    sents.Add(ent);
                }
            }

            return sents;
        }

        /// <summary>
        /// Moves the part right only when the drawing's extents are valid and overlap it, so its
        /// left edge lands 10% of its width past the drawing's right edge. Right 500, part left 0,
        /// width 200 shifts by 520.
        /// </summary>
        private static void TranslateToFreePos(EntityPart prt)
        {
            Extents2d ePaste = DirectDrawUtil.ExtentsAll(true, false);
            Extents2d ePart = prt.Extents;

            if (!ePaste.Valid) return;
            if(!ePart.Overlaps(ePaste)) return;
            
            prt.Transform(Matrix2d.CreateTranslation(ePaste.Right - ePart.Left + (ePart.Width * 0.1),0));
        }

        /// <summary>
        /// Returns whether the properties dialog was confirmed; on OK the part's Geometry and
        /// Original are rebuilt by Create2DPart, triangulated or curved as the dialog chose, and on
        /// cancel the part is left unchanged.
        /// </summary>
        private static bool SetPartProperties(EntityPart prt, string filename)
        {
            bool res = false;

            using (PartPropertiesForm  form = new PartPropertiesForm(prt, filename))
            {
                res = (form.ShowDialog() == DialogResult.OK);

                if (res)
                {
                    // Set here and again in both branches; only the triangulate branch ends with
                    // false.
                    prt.Part.Part.Bev5XCurves = true;

                    if (form.triangulate)
                    {
                        prt.Part.Part.Bev5XCurves = false;

                        Region2d StraightPart = Create2DPart(true);
 
                        prt.Part.Part.Geometry.Clear();

                         prt.Part.Part.Original = StraightPart;

                        foreach (Poly2d p in StraightPart)
                        {
                            PartPoly PartPoly = new PartPoly(p);
                            PartPoly.ContourFlags = ContourFlags.None;
                            prt.Part.Part.Geometry.Add(PartPoly);
                        }
                    }
                    else
                    {
                        prt.Part.Part.Bev5XCurves = true;
  
                        Region2d CurvedPart = Create2DPart(false);

                        prt.Part.Part.Geometry.Clear();

                         prt.Part.Part.Original = CurvedPart;

                        foreach (Poly2d p in CurvedPart)
                        {
                            PartPoly PartPoly = new PartPoly(p);
                            PartPoly.ContourFlags = ContourFlags.None;
                            prt.Part.Part.Geometry.Add(PartPoly);
                        }

                    }
                }
            }

            return res;
        }
    }
}
