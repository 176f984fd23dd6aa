/*
 * Defines entities drawn on a 2D panel. The abstract base holds colour, highlight colour, line
 * weight and selection flags, and declares drawing, extents and distance to a point. Its mouse and
 * drag hooks do nothing by default and report false. The polyline entity computes its bounding box
 * and drawing path once in the constructor and reuses them on every draw.
 */
using System;

using DALVEREX.Genamo;

using Turtle;

using DALVEREX.DORROTRA;

namespace Cam2d2 {
    public abstract class CADPanelEntity {
        public virtual int Col { get; set; } = Turtle.Painter.RGB(255, 255, 255);
        public virtual int ColHighlighted { get; set; } = 11579443;
        public virtual double LineWeight { get; set; } = 1;

        protected CADPanelEntity() { }

        public abstract void Draw(Painter p);

        public abstract Extents2d Extents {
            get;
        }

        public abstract double Distance(Point2d pt);

        public virtual Boolean MouseMove(Point2d pos, CADPanel panel) {
            return false;
        }

        public virtual void MouseDrag(Point2d cur, Point2d old) { return; }

        public virtual Boolean BeginDrag(Point2d pos, CADPanel panel) {
            return false;
        }

        public virtual void EndDrag() { return; }

        public virtual Boolean Selectable { get; set; }

        public virtual Boolean Selected { get; set; }

        public virtual Boolean Highlighted { get; set; }

        public virtual void DrawOverlay(Painter p, Point2d pos) { }
    }

    public class CADPanelPoly : CADPanelEntity {
        Poly2d pl;
        Extents2d bb;
        GFXPath path;

        public CADPanelPoly(Poly2d pl, int col, double lw) {
            this.pl = pl;

            // Extents and path are computed only here; Extents and Draw return these stored values
            // instead of recomputing them from pl.
            bb = pl.Extents;

            path = DirectDrawUtil.ToPath(pl);

            LineWeight = lw;
            Col = col;
        }

        public override Extents2d Extents
        {
            get {
                return bb;
            }
        }

        /// <summary>
        /// Measured against the polyline itself, not its cached bounding box.
        /// </summary>
        public override double Distance(Point2d pt) {
            return pl.Distance(pt);
        }

        public override void Draw(Painter p) {
            // Only Highlighted picks the colour; Selected has no effect on drawing here.
            p.Color = Highlighted ? ColHighlighted : Col;

            p.LineWidth = LineWeight;

            p.DrawPathT(path);
        }
    }
}
