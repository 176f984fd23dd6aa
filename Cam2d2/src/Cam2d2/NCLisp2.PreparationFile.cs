/*
 * Builds the Lisp preparation text that drives CNC output for a cut order or a tube, and caches
 * the resulting ProcessSettings. CreatePreparationFile checks the machine and license, then hands
 * off either to CreatePreparationFile4 or to the timed CreatePreparationFile1.
 * CreatePreparationFile1 can first run an initialization Lisp call, and it returns a copy of the
 * cached settings when they are equivalent. Otherwise it writes four parts in order: a placement
 * section with one command per placed part, a definition section with one block per distinct part,
 * a set of global values, and the machine and material names. The fields procSet, mac, mat and
 * swtimer are shared with the rest of the partial class. SortInkjetParts reorders part nodes by
 * their extents' centers.
 */
using Cam2d2;
using Cam2d2.Tube;
using DORROTRA.ILISP;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Cam2d2
{
    public partial class NCLisp2 : DORROTRALispEngine
    {
        /// <summary>
        /// Reorders part nodes into the sequence that PointSortClosest.Sort gives for their
        /// extents' center points, starting from startpos. Each sorted point is mapped back to its
        /// node through itemindexmap1, so the result holds the same nodes as assocParts in the new
        /// order.
        /// </summary>
        private List<LinkListNode<Entity>> SortInkjetParts(List<LinkListNode<Entity>> assocParts, Point2d startpos)
        {
            List<LinkListNode<Entity>> retl = new List<LinkListNode<Entity>>();
            List<Point2d> sort1 = new List<Point2d>();
            Dictionary<Point2d, int> itemindexmap1 = new Dictionary<Point2d, int>();
            for (int i = 0; i < assocParts.Count; i++)
            {
                // The center is both the value that gets sorted and the dictionary key that leads
                // back to the part's original index.
                Point2d p = assocParts[i].Data.Extents.Center;
                sort1.Add(p);
                itemindexmap1[p] = i;
            }

            PointSortClosest ps = new PointSortClosest();
            foreach(Point2d p2 in ps.Sort(sort1, startpos, null))
            {
                // Turns a sorted center back into its node by the index recorded in the first
                // loop.
                retl.Add(assocParts[itemindexmap1[p2]]);
            }

            return retl;
        }

        /// <summary>
        /// Returns null without writing anything when a MiniCut machine has no Touch Probe license
        /// but its speed mode needs one. It also returns null when the chosen builder returns null,
        /// for example on cancel. It reads material and machine through CamAPI.GetMatMacOrDefault.
        /// The flag on the machine then picks the builder.
        /// </summary>
        public ProcessSettings CreatePreparationFile(EntityCutOrder cutorder, EntityTube tube, string testfile, bool callInitialize, bool editMode)
        {
            Material2 m;
            Machine2 machine;
            CamAPI.GetMatMacOrDefault(out m, out machine);

            if(m.SelectedMachineType == MachineType.MiniCut)
            {
                // The license check runs only for MiniCut machines, and it blocks only the ByCNC
                // and ByMachine speed modes. Any other speed mode goes on without a license.
                if (!CoreAPI.IsModuleRegistered(LicInfo.MODULE_TOUCH_PROBE, true, false, true))
                {
                    if (machine.SpeedMode == SpeedMode.ByCNC || machine.SpeedMode == SpeedMode.ByMachine)
                    {
                        MessageBox.Show("Touch probe cut mode is only available with a Touch Probe license");
                        return null;
                    }
                }
            }

            // The static UseDORROTRA2LSP flag is cleared before branching and reset after
            // CreatePreparationFile4, so it is only true while that path runs. An exception there
            // leaves it set.
            ProcessForm2.UseDORROTRA2LSP = false;
            if (machine.UseDORROTRA2LSP)
            {
                ProcessForm2.UseDORROTRA2LSP = true;
                ProcessSettings ret = CreatePreparationFile4(cutorder, testfile, callInitialize, editMode);
                ProcessForm2.UseDORROTRA2LSP = false;
                return ret;
            }
            else
            {
                // swtimer is a shared field. CreatePreparationFile1 restarts it just before its
                // cache check, so the echoed time runs from that restart and does not include the
                // initialization Lisp call.
                swtimer = Stopwatch.StartNew();
                ProcessSettings tret = CreatePreparationFile1(cutorder, tube, testfile, callInitialize, editMode);
                CoreAPI.EchoLine("Preparation Time: " + swtimer.ElapsedMilliseconds.ToString() + " ms");
                return tret;
            }
        }

        /// <summary>
        /// Builds the preparation text into procSet.PreparationFile and stores procSet in
        /// ProcessForm2.CachedProcessSettings. It returns null when the order has 3D cut tool
        /// parts, when the initialization Lisp call gives no result, or when Escape is pressed. It
        /// throws when the Lisp call fails or does not set IsInitialized. When cutorder is null,
        /// the tube writes its own data. When both are null, a single placeholder line is written
        /// instead.
        /// </summary>
        public ProcessSettings CreatePreparationFile1(EntityCutOrder cutorder, EntityTube tube, string testfile, bool callInitialize, bool editMode)
        {
            TVLWarning = false;
            if (CutorderContainsPrepCut3D(cutorder))
            {
                MessageBox.Show("Order contains 3D cut tool parts. This order cannot be exported for CNC cutting");
                return null;
            }

            // Both constructor arguments get half the tool diameter. A tool diameter of 0.2, for
            // example, gives 0.1 for each.
            procSet = new ProcessSettings(mac.ToolDiameter / 2d, mac.ToolDiameter / 2d);

            // Tile-cut settings are set up here, before the zero-point and placement logic below
            // reads procSet.IsTileCut and the tile sizes.
            InitTileCut(cutorder, procSet);

            if (callInitialize)
            {
                // The initialization call runs only if the engine can resolve the name in text
                // entry 1595. Otherwise a message is shown and the build goes on without
                // initialization.
                if (this[UtilAPI.TXT(1595)] == null)
                    MessageBox.Show(UtilAPI.TXT(1596));
                else
                {
                    // True when nothing is cached yet. This value is the first of the four yes/no
                    // choices passed to the Lisp call.
                    bool cacheprocsettings = ProcessForm2.CachedProcessSettings == null;
                    // Cleared here so that the check after the call proves the Lisp code set it
                    // again during this run.
                    IsInitialized = false;
                    object obj;
                    bool bevelmode = CutorderContainsBevel(cutorder, tube);
                    // The Lisp expression is built from text entries. Four choices are each made
                    // between entries 1599 and 1598, and entry 796 separates them: whether the
                    // cache is empty, whether a tube is given, whether bevel cuts are present, and
                    // whether editMode is set.
                    if (!DoLispStringWithEditor
                        (UtilAPI.TXT(1597) + (cacheprocsettings ? UtilAPI.TXT(1599) : UtilAPI.TXT(1598)) + UtilAPI.TXT(796) + (tube == null ? UtilAPI.TXT(1598) : UtilAPI.TXT(1599)) + UtilAPI.TXT(796) + (bevelmode ? UtilAPI.TXT(1599) : UtilAPI.TXT(1598)) + UtilAPI.TXT(796) + (editMode ? UtilAPI.TXT(1599) : UtilAPI.TXT(1598)) + UtilAPI.TXT(1600), CommonLSPFile, out obj))
                    {
                        throw new Exception(UtilAPI.TXT(1601));
                    }
                    // A null result from the Lisp call ends the build with null, and no file or
                    // cache entry is written.
                    if (obj == null)
                        return null;
                    if (!IsInitialized)
                        throw new Exception(UtilAPI.TXT(1602));
                }
            }

            swtimer = Stopwatch.StartNew();
            // This comparison runs after the optional initialization, so it uses procSet as it is
            // now. On a hit the caller gets a new ProcessSettings built from the cached one, and
            // no text is regenerated.
            if (ProcessForm2.CachedProcessSettings != null && ProcessForm2.CachedProcessSettings.IsEquivalentWith(procSet))
            {
                procSet = new ProcessSettings(ProcessForm2.CachedProcessSettings);
                return procSet;
            }

            Extents2d sheetExt = new Extents2d();
            List<EntitySheet> sheets = CommandProcess2.GetSheets(cutorder);
            StringWriter stringWriter = new StringWriter();
            stringWriter.WriteLine(UtilAPI.TXT(1603) + DateTime.Now.ToLongDateString() + UtilAPI.TXT(796) + DateTime.Now.ToLongTimeString());
            stringWriter.WriteLine("");
            stringWriter.WriteLine("");
            // Sentinel starting values. maxfeed starts at 0 and minfeed at double.MaxValue, so any
            // real feed replaces them. They are tidied before output if no cut supplied a feed.
            double maxfeed = 0.0;
            double minfeed = double.MaxValue;
            // Counts tool-configuration blocks. Each new block receives the current value, and the
            // value is then incremented.
            int mask1 = 0;
            stringWriter.WriteLine("");
            stringWriter.WriteLine("");
            ToolConfig toolconfig = null;
            // Placement numbers start at 1. Each placed part, and the inkjet head, takes the next
            // number, which also serves as its key in procSet.PartEntityLUT.
            int maskindex = 1;
            int row = 0;
            int col = 0;
            bool bIs3dPart = false;
            double mat3danormal = 0.0;
            double mat3dazmin = double.MaxValue;
            double mat3dazmax = double.MinValue;
            double mat3danglemax = double.MinValue;
            // Stays true only if every placed part carries the material angle attribute. Otherwise
            // mat3danormal is later raised to at least the material thickness.
            bool bMat3dAnormal = true;
            double mat3dwidthmax = 0.0;
            Point3d mat3doffset = new Point3d(0.0, 0.0, 0.0);
            // Stays null unless some part supplies a TCP x component. The TCP command is written
            // only when it is not null.
            Point3d mat3dtcpoffset = null;
            EntityPart inkjetentity = null;
            double cut4dist = 0.0;
            int nCut4ToolCount = 0;
            if (cutorder != null)
            {
                // assocParts holds each distinct PartInstance once, in first-seen order.
                // revAssocParts maps an instance back to its position, which is the part index
                // used by placements and definitions.
                List<PartInstance> assocParts = new List<PartInstance>();
                Dictionary<PartInstance, int> revAssocParts = new Dictionary<PartInstance, int>();

                inkjetentity = CollectAllInkjet(cutorder);

                stringWriter.WriteLine(UtilAPI.TXT(1604));

                // Placement and rapid coordinates are written relative to the order's zero point,
                // except in tile-cut mode, where the offset is zero.
                double zx = cutorder.ZeroPoint.x;
                double zy = cutorder.ZeroPoint.y;
                
                if (procSet.IsTileCut)
                {
                    zx = 0;
                    zy = 0;
                }
                int progindex = 0;
                double progqty = cutorder.Nodes.Count;
                foreach (CutOrderNode c in cutorder.Nodes)
                {
                    // Progress is the fraction of nodes handled so far. Application.DoEvents keeps
                    // the UI responsive enough that an Escape press can be detected.
                    CoreAPI.SetProgress(progindex / progqty, LTF.Working);
                    progindex++;
                    Application.DoEvents();
                    // Escape cancels the build, so no file is produced or cached.
                    if (CoreAPI.IsEscapeDown())
                    {
                        CoreAPI.SetProgress(0.0);
                        return null;
                    }

                    if (c.PartNode != null && c.PartNode.Data != null)
                    {
                        Vector2d vector2d = new Vector2d(Vector2d.XAxis);
                        Point2d point2d = new Point2d(0.0, 0.0);
                        LinkListNode<Entity> linkListNode = c.PartNode;
                        EntityPart entityPart = c.PartNode.Data as EntityPart;

                        // sheetExt grows to cover every placed part. It is moved to the order's
                        // zero point after the loop and is then written as the parts' extents.
                        sheetExt.Append(entityPart.Extents);
                        if (entityPart.Part.Part.GetAttribute(Vars.ATTR_MATERIAL_ANGLE) == null)
                            bMat3dAnormal = false;

                        //GET ANGLE
                        object objectAngle = entityPart.Part.Part.GetAttribute(Vars.ATTR_MATERIAL_ANGLE);
                        if (objectAngle is string)
                        {
                            // The largest material angle over all parts is kept, parsed with US
                            // culture so that a dot is always the decimal separator.
                            mat3danglemax = Math.Max(mat3danglemax, double.Parse((string)objectAngle, Format.USCulture));
                        }

                        //GET WIDTH
                        object objectWidth = entityPart.Part.Part.GetAttribute(Vars.ATTR_MATERIAL_WIDTH);
                        if (objectWidth is string)
                        {
                            mat3dwidthmax = Math.Max(mat3dwidthmax, double.Parse((string)objectWidth, Format.USCulture));
                        }

                        //GET 3D OFFSET
                        object object3dmatx = entityPart.Part.Part.GetAttribute(Vars.ATTR_3DMAT_OFS + "x");
                        if(object3dmatx is string)
                        {
                            // Each part that carries these attributes overwrites the earlier
                            // values, so the last such part decides the offset.
                            mat3doffset.x = double.Parse((string)object3dmatx, Format.USCulture);
                        }
                        object object3dmaty = entityPart.Part.Part.GetAttribute(Vars.ATTR_3DMAT_OFS + "y");
                        if (object3dmaty is string)
                        {
                            mat3doffset.y = double.Parse((string)object3dmaty, Format.USCulture);
                        }
                        object object3dmatz = entityPart.Part.Part.GetAttribute(Vars.ATTR_3DMAT_OFS + "z");
                        if (object3dmatz is string)
                        {
                            mat3doffset.z = double.Parse((string)object3dmatz, Format.USCulture);
                        }

                        object object3dtcpx = entityPart.Part.Part.GetAttribute(Vars.ATTR_3DMAT_TCP + "x");
                        if (object3dtcpx is string)
                        {
                            mat3dtcpoffset = new Point3d();
                            mat3dtcpoffset.x = double.Parse((string)object3dtcpx, Format.USCulture);
                        }
                        object object3dtcpy = entityPart.Part.Part.GetAttribute(Vars.ATTR_3DMAT_TCP + "y");
                        if (object3dtcpy is string)
                        {
                            mat3dtcpoffset.y = double.Parse((string)object3dtcpy, Format.USCulture);
                        }
                        object object3dtcpz = entityPart.Part.Part.GetAttribute(Vars.ATTR_3DMAT_TCP + "z");
                        if (object3dtcpz is string)
                        {
                            mat3dtcpoffset.z = double.Parse((string)object3dtcpz, Format.USCulture);
                        }

                        // A new tool block opens for the first part and again whenever the part's
                        // Tools differ from the previous part's. Consecutive parts with equal
                        // tools share one block. For tools A, A, B there are two blocks, with mask
                        // values 0 and 1.
                        if (toolconfig == null || !toolconfig.Equals(entityPart.Tools))
                        {
                            // The block that is already open is closed before the next one starts.
                            if (toolconfig != null)
                                stringWriter.WriteLine(UtilAPI.TXT(1600));
                            toolconfig = entityPart.Tools;
                            stringWriter.WriteLine(UtilAPI.TXT(1605));
                            ProcessForm2.WriteCommand(stringWriter, 1, UtilAPI.TXT(1606), toolconfig.Mask, toolconfig.Distance, mask1, mac.ToolDirection);
                            ++mask1;
                        }

                        if(c.Stop)
                            ProcessForm2.WriteCommand(stringWriter, 1, UtilAPI.TXT(1507), c.StopMessage ?? "", c.ConditionalStop);


                        if(c.Rapid != null && c.Rapid.NodeCount > 0)
                        {
                            foreach(PolyPoint2d rp in c.Rapid.Points)
                            {
                                // Rapid points are written at the material thickness, shifted by
                                // the zero point. The same happens for nodes that have no part.
                                ProcessForm2.WriteCommand(stringWriter, 1, UtilAPI.RAPID_COMMAND, rp.x - zx,  rp.y - zy, mat.Thickness, c.RapidAttribute, 0, false);
                            }
                        }

                        int partIndex;
                        // The first time an instance appears it gets the next index. For instances
                        // A, B, A the placements use the indexes 0, 1, 0, and only A and B get
                        // definitions.
                        if (!revAssocParts.TryGetValue(entityPart.Part, out partIndex))
                        {
                            partIndex = assocParts.Count;
                            revAssocParts[entityPart.Part] = partIndex;
                            assocParts.Add(entityPart.Part);
                        }

                        // The part's zero-point translation is combined with the placement matrix.
                        // Transforming the unit X vector and the origin gives the placed rotation
                        // angle and position.
                        Matrix2d matrix = Matrix2d.CreateTranslation(entityPart.Part.Part.ZeroPoint.x, entityPart.Part.Part.ZeroPoint.y) * entityPart.Matrix;
                        vector2d.Transform(matrix);
                        point2d.Transform(matrix);

                        if (procSet.IsTileCut)
                        {
                            // In tile-cut mode the computed position is replaced by a grid slot.
                            // For example, col 2 and row 1 with TileDX 100 and TileDY 50 give
                            // (200, 50).
                            point2d.x = (double)col * procSet.TileDX;
                            point2d.y = (double)row * procSet.TileDY;

                        }
                        ProcessForm2.WriteCommand(stringWriter, 1, UtilAPI.TXT(1607), partIndex, point2d.x - zx, point2d.y - zy, vector2d.Angle, maskindex, c.Attribute ? c.AttributeMessage : null);

                        // Maps this placement number to the node so that results keyed by the
                        // number can be traced back to the drawing entity.
                        procSet.PartEntityLUT[maskindex] = linkListNode;
                        ++maskindex;
                        if (procSet.IsTileCut)
                        {
                            // The grid advances column by column. Once a full grid is complete, a
                            // stop and a rapid to the tile stop point are written and the row
                            // starts again at 0. With 2 by 2 tiles, slots (0,0), (1,0), (0,1) and
                            // (1,1) are filled, then the stop follows.
                            col++;
                            if (col >= procSet.TileCols)
                            {
                                col = 0;
                                row++;
                                if (row >= procSet.TileRows)
                                {
                                    ProcessForm2.WriteCommand(stringWriter, 1, UtilAPI.TXT(1507), "");
                                    ProcessForm2.WriteCommand(stringWriter, 1, UtilAPI.RAPID_COMMAND, procSet.TileStopX - zx, procSet.TileStopY - zy, mat.Thickness, null, 0, false);
                                    row = 0;
                                }
                            }
                        }
                    }
                    else
                    {
                        if(c.Rapid != null && c.Rapid.NodeCount > 0)
                        {
                            foreach (PolyPoint2d rp in c.Rapid.Points)
                            {
                                ProcessForm2.WriteCommand(stringWriter, 1, UtilAPI.RAPID_COMMAND, rp.x - zx, rp.y - zy, mat.Thickness, c.RapidAttribute, 0, false);
                            }
                        }
                    }

                }
                CoreAPI.SetProgress(0.0);

                // Closes the last tool block if at least one part was placed.
                if (toolconfig != null)
                    stringWriter.WriteLine(UtilAPI.TXT(1600));

                // The collected inkjet entity gets its own tool block using the machine's inkjet
                // tool. It is added as one more distinct part, placed at the zero point with angle
                // 0, and given the next placement number.
                if(inkjetentity != null)
                {
                    //Ink jet head
                    stringWriter.WriteLine(UtilAPI.TXT(1605));
                    ProcessForm2.WriteCommand(stringWriter, 1, UtilAPI.TXT(1606), mac.InkjetOnTool, mac.ToolDistance, mask1, mac.ToolDirection);
                    int newpartindex = assocParts.Count;
                    assocParts.Add(inkjetentity.Part);
                    revAssocParts[inkjetentity.Part] = newpartindex;
                    ProcessForm2.WriteCommand(stringWriter, 1, UtilAPI.TXT(1607), newpartindex, -zx, -zy, 0.0, maskindex, null);
                    // A fresh node wraps the inkjet entity, because it has no node in the cut
                    // order that the lookup table could point to.
                    LinkListNode<Entity> linkListNode = new LinkListNode<Entity>();
                    linkListNode.Data = inkjetentity;
                    procSet.PartEntityLUT[maskindex] = linkListNode;
                    ++maskindex;
                    inkjetentity = null;
                    stringWriter.WriteLine(UtilAPI.TXT(1600));
                }

                stringWriter.WriteLine(UtilAPI.TXT(1608));
                stringWriter.WriteLine("");
                stringWriter.WriteLine("");
                stringWriter.WriteLine(UtilAPI.TXT(1609));
                // Second pass over the distinct parts. Block i defines the part that placements
                // refer to by index i, and it is numbered i + 1 inside the part command.
                progqty = assocParts.Count;
                for (int i = 0; i < assocParts.Count; i++)
                {
                    CoreAPI.SetProgress((double)i / progqty, LTF.Working);
                    Application.DoEvents();
                    if (CoreAPI.IsEscapeDown())
                    {
                        CoreAPI.SetProgress(0.0);
                        return null;
                    }

                    PartInstance partInstance = assocParts[i];
                    stringWriter.WriteLine();
                    stringWriter.WriteLine();
                    stringWriter.WriteLine(UtilAPI.TXT(1610) + i.ToString());
                    Extents2d ext = partInstance.Extents;
                    // The extents are shifted by the part's own zero point, so they are expressed
                    // in part coordinates.
                    ext.Translate(-partInstance.Part.ZeroPoint.x, -partInstance.Part.ZeroPoint.y);
                    ProcessForm2.WriteCommand(stringWriter, 1, UtilAPI.TXT(1611), partInstance.Part.Name, partInstance.Part.Customer, partInstance.Part.Date.ToString(CultureInfo.InvariantCulture), partInstance.Part.Quantity, partInstance.Part.VoidPart, i + 1, ext);

                    //Check for 3d attributes
                    object object3panormal = partInstance.Part.GetAttribute(Vars.ATTR_MATERIAL_ANORMAL);
                    object object3pfreenav = partInstance.Part.GetAttribute(Vars.ATTR_CAD_FREE_NAV);

                    //Write points
                    if(object3panormal != null)
                    {
                        // The free-navigation attribute is a semicolon list read in groups of
                        // three numbers, one direction vector per group.
                        List<double> vecparse = new List<double>();
                        if(object3pfreenav != null)
                        {
                            string cs = (string)object3pfreenav;
                            if (cs != null && cs != "")
                            {
                                string[] navsarr = ((string)object3pfreenav).Split(';');
                                for (int j=0;j< navsarr.Length; j+=3)
                                {
                                    vecparse.Add(Format.ParseReal(navsarr[j]));
                                    vecparse.Add(Format.ParseReal(navsarr[j+1]));
                                    vecparse.Add(Format.ParseReal(navsarr[j+2]));
                                }
                            }
                        }

                        string cs2 = (string)object3panormal;
                        if (cs2 != null && cs2 != "")
                        {
                            stringWriter.WriteLine(UtilAPI.INSTR_STARTSEQ);
                            string[] partsarr = ((string)object3panormal).Split(';');
                            int index = 0;
                            // The normals attribute is read in groups of four fields: a leading
                            // field passed through unchanged, then x, y and z. The k-th point uses
                            // the k-th navigation vector when one exists, otherwise (0, 0, 1). For
                            // example, "a;1;2;3;b;4;5;6" with navigation "1;0;0" gives two points
                            // with the directions (1,0,0) and (0,0,1).
                            for (int j=0;j< partsarr.Length; j+= 4)
                            {
                                Point3d nav = new Point3d(0, 0, 1);
                                if(vecparse.Count > index + 2)
                                {
                                    nav.x = vecparse[index];
                                    nav.y = vecparse[index + 1];
                                    nav.z = vecparse[index + 2];
                                }

                                Point3d p3d = new Point3d(Format.ParseReal(partsarr[j + 1]), Format.ParseReal(partsarr[j + 2]), Format.ParseReal(partsarr[j + 3]));
                                ProcessForm2.WriteCommand(stringWriter, 2, UtilAPI.INSTR_ANGLE, p3d.x, p3d.y, p3d.z, nav, partsarr[j]);
                                index += 3;
                            }
                            stringWriter.WriteLine(UtilAPI.INSTR_ENDSEQ);
                        }
                    }

                    object objectfeatures = partInstance.Part.GetAttribute(Vars.ATTR_FEATURES_LIST);
                    if(objectfeatures != null)
                    {
                        string cs = (string)objectfeatures;
                        if (cs != null && cs != "")
                        {
                            stringWriter.WriteLine(UtilAPI.INSTR_STARTSEQ);
                            // Each semicolon-separated feature name is written as a symbol in its
                            // own command inside one sequence.
                            foreach (String imd in ((string)objectfeatures).Split(';'))
                            {
                                ProcessForm2.WriteCommand(stringWriter, 2, UtilAPI.INSTR_FEATURE, new Symbol(imd));
                            }
                            stringWriter.WriteLine(UtilAPI.INSTR_ENDSEQ);
                        }

                    }
                    

                    // CurrentOperations is replaced for every part, so after the loop it holds the
                    // last part's operations.
                    procSet.CurrentOperations = new List<PrepBase>();
                    foreach (PrepBase p in MergeSpeedupOperations(partInstance))
                    {
                        procSet.CurrentOperations.Add(p);
                    }
                    foreach (PrepBase primitem in procSet.CurrentOperations)
                    {
                        stringWriter.WriteLine(UtilAPI.INSTR_STARTSEQ);
                        // Counts every PrepCut, PrepCut4 and PrepCut4Slave operation over all
                        // parts. The total is written as a global value.
                        if (primitem is PrepCut || primitem is PrepCut4 || primitem is PrepCut4Slave)
                            ++nCut4ToolCount;
                        // Stop commands are written for all operations except PrepCut4 and
                        // PrepCut4Slave.
                        if (primitem.Stop && !(primitem is PrepCut4) && !(primitem is PrepCut4Slave))
                        {
                            ProcessForm2.WriteCommand(stringWriter, 2, UtilAPI.TXT(1507), primitem.StopMessage ?? "", primitem.ConditionalStop);
                        }
                        
                        // WriteLispData writes the operation and returns t. The largest t over all
                        // operations becomes cut4dist.
                        primitem.WriteLispData(stringWriter, 2, mac, mat, out double t, procSet, new Matrix2d());
                        if (primitem is PrepCut3d)
                        {
                            bIs3dPart = true;
                            object object3dpart = partInstance.Part.GetAttribute(Vars.ATTR_MATERIAL_ANGLE);
                            if (object3dpart is string)
                            {
                                mat3danormal = Math.Max(mat3danormal, double.Parse((string)object3dpart, Format.USCulture));
                            }

                            if ((primitem as PrepCut3d).MaxFeed > maxfeed)
                                maxfeed = (primitem as PrepCut3d).MaxFeed;
                            if ((primitem as PrepCut3d).MinFeed < minfeed)
                                minfeed = (primitem as PrepCut3d).MinFeed;
                            // The Z range of a PrepCut3d comes from its point positions, while the
                            // Z range of a PrepCut4 comes from its MaxZ and MinZ.
                            foreach (PrepCut3d.Point3DVec ppp in (primitem as PrepCut3d).points)
                            {
                                if (ppp.Position.z < mat3dazmin)
                                    mat3dazmin = ppp.Position.z;
                                if (ppp.Position.z > mat3dazmax)
                                    mat3dazmax = ppp.Position.z;
                            }
                        }
                        else if (primitem is PrepCut4)
                        {
                            bIs3dPart = true;
                            object object3dpart = partInstance.Part.GetAttribute(Vars.ATTR_MATERIAL_ANGLE);
                            if (object3dpart is string)
                            {
                                mat3danormal = Math.Max(mat3danormal, double.Parse((string)object3dpart, Format.USCulture));
                            }

                            if ((primitem as PrepCut4).MaxFeed > maxfeed)
                                maxfeed = (primitem as PrepCut4).MaxFeed;
                            if ((primitem as PrepCut4).MinFeed < minfeed)
                                minfeed = (primitem as PrepCut4).MinFeed;
                            if ((primitem as PrepCut4).MaxZ > mat3dazmax)
                                mat3dazmax = (primitem as PrepCut4).MaxZ;
                            if ((primitem as PrepCut4).MinZ < mat3dazmin)
                                mat3dazmin = (primitem as PrepCut4).MinZ;
                        }
                        cut4dist = Math.Max(cut4dist, t);
                        if (primitem is PrepCut)
                        {
                            if ((primitem as PrepCut).MaxFeed > maxfeed)
                                maxfeed = (primitem as PrepCut).MaxFeed;
                            if ((primitem as PrepCut).MinFeed < minfeed)
                                minfeed = (primitem as PrepCut).MinFeed;
                        }
                        stringWriter.WriteLine(UtilAPI.INSTR_ENDSEQ);
                    }
                    stringWriter.WriteLine(UtilAPI.TXT(1612) + i.ToString());
                }
                CoreAPI.SetProgress(0.0);
                stringWriter.WriteLine(UtilAPI.TXT(1613));
                // Shifts the collected part extents to the order's zero point, matching the
                // placement coordinates.
                sheetExt.Translate(-cutorder.ZeroPoint.x, -cutorder.ZeroPoint.y);
            }
            else if (tube != null)
            {
                tube.WriteLispData(stringWriter, 1, mac, mat);
            }
            else
            {
                stringWriter.WriteLine(UtilAPI.TXT(1614));
            }
            stringWriter.WriteLine("");
            // The global values below are written for orders, tubes and the empty case alike.
            // Values that were never collected go out as their starting values or as their
            // corrected defaults.
            ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1615), false, new Symbol(UtilAPI.TXT(1596)), CoreAPI.PathShared.Replace(UtilAPI.TXT(1350), UtilAPI.TXT(1344)));
            ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1616), false, new Symbol(UtilAPI.TXT(1617)), sheetExt.Left, sheetExt.Bottom, sheetExt.Right, sheetExt.Top, new Symbol(UtilAPI.TXT(1600)));
            ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1618), false, DateTime.Now.ToString(UtilAPI.TXT(181)));
            ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1619), false, DateTime.Now.ToString(UtilAPI.TXT(1620)));
            ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1621), false, CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric);
            ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1622), false, cut4dist);
            ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1623), false, nCut4ToolCount);

            if (cutorder != null)
            {
                ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1624), false, new Symbol(UtilAPI.TXT(1617)), cutorder.ZeroPoint.x, cutorder.ZeroPoint.y, cutorder.ZeroPoint.z, new Symbol(UtilAPI.TXT(1600)));
            }
            else if (tube != null)
            {
                ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1624), false, new Symbol(UtilAPI.TXT(1617)), tube.pos.x, tube.pos.y, 0.0, new Symbol(UtilAPI.TXT(1600)));
            }
            // This happens when no cut supplied a feed: minfeed is still double.MaxValue and
            // maxfeed is 0, so both are written as 0.
            if (minfeed > maxfeed)
                minfeed = maxfeed;
            ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1625), false, maxfeed);
            ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1626), false, minfeed);
            if (!bMat3dAnormal)
            {
                // If any part lacks the material angle attribute, the reference height is at least
                // the material thickness.
                mat3danormal = Math.Max(mat3danormal, mat.Thickness);
            }
            ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1627), false, bIs3dPart);
            ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1628), false, mat3danormal);
            ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1629), false, mat3dwidthmax);
            // A value still at its sentinel means no part had an angle attribute, so 0 is written.
            if (mat3danglemax == double.MinValue)
            {
                mat3danglemax = 0.0;
            }
            ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1631), false, mat3danglemax);
            if (mat3dtcpoffset != null)
            {
                ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1630), false, new Symbol(UtilAPI.TXT(1617)), mat3dtcpoffset.x, mat3dtcpoffset.y, mat3dtcpoffset.z, new Symbol(UtilAPI.TXT(1600)));
            }
            // Z extremes are made relative to the reference height, and the one with the larger
            // magnitude is written with its sign. For example, a Z range of 2 to 12 with a
            // reference of 10 gives -8 and 2, so -8 is written.
            double zmin = mat3dazmin - mat3danormal;
            double zmax = mat3dazmax - mat3danormal;
            // When no operation reported any Z, both values are set to 0 instead of being derived
            // from the sentinels.
            if (mat3dazmin == double.MaxValue && mat3dazmax == double.MinValue)
            {
                zmin = zmax = 0.0;
            }
            if (Math.Abs(zmin) > Math.Abs(zmax))
            {
                ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1632), false, zmin);
            }
            else
            {
                ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1632), false, zmax);
            }
            // True only when both Z extremes match the reference height by Calc.Equals with 0.1.
            // With no Z data the sentinels do not match, so the result is false.
            bool b2d = Calc.Equals(mat3dazmin, mat3danormal, 0.1) && Calc.Equals(mat3dazmax, mat3danormal, 0.1);
            ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1633), false, b2d);

            Extents2d extsheets = ProcessForm2.GetSheetsExtents(sheets);
            ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1634), false, extsheets.Width);
            ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1635), false, extsheets.Height);

            string matsizename = "";
            int matsizeamount = 0;
            // The name and quantity come from the first sheet only. With no sheets they are an
            // empty string and 0.
            if (sheets.Count > 0)
            {
                matsizename = sheets[0].Name;
                matsizeamount = sheets[0].Quantity;
            }
            ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1636), false, matsizename);
            ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1637), false, matsizeamount);

            List<string> sheetlist = new List<string>();
            foreach(EntitySheet sh in sheets)
            {
                Extents2d shext = sh.Extents;
                // Each sheet's extents are shifted to the order's zero point and written with
                // three decimals, followed by the escaped sheet name. All entries are joined into
                // one symbol.
                shext.Translate(-cutorder.ZeroPoint.x, -cutorder.ZeroPoint.y);
                string ss = UtilAPI.TXT(1605) + Format.RealToString(shext.Left, 3) + UtilAPI.TXT(796) + Format.RealToString(shext.Bottom, 3) + UtilAPI.TXT(796) +
                    Format.RealToString(shext.Right, 3) + UtilAPI.TXT(796) + Format.RealToString(shext.Top, 3) + UtilAPI.TXT(1638) + CommandProcess2.EscapeString(sh.Name) + UtilAPI.TXT(1639);
                sheetlist.Add(ss);
            }
            ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1640), false, new Symbol(UtilAPI.TXT(1617) + string.Join(UtilAPI.TXT(796), sheetlist) + UtilAPI.TXT(1600)));
            ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1641), false, tube != null);
            ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1642), false, ContainsSixAxisCutting(cutorder));
            if(tube != null)
            {
                // A circular tube contour, as decided by IsCircular with 0.999, is written as a
                // diameter. Any other contour writes false in that slot.
                if(tube.Contour.IsCircular(out Circle2d circle, 0.999))
                {
                    ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1643), false, circle.Radius * 2);
                }
                else
                {
                    ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1643), false, false);
                }
                ProcessForm2.WriteCommand(stringWriter, 0, UtilAPI.TXT(1644), false, tube.Length);
            }

            stringWriter.WriteLine("");
            stringWriter.WriteLine("");
            stringWriter.WriteLine(UtilAPI.TXT(1645));
            // Machine, material, selected thickness and selected quality names follow in that
            // order, each after its own header line.
            ProcessForm2.TransferLispNames(mac, stringWriter, true);
            stringWriter.WriteLine(UtilAPI.TXT(1646));
            ProcessForm2.TransferLispNames(mat, stringWriter, true);
            stringWriter.WriteLine(UtilAPI.TXT(1647));
            ProcessForm2.TransferLispNames(mat.SelectedThickness, stringWriter, true);

            stringWriter.WriteLine(UtilAPI.TXT(1648));
            ProcessForm2.TransferLispNames(mat.SelectedQuality, stringWriter, true);
            if (testfile != null)
            {
                stringWriter.WriteLine(UtilAPI.TXT(1649));
                // Backslashes in the test file path are turned into forward slashes before the
                // path is written into the Lisp text.
                stringWriter.WriteLine(UtilAPI.TXT(1650) + testfile.Replace('\\', '/') + UtilAPI.TXT(1639));
            }
            procSet.PreparationFile = stringWriter.ToString();
            // The cache holds the same instance that is returned here. Later hits at the cache
            // check receive new ProcessSettings objects built from it.
            ProcessForm2.CachedProcessSettings = procSet;
            return procSet;
        }
    }
}
