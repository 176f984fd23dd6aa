/*
 * Receives drawing calls from a PostScript interpreter through the Device base class and turns
 * them into CAD entities added to one root block. DrawPath and FillPath both turn a PSN path into
 * a GDI+ GraphicsPath and then into a Region2d of polylines. They scale that region from device
 * units back to millimetres and add polylines with a line weight, or one solid hatch. Each call
 * widens RenderExtents. DefaultMatrix and DefaultClip define a device space of 1/100 mm per unit.
 * Colours are stored as negated packed RGB values, and PageDone ends a page by throwing Quit.
 */
using FillMode = System.Drawing.Drawing2D.FillMode;
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using PSN;
using DALVEREX.Genamo;
using System.Drawing.Text;
using DALVEREX.DORROTRA.CAD;
using Turtle;

namespace DALVEREX.DORROTRA.DataExchange
{
    internal class DORROTRAPostScriptDevice : Device
    {
        private Drawing target;
        private LinkListNode<BlockDefinition> rootblock;
        /// <summary>
        /// Grows with the extents of every drawn and filled region, measured after the
        /// 1/unitMultiplier scaling, so it is in the same units as the added entities.
        /// </summary>
        public Extents2d RenderExtents;
        /// <summary>
        /// Line weight lookups keyed by width in millimetres; FindLineWeight stops adding entries
        /// at 1000 so many distinct widths cannot grow it without bound.
        /// </summary>
        private Dictionary<double, LineWeightID> CachedLineWeights =new Dictionary<double, LineWeightID>();
        /// <summary>
        /// Device units per millimetre: DefaultMatrix multiplies by it and every region is divided
        /// by it before use. Example: 72 pt is 25.4 mm, which is 2540 device units, and 25.4 again
        /// after the 1/100 scale.
        /// </summary>
        private double unitMultiplier = 100.0;
        Matrix idmat = new Matrix();
        public DORROTRAPostScriptDevice(Drawing target,LinkListNode<BlockDefinition> rootblock)
        {
            RenderExtents = new Extents2d();
            this.rootblock = rootblock;
            this.target = target;
        }

        /// <summary>
        /// Converts a width in points to millimetres (1 pt = 25.4/72, about 0.3528 mm) and maps it
        /// with LineWeight.LineWeightIDFromWidth; for example, 2 pt gives about 0.706 mm.
        /// </summary>
        LineWeightID FindLineWeight(double lwt)
        {
            lwt *= 0.35277777;
            LineWeightID lwid;
            if (CachedLineWeights.TryGetValue(lwt, out lwid))
            {
                return lwid;
            }
            lwid = LineWeight.LineWeightIDFromWidth(lwt);
            // Past 1000 cached widths the result is still returned, just not stored.
            if (CachedLineWeights.Count < 1000)
            {
                CachedLineWeights[lwt] = lwid;
            }
            return lwid;
        }

        Region2d GraphicsPathToRegion(GraphicsPath gpath)
        {
            //Since .NET doesn't provide a way to covert the output from GraphicsPath to
            //another but identical path-like format we have to split curves into little bits.
            return GraphicsPathToRegion2(gpath);
        }

        Region2d GraphicsPathToRegion2(GraphicsPath gpath)
        {
            // The GDI+ path is first turned into a GFXPath whose items are walked in order. The
            // current point is tracked in c_x and c_y because every segment item carries only its
            // end point.
            GFXPath iqpath = Turtle.PainterGDIPlus.GetGFXPath(gpath);
            double c_x = 0.0;
            double c_y = 0.0;
            Region2d resreg = new Region2d();
            Poly2d cpoly = new Poly2d();
            foreach(var vec in iqpath.PathPoints)
            {
                if(vec is GFXPathBezierTo)
                {
                    var iqvec = (GFXPathBezierTo)vec;
                    Bezier2d iqbez = new Bezier2d(c_x, c_y, 
                        iqvec.X1, iqvec.Y1, iqvec.X2, iqvec.Y2, iqvec.X, iqvec.Y);
                    // Cubic Béziers are approximated by arcs within tolerance 0.05 device units,
                    // which is 0.0005 mm once the region is scaled by 1/unitMultiplier.
                    cpoly.Add(iqbez.ArcFitNew(0.05, null),false);
                }
                else if(vec is GFXPathArcTo)
                {
                    var iqvec = (GFXPathArcTo)vec;
                    cpoly.Add(new Arc2d(c_x,c_y, iqvec.X, iqvec.Y, iqvec.Bulge));
                }
                else if(vec is GFXPathLineTo)
                {
                    cpoly.Add(vec.X, vec.Y);
                }
                else if(vec is GFXPathCloseSubPath)
                {
                    cpoly.Closed = true;
                }
                else
                {
                    // Any other item starts a new subpath at its point. The previous polyline is
                    // kept only if it has at least two nodes, so a lone move-to adds nothing.
                    if(cpoly.NodeCount > 1)
                    {
                        resreg.Add(cpoly);                        
                    }
                    cpoly = new Poly2d();
                    cpoly.Add(vec.X, vec.Y);
                }
                c_x = vec.X;
                c_y = vec.Y;
            }
            // Flush the last subpath, since no later item starts a new one.
            if(cpoly.NodeCount > 1)
            {
                resreg.Add(cpoly);
            }
            return resreg;
        }

