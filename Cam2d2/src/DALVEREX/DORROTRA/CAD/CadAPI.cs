using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.IO;

using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
    /// <summary>
    /// Entry points that wrap geometry in entities and add them to a drawing. Overloads without a
    /// drawing use the current drawing, and overloads without layer, line type or weight pass null
    /// and LineWeightID.Undefined.
    /// </summary>
    public static class CadAPI
    {
        #region Poly Commands
        public static LinkListNode<Entity> AddPoly(Drawing drw, Poly2d poly, int color, LinkListNode<Layer> layer, LinkListNode<LineType> ltype, LineWeightID lwt)
        {
            return CoreAPI.AddEntity(drw, new EntityPoly(poly), color, layer, ltype, lwt);
        }
        public static LinkListNode<Entity> AddBezier(Drawing drw, Bezier2d b, int color)
        {
            // Unlike the other overloads, color is the only attribute that can be set here.
            return CoreAPI.AddEntity(drw, new EntityBezierCubic(b), color, null, null, LineWeightID.Undefined);
        }

        public static LinkListNode<Entity> AddPoly(Poly2d poly, int color, LinkListNode<Layer> layer, LinkListNode<LineType> ltype, LineWeightID lwt)
        {
            // This overload fetches the drawing through GetDrawingOrExcept, while the other short
            // overloads read CurrentDrawing directly.
            return CoreAPI.AddEntity(CoreAPI.GetDrawingOrExcept(), new EntityPoly(poly), color, layer, ltype, lwt);
        }
        public static LinkListNode<Entity> AddPoly(Poly2d poly, int color)
        {
            return AddPoly(poly, color, null, null, LineWeightID.Undefined);
        }
        public static LinkListNode<Entity> AddPoly(Poly3d poly, int color)
        {
            // Z is dropped and only x and y are kept.
            Poly2d n = new Poly2d();
            foreach (Point3d p in poly.Points)
            {
                n.Add(new Point2d(p.x, p.y));
            }
            // TryClose is applied to the source 3D poly, which changes the caller's object; only
            // its resulting Closed flag is carried over to the 2D copy.
            poly.TryClose(1e-06);
            if (poly.Closed)
            {
                n.Closed = true;
            }
            return AddPoly(n, color, null, null, LineWeightID.Undefined);
        }
        public static LinkListNode<Entity> AddExtents(Extents2d bb, int color)
        {
            Poly2d poly = bb.ToPoly();
            return AddPoly(poly, color, null, null, LineWeightID.Undefined);
        }
        /// <summary>
        /// Every boundary of the region becomes its own outline entity, returned in the same order
        /// as reg.Polys; an empty region gives an empty list.
        /// </summary>
        public static List<LinkListNode<Entity>> AddRegion(Region2d reg, int color)
        {
            List<LinkListNode<Entity>> lst = new List<LinkListNode<Entity>>();
            foreach (Poly2d pl in reg.Polys)
            {
                lst.Add(AddPoly(pl, color));
            }
            return lst;
        }
        #endregion

        #region Text Commands
        public static LinkListNode<Entity> AddText(string txt, Point2d pt, double h, int color)
        {
            // The font is always Simplex at rotation 0, whatever CADVariables.CurrentFontText
            // holds.
            EntityText et = new EntityText("Simplex", txt, pt, 0, h);
            et.Color = color;
            return CoreAPI.CurrentDrawing.AddEntity(et);
        }
        public static LinkListNode<Entity> AddText(string txt, Point2d pt, double h)
        {
            // Colour 258 (not set) takes the drawing's current colour.
            return AddText(txt, pt, h, CadColor.CurrentColor);
        }
        #endregion

        #region Smart Poly and SmartAddPoly Commands
        public static LinkListNode<Entity> AddSolidPoly(Poly2d pl, int color)
        {
            // Spacing and angle are passed as 0 and the origin is (0,0); for a solid fill these
            // have no visible effect.
            EntityHatch h = new EntityHatch(pl, HatchStyle.Solid, 0, 0, new Point2d(0, 0));
            h.Color = color;
            return CoreAPI.CurrentDrawing.AddEntity(h);
        }
        public static LinkListNode<Entity> AddSolidRegion(Region2d r, int color)
        {
            EntityHatch h = new EntityHatch(r, HatchStyle.Solid, 0, 0, new Point2d(0, 0));
            h.Color = color;
            return CoreAPI.CurrentDrawing.AddEntity(h);
        }
        public static LinkListNode<Entity> AddTextureRegion(Region2d r, Texture tex)
        {
            EntityHatch h = new EntityHatch(r, tex);
            return CoreAPI.CurrentDrawing.AddEntity(h);
        }
        #endregion

        #region Line Commands
        /// <summary>
        /// This is the main AddLine command.
        /// </summary>
        /// <param name="drw">Drawing to add entity to</param>
        /// <param name="line">Line to be added</param>
        /// <param name="color">Entity Color</param>
        /// <param name="layer">Entity Layer</param>
        /// <param name="ltype">Entity Linetype</param>
        /// <param name="lwt">Entity Lineweight</param>
        /// <returns>Node that has been added</returns>
        public static LinkListNode<Entity> AddLine(Drawing drw, Line2d line, int color, LinkListNode<Layer> layer, LinkListNode<LineType> ltype, LineWeightID lwt)
        {
            return CoreAPI.AddEntity(drw, new EntityLine(line), color, layer, ltype, lwt);
        }
        public static LinkListNode<Entity> AddLine(Line2d line, int color, LinkListNode<Layer> layer, LinkListNode<LineType> ltype, LineWeightID lwt)
        {
            return AddLine(CoreAPI.CurrentDrawing, line, color, layer, ltype, lwt);
        }
        public static LinkListNode<Entity> AddLine(Line2d line, int color)
        {
            return AddLine(line, color, null, null, LineWeightID.Undefined);
        }


        /// <summary>
        /// Adds the shaft line and a filled triangular head at the line's end. s is the head length
        /// along the shaft. The sides are s / cos(11.5°) long, so each corner lies exactly s back
        /// from the tip; for s = 2, hyplen ≈ 2.041.
        /// </summary>
        public static List<LinkListNode<Entity>> AddArrow(Line2d line, double s, int color)
        {
            double arrowdeg = 0.2007128639793479; // 11.5 degrees
            double hyplen = s / Math.Cos(arrowdeg);
            Poly2d pl = new Poly2d();
            Point2d pt0 = line.End;
            // The angle from End toward Start points the head back along the shaft; adding and
            // subtracting the half-angle gives a 23° tip.
            Point2d pt1 = pt0.Polar(line.End.Angle(line.Start) + arrowdeg, hyplen);
            Point2d pt2 = pt0.Polar(line.End.Angle(line.Start) - arrowdeg, hyplen);

            pl.Add(pt1);
            pl.Add(pt2);
            pl.Add(line.End);
            pl.Closed = true;

            List<LinkListNode<Entity>> vals = new List<LinkListNode<Entity>>();
            // Both entities go to the current drawing. The line is added first, so the head is
            // drawn over it.
            vals.Add(AddLine(line, color));
            vals.Add(AddSolidPoly(pl, color));

            return vals;
        }

        public static LinkListNode<Entity> AddLine(Point3d p1, Point3d p2, int color)
        {
            return AddLine(new Line2d(p1.x, p1.y, p2.x, p2.y), color, null, null, LineWeightID.Undefined);
        }
        public static LinkListNode<Entity> AddLine(Point2d p1, Point2d p2, int color)
        {
            return AddLine(new Line2d(p1, p2), color, null, null, LineWeightID.Undefined);
        }
        #endregion
        #region Arc Commands
        public static LinkListNode<Entity> AddArc(Drawing drw, Arc2d arc, int color, LinkListNode<Layer> layer, LinkListNode<LineType> ltype, LineWeightID lwt)
        {
            return CoreAPI.AddEntity(drw, new EntityArc(arc), color, layer, ltype, lwt);
        }
        public static LinkListNode<Entity> AddArc(Arc2d arc, int color, LinkListNode<Layer> layer, LinkListNode<LineType> ltype, LineWeightID lwt)
        {
            return AddArc(CoreAPI.CurrentDrawing, arc, color, layer, ltype, lwt);
        }
        public static LinkListNode<Entity> AddArc(Arc2d arc, int color)
        {
            return AddArc(arc, color, null, null, LineWeightID.Undefined);
        }
        #endregion
        #region Circle Commands
        /// <summary>
        /// This is the main Circle command.
        /// </summary>
        /// <param name="drw">Drawing to add entity to</param>
        /// <param name="circle">Circle being added</param>
        /// <param name="color">Entity Color</param>
        /// <param name="layer">Entity Layer</param>
        /// <param name="ltype">Entity LineType</param>
        /// <param name="lwt">Entity Lineweight</param>
        /// <returns>Entity Node</returns>
        public static LinkListNode<Entity> AddCircle(Drawing drw, Circle2d circle, int color, LinkListNode<Layer> layer, LinkListNode<LineType> ltype, LineWeightID lwt)
        {
            return CoreAPI.AddEntity(drw, new EntityCircle(circle), color, layer, ltype, lwt);
        }
        /// <summary>
        /// AddCircle Command 2
        /// </summary>
        /// <param name="circle">Circle being added</param>
        /// <param name="color">Entity Color</param>
        /// <param name="layer">Entity Layer</param>
        /// <param name="ltype">Entity LineType</param>
        /// <param name="lwt">Entity Lineweight</param>
        /// <returns>Entity Node</returns>
        public static LinkListNode<Entity> AddCircle(Circle2d circle, int color, LinkListNode<Layer> layer, LinkListNode<LineType> ltype, LineWeightID lwt)
        {
            return AddCircle(CoreAPI.CurrentDrawing, circle, color, layer, ltype, lwt);
        }
        public static LinkListNode<Entity> AddCircle(Circle2d circle, int color)
        {
            return AddCircle(circle, color, null, null, LineWeightID.Undefined);
        }
        #endregion
        #region Point Commands
        /// <summary>
        /// This is the main AddPoint command.
        /// </summary>
        /// <param name="drw">Drawing to add entity to</param>
        /// <param name="pt">Point to add</param>
        /// <param name="color">Entity color</param>
        /// <param name="layer">Entity layer</param>
        /// <param name="ltype">Entity line type</param>
        /// <param name="lwt">Entity line weight</param>
        /// <returns>Entity Node</returns>
        public static LinkListNode<Entity> AddPoint(Drawing drw, Point2d pt, int color, LinkListNode<Layer> layer, LinkListNode<LineType> ltype, LineWeightID lwt)
        {
            return CoreAPI.AddEntity(drw, new EntityPoint(pt.x, pt.y), color, layer, ltype, lwt);
        }
        /// <summary>
        /// Add Point Command 2
        /// </summary>
        /// <param name="pt">Point to add</param>
        /// <param name="color">Entity color</param>
        /// <param name="layer">Entity layer</param>
        /// <param name="ltype">Entity line type</param>
        /// <param name="lwt">Entity line weight</param>
        /// <returns>Entity node for point</returns>
        public static LinkListNode<Entity> AddPoint(Point2d pt, int color, LinkListNode<Layer> layer, LinkListNode<LineType> ltype, LineWeightID lwt)
        {
            return AddPoint(CoreAPI.CurrentDrawing, pt, color, layer, ltype, lwt);
        }
        public static LinkListNode<Entity> AddPoint(Point2d pt, int color)
        {
            return AddPoint(pt, color, null, null, LineWeightID.Undefined);
        }
        public static LinkListNode<Entity> AddPoint(Point3d pt, int color)
        {
            return AddPoint(new Point2d(pt.x, pt.y), color, null, null, LineWeightID.Undefined);
        }
        #endregion

        /// <summary>
        /// A slightly "smarter" version of AddPoly.  This version looks at num pts, opened or closed
        /// and adds bluffs.  Created for use with polys coming from FilePoint.
        /// </summary>
        /// <param name="drw">drawing</param>
        /// <param name="poly">poly being added</param>
        /// <param name="color">entity color</param>
        /// <param name="layer">entity layer</param>
        /// <param name="ltype">entity linetype</param>
        /// <param name="lwt">entity lineweight</param>
        /// <returns></returns>
        public static LinkListNode<Entity> SmartAddPoly(Drawing drw, Poly2d poly, int color, LinkListNode<Layer> layer, LinkListNode<LineType> ltype, LineWeightID lwt)
        {
            // An empty poly adds nothing and returns null, so callers must check the result.
            if (poly.NodeCount == 0)
                return null;
            Entity e;
            // A single open segment becomes a line, or an arc if it has a bulge, rather than a
            // one-segment polyline.
            if (poly.NodeCount == 2 && poly.Open)
            {
                Arc2d r = poly.Arc(0);
                if (r.Linear)
                    e = new EntityLine(new Line2d(r.Start, r.End));
                else
                    e = new EntityArc(r);
            }
            else if (poly.NodeCount == 1)
            {
                // One node becomes a point entity.
                e = new EntityPoint(poly[0].x, poly[0].y);
            }
            else
            {
                Circle2d c;
                // A closed poly is only stored as a circle when IsCircular accepts it at the
                // 0.999999 tolerance; otherwise the polyline is kept as given.
                if (poly.Closed && poly.IsCircular(out c, 0.999999))
                    e = new EntityCircle(c);
                else
                    e = new EntityPoly(poly);
            }
            return CoreAPI.AddEntity(drw, e, color, layer, ltype, lwt);
        }
        /// <summary>
        /// Little bit smarter than AddPoly.
        /// </summary>
        /// <param name="poly"></param>
        /// <param name="color"></param>
        /// <param name="layer"></param>
        /// <param name="ltype"></param>
        /// <param name="lwt"></param>
        /// <returns></returns>
        public static LinkListNode<Entity> SmartAddPoly(Poly2d poly, int color, LinkListNode<Layer> layer, LinkListNode<LineType> ltype, LineWeightID lwt)
        {
            return SmartAddPoly(CoreAPI.CurrentDrawing, poly, color, layer, ltype, lwt);
        }
        /// <summary>
        /// Same as SmartAddPoly but without the drawing specified.  It uses CurrentDrawing, instead.
        /// </summary>
        /// <param name="poly"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        public static LinkListNode<Entity> SmartAddPoly(Poly2d poly, int color)
        {
            return SmartAddPoly(poly, color, null, null, LineWeightID.Undefined);
        }

        /// <summary>
        /// Controls variables that get saved to dorrotra.sys.bin file
        /// </summary>
        private static CADSystemVariables cadvars = new CADSystemVariables();
        /// <summary>
        /// Accessor to SystemVariables.  User sets CADSystemVariables.CADSystemVariables.Variable_expression_goes_here
        /// </summary>
        public static CADSystemVariables CADSystemVariables { get { return cadvars; } }
        /// <summary>
        /// Saves cadvar variables to the dorrotra.sys.bin xml file.  Only call this method from Core300.SaveSysFile()
        /// </summary>
        internal static void SaveSystemVariables()
        {
            // The data path is joined with the file name without adding a separator, so PathData
            // is expected to end with one.
            string file = CoreAPI.PathData + @"dorrotra.sys.bin.cad";
            XmlSerializer sr = new XmlSerializer(typeof(CADSystemVariables));
            // The file is created or overwritten; the writer is closed in finally even if
            // serialization fails.
            TextWriter tw = new StreamWriter(file);
            try
            {
                sr.Serialize(tw, cadvars);
            }
            finally
            {
                tw.Close();
            }

        }
        /// <summary>
        /// Loads cadvar variables from the dorrotra.sys.bin xml file.  Only caller this method from Core300
        /// </summary>
        internal static void LoadSystemVariables()
        {
            // If the file is missing, the defaults already in cadvars stay in place silently.
            string file = CoreAPI.PathData + @"dorrotra.sys.bin.cad";
            if (!File.Exists(file))
                return;
            try
            {
                XmlSerializer sr = new XmlSerializer(typeof(CADSystemVariables));
                TextReader tr = new StreamReader(file);
                // If the read fails, the user is told and the previous values are kept. The reader
                // is not closed when an exception is thrown.
                cadvars = sr.Deserialize(tr) as CADSystemVariables;
                tr.Close();
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("Could not correctly read dorrotra.sys.bin.cad, default will be used.");
            }
        }

        /// <summary>
        /// This gives the user access to the cadvariables object.
        /// User sets igCADApi.Variables.ExpressionForVariable_goes_here.
        /// This is a Drawing variable.
        /// </summary>
        public static CADVariables Variables
        {
            // Per-drawing settings. Returns null when no drawing is open, or when the
            // "CADVARIABLES" object is missing or of another type.
            get
            {
                Drawing drw = CoreAPI.CurrentDrawing;
                if (drw == null)
                    return null;
                VariableSpace vs = (drw.DrawingObjects.TryGetValue("CADVARIABLES", out object o) ? o : null) as VariableSpace;
                return vs as CADVariables;
            }
        }

        /// <summary>
        /// Returns the linespacing in model space when using the given font name for text with height = txthgt.
        /// </summary>
        /// <param name="txthgt"></param>
        /// <returns></returns>
        internal static double GetFontLineSpacing(string fontname, double txthgt)
        {
            // Only a measuring context is created here. It is always disposed, and only the line
            // spacing result is used.
            Turtle.PainterGDIPlus ctx = new Turtle.PainterGDIPlus(true);
            try
            {
                ctx.Font = fontname;
                double th, ls, f;
                bool b;
                ctx.GetFontDim(txthgt, out ls, out th, out f, out b);
                return ls;
            }
            finally
            {
                ctx.Dispose();
            }
        }

        /// <summary>
        /// A line or circle in the current drawing with the drawing's current settings.
        /// </summary>
        public static LinkListNode<Entity> AddLine(Line2d line)
        {
            return CoreAPI.AddEntity(CoreAPI.CurrentDrawing, new EntityLine(line));
        }

        public static LinkListNode<Entity> AddCircle(Circle2d circle)
        {
            return CoreAPI.AddEntity(CoreAPI.CurrentDrawing, new EntityCircle(circle));
        }
        // Hidden strings of the CAD commands' prompts (of the ad.ajm kind): empty here.
        public static string Str_BasePoint { get { return ""; } }
        public static string Str_SpaceString { get { return ""; } }
        public static string Str_EmptyString { get { return ""; } }

        /// <summary>
        /// A line, poly or point in the current drawing with the drawing's current settings.
        /// </summary>
        public static LinkListNode<Entity> AddLine(Point2d p1, Point2d p2)
        {
            return AddLine(new Line2d(p1, p2));
        }

        public static LinkListNode<Entity> AddPoly(Poly2d poly)
        {
            return CoreAPI.AddEntity(CoreAPI.CurrentDrawing, new EntityPoly(poly));
        }

        public static LinkListNode<Entity> AddPoint(Point2d pt)
        {
            return CoreAPI.AddEntity(CoreAPI.CurrentDrawing, new EntityPoint(pt.x, pt.y));
        }
    }

    [Serializable]
    public class CADSystemVariables
    {
        int maxhatch = 10000;
        /// <summary>
        /// The value is clamped, not rejected: 50 becomes 100 and 250000 becomes 100000. XML
        /// deserialization also goes through this setter, so clamping applies to loaded files too.
        /// </summary>
        public int MaxHatch { get { return maxhatch; } set { if (value < 100) maxhatch = 100; else if (value > 100000) maxhatch = 100000; else maxhatch = value; } }

        /// <summary>
        /// The pattern a hatch falls back to: the built-in one HatchPattern's thumbnails fall back to.
        /// </summary>
        public static string DefaultPatternName { get { return ad.ajm.rgy(); } }
    }
}
