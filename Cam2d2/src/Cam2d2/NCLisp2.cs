/*
 * Extends a Lisp engine with CAM functions that a postprocessor script can call. The constructor
 * registers the handler methods and seeds engine variables from the current drawing, machine and
 * material. Handlers read the cut order, tube, preparation image and height fields captured at
 * construction, and return Lisp lists, numbers, Base64 strings or null. Most geometry handlers
 * shift coordinates so the cut order's zero point becomes the origin, and both Base64 encoders
 * share one remap keyed by the machine's AxisDirection. The compensation mesh is set by one
 * handler and read by another, so the init call must come first for lookups to return interpolated
 * values instead of zeros.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using DORROTRA.ILISP;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using Cam2d2.Tube;
using DALVEREX.DORROTRA;
using System.Linq;
using System.Globalization;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.ConstrainedExecution;

namespace Cam2d2
{
    public partial class NCLisp2 : DORROTRALispEngine
    {
        /// <summary>
        /// Captures the context objects, registers the handlers and sets engine variables. It then
        /// collects the height-field entities, so later handlers see the drawing as it was when the
        /// engine was built. Any of tube, cutorder, prepImage and mac may be null here; most
        /// handlers check their own object and return null.
        /// </summary>
        public NCLisp2(TextBox textout, Bitmap prepImage, Machine2 mac, Material2 mat, EntityTube tube, EntityCutOrder cutorder, int processmode, string fname = "")
        {

            this.textout = textout;
            this.mac = mac;
            this.mat = mat;
            this.tube = tube;
            this.cutorder = cutorder;
            this.prepImage = prepImage;

            if (tube != null)
            {
                // Cached once at construction; it stays 0.0 when no tube is given.
                this.tube_cntr_length = tube.Contour.Length;
            }

            // Each Defun call passes a handler of the form (LispEngine, Cons) returning object;
            // the handler parses its own arguments from the Cons.
            Defun(A.TVr.RDr(A.TVr.DWe), LISPInclAngle);

            Defun(A.TVr.RDr(A.TVr.DWf), LISPCLS);

            Defun(A.TVr.RDr(A.TVr.DWg), LISPTransPt);

            Defun(A.TVr.RDr(A.TVr.DWh), LISPGenText);

            Defun(A.TVr.RDr(A.TVr.DWi), LISPIndexToObj);

            Defun(A.TVr.RDr(A.TVr.DWj), LISPSetOutFile);

            Defun(A.TVr.RDr(A.TVr.DWk), LISPCAMInitialize);

            Defun(A.TVr.RDr(A.TVr.DWl), LISPCAMZeroPoint);

            Defun(A.TVr.RDr(A.TVr.DWm), LISPCAMMaxZ);

            Defun(A.TVr.RDr(A.TVr.DWn), LISPCAMSheetGeomRaw);

            Defun(A.TVr.RDr(A.TVr.DWo), LISPCAMPartGeom);

            Defun(A.TVr.RDr(A.TVr.DWp), LISPCAMSheetGeomB64);

            Defun(A.TVr.RDr(A.TVr.DWq), LISPCAMLispGeomB64);

            Defun(A.TVr.RDr(A.TVr.DWr), LISPCAMPartGeomB64);

            Defun(A.TVr.RDr(A.TVr.DWs), LISPPartCollisionGeom);

            Defun(A.TVr.RDr(A.TVr.DWt), LISPSimSetup);

            Defun(A.TVr.RDr(A.TVr.DWu), LISPSimToolSet2);

            Defun(A.TVr.RDr(A.TVr.DWv), LISPSimRapid);

            Defun(A.TVr.RDr(A.TVr.DWw), LISPSimDown);

            Defun(A.TVr.RDr(A.TVr.DWx), LISPSimZ);

            Defun(A.TVr.RDr(A.TVr.DWy), LISPSimOn);

            Defun(A.TVr.RDr(A.TVr.DWz), LISPSimDraw);

            Defun(A.TVr.RDr(A.TVr.DWA), LISPSimDrawRectangle);

            Defun(A.TVr.RDr(A.TVr.DWB), LISPSimLine);

            Defun(A.TVr.RDr(A.TVr.DWC), LISPSimTubeMove);

            Defun(A.TVr.RDr(A.TVr.DWD), LISPSimMoveModel);

            Defun(A.TVr.RDr(A.TVr.DWE), LISPSimDrawLine);

            Defun(A.TVr.RDr(A.TVr.DWF), LISPSimHeadUnit);

            Defun(A.TVr.RDr(A.TVr.DWG), LISPSimProbe);

            Defun(A.TVr.RDr(A.TVr.DWH), LISPSimIAIP);

            Defun(A.TVr.RDr(A.TVr.DWI), LISPSimArc);

            Defun(A.TVr.RDr(A.TVr.DWJ), LISPSimStop);

            Defun(A.TVr.RDr(A.TVr.DWK), LISPSimOff);

            Defun(A.TVr.RDr(A.TVr.DWL), LISPSimUp);

            Defun(A.TVr.RDr(A.TVr.DWM), LISPSimDelay);

            Defun(A.TVr.RDr(A.TVr.DWN), LISPSimDrill);

            Defun(A.TVr.RDr(A.TVr.DWO), LISPSimMeasure);

            Defun(A.TVr.RDr(A.TVr.DWP), LISPSimPartid);

            Defun(A.TVr.RDr(A.TVr.DWQ), LISPSimPierceOn);

            Defun(A.TVr.RDr(A.TVr.DWR), LISPSimPierceOff);

            Defun(A.TVr.RDr(A.TVr.DWS), LISPSimRuntime);

            Defun(A.TVr.RDr(A.TVr.DWT), LISPSandWeight);

            Defun(A.TVr.RDr(A.TVr.DWU), LISPSimCutlength);

            Defun(A.TVr.RDr(A.TVr.DWV), LISPSimInfoText);

            Defun(A.TVr.RDr(A.TVr.DWW), LISPSimText);

            Defun(A.TVr.RDr(A.TVr.DWX), LISPSSimCostMac);

            Defun(A.TVr.RDr(A.TVr.DWY), LISPSSimCostMat);

            Defun(A.TVr.RDr(A.TVr.DWZ), LISPSSimCostTool);

            Defun(A.TVr.RDr(A.TVr.DXa), LISPSSimCostAbrasive);

            Defun(A.TVr.RDr(A.TVr.DXb), LISPSSimCostDist);

            Defun(A.TVr.RDr(A.TVr.DXc), LISPSSimCostPiercing);

            Defun(A.TVr.RDr(A.TVr.DXd), LispSimDAxis);

            Defun(A.TVr.RDr(A.TVr.DXe), LispSimLAxis1);

            Defun(A.TVr.RDr(A.TVr.DXf), LispSimRAxis1);

            Defun(A.TVr.RDr(A.TVr.DXg), LispSim3dSetup);

            Defun(A.TVr.RDr(A.TVr.DXh), LispSim3dTilt);

            Defun(A.TVr.RDr(A.TVr.DXi), LispSim3dTooldir);

            Defun(A.TVr.RDr(A.TVr.DXj), LispSim3dRotaxis);

            Defun(A.TVr.RDr(A.TVr.DXk), LISPTRANSAB);

            Defun(A.TVr.RDr(A.TVr.DXl), LISPABTOVEC);

            Defun(A.TVr.RDr(A.TVr.DXm), LISPVECTOAB);

            Defun(A.TVr.RDr(A.TVr.DXn), LISPAHEAD);

            Defun(A.TVr.RDr(A.TVr.DXo), LISPCalcTool5x);

            Defun(A.TVr.RDr(A.TVr.DXp), LISPCalcTool5xOffset);

            Defun(A.TVr.RDr(A.TVr.DXq), LISPAngle3d);

            Defun(A.TVr.RDr(A.TVr.DZr.JPr(50, 58)), LISPPointSort);

            Defun(A.TVr.RDr(A.TVr.DXr), LISPSpiral);

            Defun(A.TVr.RDr(A.TVr.DXs), LISPSplitArc);

            Defun(A.TVr.RDr(A.TVr.DXt), LISPSplitLine);

            Defun(A.TVr.RDr(A.TVr.DXu), LISPTubeXYZ);

            Defun(A.TVr.RDr(A.TVr.DXv), LISPTubeDist);

            Defun(A.TVr.RDr(A.TVr.DXw), LISPHMZ);

            Defun(A.TVr.RDr(A.TVr.DXx), LISPHMZArc);

            Defun(A.TVr.RDr(A.TVr.DXy), LISPCMeshInit);

            Defun(A.TVr.RDr(A.TVr.DXz), LISPCMeshGet);

            Defun(A.TVr.RDr(A.TVr.DYa), LISPSavePrepImage);

            // LISPNoLicenseOpen is registered only when CoreAPI.CheckNamedSemaphore returns false
            // for these arguments, so scripts see that function in one case and not the other.
            if (!CoreAPI.CheckNamedSemaphore(KaoAp.vr.zr, true, false, true))
            {
                Defun(A.TVr.RDr(A.TVr.DYb), LISPNoLicenseOpen);
            }

            // The indexer stores values as engine variables that scripts can read by name.
            this[A.TVr.RDr(A.TVr.DYc)] = processmode;
            this[A.TVr.RDr(A.TVr.DYd)] = fname;

            // Starts from a fixed fallback value. It is replaced when the drawing has a file name,
            // with backslashes turned into forward slashes, e.g. "dir\job" becomes "dir/job".
            string fpath = A.TVr.RDr(A.TVr.DYe);
            if (CoreAPI.CurrentDrawing.FileName != null)
            {
                fpath = CoreAPI.CurrentDrawing.FileName.Replace('\\', '/');
            }
            this[A.TVr.RDr(A.TVr.DYf)] = fpath;
            // Substring(1) drops the first character of the version string.
            this[A.TVr.RDr(A.TVr.DYg)] = CoreAPI.VersionString.Substring(1);
            // Flag variables follow the Lisp convention: TypeT.T for true and null for false.
            this[A.TVr.RDr(A.TVr.DYh)] = PrepCut.UseTVL(procSet, mac, mat) ? TypeT.T : null;
            this[A.TVr.RDr(A.TVr.DYi)] = CoreAPI.SystemVariables.HMIVisble ? TypeT.T : null;
            // Clearing first keeps the list from holding duplicates when the traversal refills it.
            this.HeightFields.Clear();
            CoreAPI.TraverseEntities(delegate (LinkListNode<Entity> e)
            {
                if (e.Data is EntityHeightfield)
                {
                    this.HeightFields.Add(e.Data as EntityHeightfield);
                }
            });

        }

        /// <summary>
        /// Returns the largest numeric value among the parts' attribute strings, or null when the
        /// cut order is missing or no part carries a string value. If any part lacks the attribute,
        /// the material thickness also joins the maximum. Example: values "12.5" and "8" plus one
        /// part without the attribute, thickness 10, gives max(12.5, 8, 10) = 12.5. If every part
        /// has the attribute, the thickness is ignored.
        /// </summary>
        private object LISPCAMMaxZ(LispEngine L, Cons args)
        {
            if (this.cutorder == null)
            {
                return null;
            }

            Material2 mat;
            Machine2 mac;
            // These locals shadow the mat and mac fields, so the thickness comes from the current
            // or default material, not from the constructor argument.
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            // The maximum starts at 0.0, so if every attribute value is negative the result is
            // 0.0, not the largest negative value.
            double max = 0.0;
            bool seen = false;
            bool hasAutoz = true;
            for (int i = 0; i < this.cutorder.Nodes.Count; i++)
            {
                // Pressing Escape ends the scan early; the result then covers only the nodes seen
                // so far.
                if (CoreAPI.IsEscapeDown())
                {
                    break;
                }

                CutOrderNode node = this.cutorder.Nodes[i];

                if (node.PartNode != null)
                {
                    if (node.PartNode.Data != null)
                    {
                        EntityPart ep = node.PartNode.Data as EntityPart;
                        if (ep.Part.Part.GetAttribute(A.TVr.RDr(A.TVr.DYj)) == null)
                        {
                            hasAutoz = false;
                        }
                        object tmp = ep.Part.Part.GetAttribute(A.TVr.RDr(A.TVr.DYj));
                        if (tmp is string)
                        {
                            seen = true;
                            // The invariant culture means a dot is the decimal separator whatever
                            // the system locale; text that does not parse throws out of the
                            // handler.
                            max = Math.Max(max, Double.Parse(tmp as string, CultureInfo.InvariantCulture));
                        }
                    }
                }
            }
            
            if (seen)
            {
                if (!hasAutoz)
                {
                    max = Math.Max(max, mat.Thickness);
                }
                return max;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the cut order zero point as the list (X Y Z), or null without a cut order.
        /// </summary>
        private object LISPCAMZeroPoint(LispEngine L, Cons args)
        {
            if (this.cutorder == null)
            {
                return null;
            }
            return LispEngine.ArrayToList(new List<object>() {
                this.cutorder.ZeroPoint.X,
                this.cutorder.ZeroPoint.Y,
                this.cutorder.ZeroPoint.Z,
                });
        }

        /// <summary>
        /// Takes x and y and returns the interpolated sample values at that point as a Lisp list.
        /// Without a loaded mesh it returns a five-element double array of zeros, not a Lisp list.
        /// </summary>
        private object LISPCMeshGet(LispEngine L, Cons args)
        {
            double x = 0.0;
            double y = 0.0;
            L.GetNumberArg(ref args, ref x);
            L.GetNumberArg(ref args, ref y);
            L.CheckArgSentinel(args);
            if (this.compensationMesh == null)
            {
                return new double[5];
            }
            double[] data = compensationMesh.Interpolate(x,y);
            Cons elems = null;
            // Building from the last element back by prepending keeps the list in array order:
            // data [a, b, c] becomes (a b c).
            for (int i = data.Length - 1; i >= 0; i--)
            {
                elems = new Cons(data[i], elems);
            }
            return elems;
        }
        /// <summary>
        /// Loads a sample grid file into the compensation mesh and returns the interpolator. The
        /// mesh is cleared first, so a failed load leaves no mesh and later lookups return zeros.
        /// </summary>
        private object LISPCMeshInit(LispEngine L, Cons args)
        {
            string fname = null;
            compensationMesh = null;
            L.GetStringArg(ref args, ref fname);
            L.CheckArgSentinel(args);

            // A relative name is resolved against the directory of the machine's postprocessor
            // file.
            if (!System.IO.Path.IsPathRooted(fname))
            {
                fname = Path.Combine(System.IO.Path.GetDirectoryName(this.mac.PostProcessorFile), fname);
            }
            if (!System.IO.File.Exists(fname))
            {
                Errors.Error(L, A.TVr.RDr(A.TVr.DYk) + fname);
                return null;
            }

            string[] lines = System.IO.File.ReadAllLines(fname);
            // The first line must match a fixed header after trimming; an empty file or another
            // header is reported as an error and nothing is loaded.
            if (lines.Length == 0 || lines[0].Trim() != A.TVr.RDr(A.TVr.DYl))
            {
                Errors.Error(L, A.TVr.RDr(A.TVr.DYm));
                return null;
            }

            SampleInterpolator2d m = new SampleInterpolator2d();

            // Data begins at the tenth line; the lines between the header and the data are skipped
            // without checks.
            for(int i = 9;i<lines.Length;i++)
            {
                string [] elems = lines[i].Split(new char [] {' '}, StringSplitOptions.RemoveEmptyEntries);
                // Lines with fewer than three tokens are ignored. In a longer line every token
                // must parse as a float, or the load stops and the error names the file and the
                // 1-based line number.
                if (elems.Length >= 3)
                {
                    List<double> dvals = new List<double>();
                    foreach (String item in elems)
                    {
                        double tmp;
                        if (!double.TryParse(item, System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out tmp))
                        {
                            Errors.Error(L, A.TVr.RDr(A.TVr.DYn) + fname + A.TVr.RDr(A.TVr.DYo) + (i+1));
                            return null;
                        }
                        dvals.Add(tmp);
                    }
                    // The first two numbers are the sample position and the rest are its values:
                    // "10 20 0.1 0.2" adds a sample at (10, 20) with values [0.1, 0.2].
                    double x = dvals[0];
                    double y = dvals[1];
                    dvals.RemoveRange(0, 2);
                    m.AddSample(x, y, dvals.ToArray());
                }
            }

            compensationMesh = m;
            return this.compensationMesh;
        }

        /// <summary>
        /// Collects the table polygons of every PrepCut4 operation on every placed part. Each is
        /// moved by the part's placement matrix and then rebased on the cut order zero point. Each
        /// loop comes back as a flat list x y bulge x y bulge ..., unlike the nested point lists of
        /// the part and sheet geometry handlers.
        /// </summary>
        private object LISPPartCollisionGeom(LispEngine L, Cons args)
        {
            if (this.cutorder == null)
            {
                return null;
            }

            Point2d zp = this.cutorder.ZeroPoint.As2dPoint();

            List<object> rlist = new List<object>();
            foreach (CutOrderNode node in cutorder.Nodes)
            {
                if (node.Part != null)
                {
                    for (int i = 0; i < node.Part.Part.OperationsCount; i++)
                    {
                        PrepCut4 op = node.Part.Part.OperationsGet(i) as PrepCut4;
                        if (op != null)
                        {
                            Poly2d table = op.GetTablePoly();
                            // Polygons with no edges are skipped, so parts or operations without a
                            // table add nothing.
                            if (table.EdgeCount > 0)
                            {
                                table.Transform(node.Part.Matrix);
                                
                                List<object> lispLoopList = new List<object>();
                                foreach (PolyPoint2d pp in table.Points)
                                {
                                    lispLoopList.Add(pp.X - zp.X);
                                    lispLoopList.Add(pp.Y - zp.Y);
                                    lispLoopList.Add(pp.Bulge);
                                }
                                Cons tmp = LispEngine.ArrayToList(lispLoopList);
                                rlist.Add(tmp);
                            }
                        }
                    }
                }
            }
            return LispEngine.ArrayToList(rlist);
        }

        /// <summary>
        /// Encodes one part definition, selected by a numeric code, as a Base64 binary blob. Codes
        /// are given out in cut-order order of first appearance: parts A, B, A, C get A=0, B=1,
        /// C=2. An unknown code or a missing cut order returns null. The numbering must stay the
        /// same as in LISPCAMPartGeom so that the same code selects the same part in both.
        /// </summary>
        private object LISPCAMPartGeomB64(LispEngine L, Cons args)
        {
            if (this.cutorder == null)
            {
                return null;
            }

            Material2 mat;
            Machine2 mac;
            // The axis remap below uses this local mac, unlike RegionToBase64, which uses the mac
            // field.
            CamAPI.GetMatMacOrDefault(out mat, out mac);

            int partcode = 0;
            L.GetIntArg(ref args, ref partcode);
            L.CheckArgSentinel(args);

            int nextcode = 0;
            Dictionary<PartID, int> codemap = new Dictionary<PartID, int>();
            Dictionary<int, PartDef> revcodemap = new Dictionary<int, PartDef>();
            for (int i = 0; i < cutorder.Nodes.Count; i++)
            {
                CutOrderNode node = cutorder.Nodes[i];

                if (node.PartNode != null)
                {
                    if (node.PartNode.Data != null)
                    {
                        PartID id = node.Part.Part.Part.Partid;
                        if (!codemap.ContainsKey(id))
                        {
                            revcodemap[nextcode] = node.Part.Part.Part;
                            codemap[id] = nextcode++;
                        }
                    }
                }
            }
            if (!revcodemap.ContainsKey(partcode))
            {
                return null;
            }

            PartDef pd = revcodemap[partcode];
            Region2d r = pd.ToRegion();
            // Moves the region so the part definition's own zero point becomes the origin.
            r.Translate(-pd.ZeroPoint.X, -pd.ZeroPoint.Y);

            // Layout: int32 part code, int32 loop count, then per loop an int32 node count
            // followed by three float32 values per point (x, y, bulge). BinaryWriter writes these
            // little-endian. Coordinates are narrowed to float, so precision beyond about seven
            // digits is lost.
            MemoryStream str = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(str))
            {
                writer.Write(partcode);
                writer.Write(r.Count);
                foreach (Poly2d p in r)
                {
                    writer.Write(p.NodeCount);
                    foreach (PolyPoint2d pp in p.Points)
                    {
                        float x = (float)pp.X;
                        float y = (float)pp.Y;
                        // Maps coordinates to the machine's axis orientation: 1 mirrors x, 2
                        // mirrors y, 3 mirrors both, 4 swaps them, 5 gives (y, -x), 6 gives (-y,
                        // x) and 7 gives (-y, -x). For example (3, 1) under case 5 becomes (1,
                        // -3). Any other value leaves the point unchanged.
                        switch (mac.AxisDirection)
                        {
                            case 0:
                                break;
                            case 1:
                                x = -x;
                                break;
                            case 2:
                                y = -y;
                                break;
                            case 3:
                                x = -x;
                                y = -y;
                                break;
                            case 4:
                                float t = x;
                                x = y;
                                y = t;
                                break;
                            case 5:
                                {
                                    float tmp = x;
                                    x = y;
                                    y = -tmp;
                                }
                                break;
                            case 6:
                                {
                                    float tmp = x;
                                    x = -y;
                                    y = tmp;
                                }
                                break;
                            case 7:
                                {
                                    float tmp = x;
                                    x = -y;
                                    y = -tmp;
                                }
                                break;
                        }
                        writer.Write(x);
                        writer.Write(y);
                        writer.Write((float)pp.Bulge);
                    }
                }
                str.Position = 0;
                // ToArray copies the whole stream contents whatever the position, and the return
                // happens inside the using block before the writer is closed.
                return Convert.ToBase64String(str.ToArray());
            }
        }

        /// <summary>
        /// Accepts a Lisp list of loops, each a list of (x y bulge) points, plus a flag that turns
        /// on the machine axis remap. It encodes them in the same layout as RegionToBase64. There
        /// is no zero-point shift and no part-code header. A first argument that is not a list is
        /// reported as a bad argument type.
        /// </summary>
        private object LISPCAMLispGeomB64(LispEngine L, Cons args)
        {
            object parts = null;
            L.GetArg(ref args, ref parts, true);
            bool sheettransform = GetBoolArg(L,ref args);
            L.CheckArgSentinel(args);

            Cons allparts = parts as Cons;
            if (allparts == null)
            {
                Errors.BadArgumentType(L, A.TVr.RDr(A.TVr.DYp), parts);
                return null;
            }

            Region2d rg = new Region2d();
            foreach (object part in LispEngine.ListToArray(allparts))
            {
                Poly2d pg = new Poly2d();
                foreach (object pt in LispEngine.ListToArray(part as Cons))
                {
                    Cons asCons = pt as Cons;
                    double x = 0;
                    double y = 0;
                    double bulge = 0;
                    GetNumberArg(ref asCons, ref x);
                    GetNumberArg(ref asCons, ref y);
                    GetNumberArg(ref asCons, ref bulge);
                    pg.Add(new PolyPoint2d(x,y,bulge));
                }
                rg.Add(pg);
            }

            return RegionToBase64(rg, sheettransform, new Point2d(0, 0));
        }

        /// <summary>
        /// Writes the loop count, then per loop the node count and float32 x, y and bulge per
        /// point, and returns the bytes as Base64. Each point is shifted by zp before the optional
        /// remap, so the remap acts on coordinates relative to zp. Unlike the part encoder, it
        /// writes no leading code and takes the orientation from the mac field.
        /// </summary>
        private object RegionToBase64(Region2d r, bool sheettransform, Point2d zp)
        {
            MemoryStream str = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(str))
            {
                writer.Write(r.Count);
                foreach (Poly2d p in r)
                {
                    writer.Write(p.NodeCount);
                    foreach (PolyPoint2d pp in p.Points)
                    {
                        float x = (float)(pp.X-zp.X);
                        float y = (float)(pp.Y-zp.Y);
                        if (sheettransform)
                        {
                            switch (this.mac.AxisDirection)
                            {
                                case 0:
                                    break;
                                case 1:
                                    x = -x;
                                    break;
                                case 2:
                                    y = -y;
                                    break;
                                case 3:
                                    x = -x;
                                    y = -y;
                                    break;
                                case 4:
                                    {
                                        float tmp = x;
                                        x = y;
                                        y = tmp;
                                    }
                                    break;
                                case 5:
                                    {
                                        float tmp = x;
                                        x = y;
                                        y = -tmp;
                                    }
                                    break;
                                case 6:
                                    {
                                        float tmp = x;
                                        x = -y;
                                        y = tmp;
                                    }
                                    break;
                                case 7:
                                    {
                                        float tmp = x;
                                        x = -y;
                                        y = -tmp;
                                    }
                                    break;
                            }
                        }
                        writer.Write(x);
                        writer.Write(y);
                        writer.Write((float)pp.Bulge);
                    }
                }
                str.Position = 0;
                return Convert.ToBase64String(str.ToArray());
            }
        }

        /// <summary>
        /// Encodes only the first sheet found for the cut order, rebased on the zero point and with
        /// the axis remap always applied. It returns null when there is no sheet or no cut order.
        /// </summary>
        private object LISPCAMSheetGeomB64(LispEngine L, Cons args)
        {
            List<EntitySheet> l = CommandProcess2.GetSheets(cutorder);
            if (l.Count == 0)
            {
                return null;
            }
            EntitySheet sheet = l[0];
            if (this.cutorder == null)
            {
                return null;
            }
            Point2d zp = this.cutorder.ZeroPoint.As2dPoint();

            return RegionToBase64(sheet.Geometry, true, zp);
        }

        /// <summary>
        /// Same part-code numbering and zero-point shift as LISPCAMPartGeomB64, but returns
        /// double-precision nested lists ((( x y bulge) ...) ...) with no axis remap.
        /// </summary>
        private object LISPCAMPartGeom(LispEngine L, Cons args)
        {
            if (this.cutorder == null)
            {
                return null;
            }

            int partcode = 0;
            L.GetIntArg(ref args, ref partcode);
            L.CheckArgSentinel(args);

            int nextcode = 0;
            Dictionary<PartID, int> codemap = new Dictionary<PartID, int>();
            Dictionary<int, PartDef> revcodemap = new Dictionary<int, PartDef>();
            for (int i = 0; i < cutorder.Nodes.Count; i++)
            {
                CutOrderNode node = cutorder.Nodes[i];

                if (node.PartNode != null)
                {
                    if (node.PartNode.Data != null)
                    {
                        PartID id = node.Part.Part.Part.Partid;
                        if (!codemap.ContainsKey(id))
                        {
                            revcodemap[nextcode] = node.Part.Part.Part;
                            codemap[id] = nextcode++;
                        }
                    }
                }
            }
            if (!revcodemap.ContainsKey(partcode))
            {
                return null;
            }

            PartDef pd = revcodemap[partcode];
            Region2d r = pd.ToRegion();
            r.Translate(-pd.ZeroPoint.X,-pd.ZeroPoint.Y);

            List<object> rlist = new List<object>();
            foreach (Poly2d p in r)
            {
                List<object> lispLoopList = new List<object>();
                foreach (PolyPoint2d pp in p.Points)
                {
                    List<object> lispEdgeList = new List<object>();
                    lispEdgeList.Add(pp.X);
                    lispEdgeList.Add(pp.Y);
                    lispEdgeList.Add(pp.Bulge);
                    Cons tmp = LispEngine.ArrayToList(lispEdgeList);
                    lispLoopList.Add(tmp);
                }
                Cons tmp2 = LispEngine.ArrayToList(lispLoopList);
                rlist.Add(tmp2);
            }

            return LispEngine.ArrayToList(rlist);
        }

        /// <summary>
        /// Lisp-list counterpart of LISPCAMSheetGeomB64: first sheet only, rebased on the zero
        /// point, each point as (x y bulge), with no axis remap and no float narrowing.
        /// </summary>
        private object LISPCAMSheetGeomRaw(LispEngine L, Cons args)
        {
            List<EntitySheet> l = CommandProcess2.GetSheets(cutorder);
            if (l.Count == 0)
            {
                return null;
            }
            EntitySheet sheet = l[0];
            if (this.cutorder == null)
            {
                return null;
            }
            Point2d zp = this.cutorder.ZeroPoint.As2dPoint();
            List<object> rlist = new List<object>();
            foreach (Poly2d p in sheet.Geometry)
            {
                List<object> lispLoopList = new List<object>();
                foreach (PolyPoint2d pp in p.Points)
                {
                    List<object> lispEdgeList = new List<object>();
                    lispEdgeList.Add(pp.X - zp.X);
                    lispEdgeList.Add(pp.Y - zp.Y);
                    lispEdgeList.Add(pp.Bulge);
                    Cons tmp = LispEngine.ArrayToList(lispEdgeList);
                    lispLoopList.Add(tmp);
                }
                Cons tmp2 = LispEngine.ArrayToList(lispLoopList);
                rlist.Add(tmp2);
            }

            return LispEngine.ArrayToList(rlist);
        }

        /// <summary>
        /// Saves the preparation image to the given file and returns T. It returns null when there
        /// is no image or the save fails; a failure is also shown in a message box.
        /// </summary>
        private object LISPSavePrepImage(LispEngine L, Cons args)
        {
            if (this.prepImage == null)
            {
                return null;
            }

            string savefname = null;
            L.GetStringArg(ref args, ref savefname);
            L.CheckArgSentinel(args);
            try
            {
                ImageFormat fmt = ImageFormat.Png;

                // The name is uppercased before the suffix tests. Two suffixes select JPEG, one
                // selects BMP, and any other name is saved as PNG.
                string ucfname = savefname.ToUpper();
                if (ucfname.EndsWith(A.TVr.RDr(A.TVr.DYq)) || ucfname.EndsWith(A.TVr.RDr(A.TVr.DYr)))
                {
                    fmt = ImageFormat.Jpeg;
                }
                else if (ucfname.EndsWith(A.TVr.RDr(A.TVr.DYs)))
                {
                    fmt = ImageFormat.Bmp;
                }

                prepImage.Save(savefname, fmt);
            }
            catch (Exception e)
            {
                MessageBox.Show(A.TVr.RDr(A.TVr.DYt) + savefname + A.TVr.RDr(A.TVr.DYu) + e.Message);
                return null;
            }
            return TypeT.T;
        }

        /// <summary>
        /// Returns the tube point for a distance and an angle offset, in that argument order. The
        /// list comes back with the components reversed, as (z y x). Without a tube the result is
        /// null.
        /// </summary>
        private object LISPTubeXYZ(LispEngine L, Cons args)
        {
            if (this.tube == null)
            {
                return null;
            }
            double degOffset = 0.0;
            double distOffset = 0.0;
            L.GetNumberArg(ref args, ref distOffset);
            L.GetNumberArg(ref args, ref degOffset);
            L.CheckArgSentinel(args);
            // GetPointOnTube takes the angle first, so the two parsed values are passed in the
            // opposite order to how they were read.
            Point3d p = this.tube.GetPointOnTube(degOffset, distOffset);
	    
            return LispEngine.ArrayToList(new List<object>() { p.z, p.y, p.x });
        }

        /// <summary>
        /// Reads three points (stored as p2, p1, p0 in that order) and a resolution, then flattens
        /// the arc through them into line points. The points are shifted by the zero point before
        /// HMZ runs. Arguments are parsed before the cut-order check, so malformed arguments are
        /// reported even when there is no cut order.
        /// </summary>
        private object LISPHMZArc(LispEngine L, Cons args) 
        {
            Point2d p2 = GetPointArg(L, ref args, false, true);
            Point2d p1 = GetPointArg(L, ref args, false, true);
            Point2d p0 = GetPointArg(L, ref args, false, true);
            double ARES = GetDouble(L, ref args);
            L.CheckArgSentinel(args);

            if (this.cutorder == null)
            {
                return null;
            }

            // The resolution controls how finely the arc is split into points; a flattened result
            // with no nodes returns null.
            Poly2d arc_flat = Arc2d.Create3p(p2, p1, p0).Flatten(ARES);

            double zs_x = this.cutorder.ZeroPoint.x;
            double zs_y = this.cutorder.ZeroPoint.y;
            List<Point2d> pts = new List<Point2d>();

            for (int i = 0; i < arc_flat.NodeCount; i++)
            {
                pts.Add(new Point2d(arc_flat[i].x + zs_x, arc_flat[i].y + zs_y));
            }
            if (pts.Count > 0)
            {
                return this.HMZ(pts, zs_x, zs_y);
            }
            return null;
        }

        /// <summary>
        /// Takes any number of points until the arguments run out, shifts each by the cut order
        /// zero point and passes them to HMZ. It returns null when there is no cut order or no
        /// points were given.
        /// </summary>
        private object LISPHMZ(LispEngine L, Cons args)
        {

            // The cut order check comes first here, so without a cut order the arguments are never
            // parsed or checked.
            if (this.cutorder == null)
            {
                return null;
            }
            double zs_x = this.cutorder.ZeroPoint.x;
            double zs_y = this.cutorder.ZeroPoint.y;
            List<Point2d> pts = new List<Point2d>();
            while (args != null)
            {
                Point2d p = GetPointArg(L, ref args, false, true);
                p.x += zs_x;
                p.y += zs_y;
                pts.Add(p);
            }

            if (pts.Count > 0)
            {
                return this.HMZ(pts, zs_x,zs_y);
            }
            return null;
        }


        public List<SimNode> SimNodes = new List<SimNode>();

        private TextBox textout;
        private ProcessSettings procSet;
        private Machine2 mac;
        private Material2 mat;
        public string GeneratedOutFile;
        private EntityTube tube;
        /// <summary>
        /// Left at 0.0 when the engine is built without a tube.
        /// </summary>
        private double tube_cntr_length;
        private EntityCutOrder cutorder;
        /// <summary>
        /// Filled in the constructor from a traversal of all drawing entities.
        /// </summary>
        private List<EntityHeightfield> HeightFields = new List<EntityHeightfield>();
        public bool IsInitialized = false;
        private Bitmap prepImage;
        /// <summary>
        /// Null until LISPCMeshInit succeeds, and reset to null at the start of every init call.
        /// </summary>
        SampleInterpolator2d compensationMesh;

        int numtools = 0;
        /// <summary>
        /// Static, so the value is shared by all engine instances and outlives any one of them.
        /// </summary>
        public static bool TVLWarning = false;
        public static double TVLWarningFeed;
        Stopwatch swtimer = new Stopwatch();

        int lastmode = -1;
        int toolsetcnt = 1;
        string lasttoolset = A.TVr.RDr(A.TVr.DYv);
        string lastwpart = A.TVr.RDr(A.TVr.DYw);
    }

}