        int ColorToNegRGB(Color c)
        {
            // A colour within 0.1 of RGBGradientTop is darkened when that colour is light and
            // lightened otherwise. The distance is Euclidean, with each channel scaled to 0–1.
            // Example: with 255,255,255 and a colour of 250,250,250 the distance is about 0.034,
            // so the colour is darkened.
            int rgbGradTop = CoreAPI.SystemVariables.RGBGradientTop;
            double r0 = ((rgbGradTop >> 16) & 0xFF) / 255.0;
            double g0 = ((rgbGradTop >> 8) & 0xFF) / 255.0;
            double b0 = ((rgbGradTop >> 0) & 0xFF) / 255.0;
            double r = c.R / 255.0;
            double g = c.G / 255.0;
            double b = c.B / 255.0;
            double rd = r0 - r;
            double gd = g0 - g;
            double bd = b0 - b;
            double eps = 0.1;
            if (Math.Sqrt(rd * rd + gd * gd + bd * bd) < eps)
            {
                if (ColorUtil.IsLightColor(rgbGradTop))
                {
                    c = System.Windows.Forms.ControlPaint.Dark(c);
                }
                else
                {
                    c = System.Windows.Forms.ControlPaint.Light(c);
                }
            }
            // Packs the colour as R<<16 | G<<8 | B and negates it: red 255,0,0 becomes -16711680,
            // and pure black yields 0.
            return -(c.R << 16 | (c.G << 8) | c.B);
        }

        public override void DrawPath(PSN.Path path, Color color, double lwt, Matrix2d transform)
        {
            GraphicsPath gpath = path.ToGraphicsPath();
            Region2d reg = GraphicsPathToRegion(gpath);
            // Region coordinates are in device units; dividing by unitMultiplier brings them to
            // millimetres before entities or extents see them.
            reg.Scale(1.0 / unitMultiplier);
            for(int i=0;i<reg.Count;i++)
            {
                EntityPoly epoly = new EntityPoly(reg[i]);                
                // lwt is in user space: the CTM's scale over the default matrix's gives points.
                epoly.LineWeightID = FindLineWeight(lwt * Math.Sqrt(Math.Abs(transform.Determinant)) / DefaultMatrix.m00);
                epoly.Color = ColorToNegRGB(color);
                CoreAPI.AddEntity(rootblock,epoly);
            }
            

            RenderExtents.Append(reg.Extents);
        }

        public override void FillPath(PSN.Path path, Color color, FillMode fillmode)
        {
            GraphicsPath gpath = path.ToGraphicsPath();
            Region2d reg = GraphicsPathToRegion(gpath);
            reg.Scale(1.0 / unitMultiplier);
            // Extents grow even when the region is empty; a hatch is only created when there is at
            // least one boundary.
            RenderExtents.Append(reg.Extents);
            if(reg.Count > 0)
            {
                // One solid hatch is built from all of the region's polylines together rather than
                // one per polyline.
                EntityHatch ehatch = new EntityHatch(reg, DALVEREX.DORROTRA.CAD.HatchStyle.Solid, 0.0, 1.0,reg[0].Start);
                ehatch.Color = ColorToNegRGB(color);
                CoreAPI.AddEntity(rootblock, ehatch);
            }
        }

        public override Matrix2d DefaultMatrix
        {
            get 
            {
                //1pt is .352777777 mm (1/72 * 25.4 = 0.352777777)

                //In mm we need as much precision as 1/100 th of a millimeter, meaning we loose quite a bit
                //of precision when working with fonts with that much magnification.
                
                //By adding minor scaling we can fix this.
                return Matrix2d.CreateScaling(0.352777777 * unitMultiplier,0.352777777 * unitMultiplier);
            }
        }
        public override void  DefaultClip(out double x1, out double y1, out double x2, out double y2)
        {
            // The default clip is an A4 page, 210 by 297 mm, in device units.
            x1 = 0.0;
            y1 = 0.0;
            // Example: with unitMultiplier 100 the clip runs to 21000 by 29700 units.
            x2 = 210.0 * unitMultiplier;
            y2 = 297.0 * unitMultiplier;
        }

        public override void Message(string txt)
        {
            CoreAPI.EchoLine(txt);
        }

        /// <summary>
        /// Never returns normally: each completed page raises Quit, so the calling code has to
        /// treat that exception as the end of rendering.
        /// </summary>
        public override void PageDone()
        {
            throw new Quit( ad.ajm.qdv());
        }


        public override void  Clear()
        {
            
            
        }


        public override void DrawImage(Image img, Point2d pos, Point2d xaxis, Point2d yaxis)
        {
        }
    }
}
