/*
 * Lays text along a polyline as one text entity per character, tracking positions as polyline
 * parameters. caretpos is where the next character goes, basepar is where the text is anchored,
 * and the text list holds each character's parameter with its entity node in typing order. After
 * every add, delete or font change, CalculateAlignment spreads the stored parameters by horizontal
 * justification and re-evaluates each character's point and angle on the polyline. It then moves
 * the caret past the last character. Spaces get entities that are never added to the drawing, so
 * they take up room without being drawn.
 */
using System.Collections.Generic;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using Turtle;

namespace DALVEREX.DORROTRA.SignMaker.FontTracer
{
    public class CurvedTextWriter
    {
        /// <summary>
        /// Stays -1 until SetHeight is called, and widths are measured with this value.
        /// </summary>
        private double height = -1;
        private string fontname;
        private Drawing drw;
        private Poly2d basepoly;
        private double caretpos;
        private double polylength;
        private double basepar;
        private TextJustify justify; //Vertical Justification.
        private TextJustify hjustify; //Horizontal Justification

        /// <summary>
        /// First is the character's current parameter on basepoly and is rewritten on each
        /// realignment. Second is its entity node.
        /// </summary>
        private List<Pair<double, LinkListNode<Entity>>> text = new List<Pair<double, LinkListNode<Entity>>>();

        /// <summary>
        /// Holds only nodes actually added to the drawing; spaces are never included.
        /// </summary>
        public List<LinkListNode<Entity>> CreatedEntities = new List<LinkListNode<Entity>>();

        public CurvedTextWriter(Drawing drw, Poly2d basepoly, Point2d startat)
        {
            this.drw = drw;
            this.basepoly = basepoly;
            this.polylength = basepoly.Length;
            // Both the caret and the anchor start at the parameter of the given point.
            this.caretpos = basepoly.Param(startat);
            basepar = caretpos;
            fontname = null;
        }

        public void SetHeight(double height)
        {
            this.height = height;
        }

        /// <summary>
        /// Realigns at once so that existing characters pick up the new font and justification.
        /// </summary>
        public void SetFont(string fontid, TextJustify justify = TextJustify.Left, TextJustify hjustify = TextJustify.Left)
        {
            this.fontname = fontid;
            this.justify = justify;
            this.hjustify = hjustify;
            CalculateAlignment();
        }

        internal void AddChar(char ch)
        {
            AddGraphicalChar(ch);
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
        }

        /// <summary>
        /// Removes the last character. Because spaces were never added to the drawing, only
        /// non-space entities are erased before the node leaves CreatedEntities.
        /// </summary>
        internal void DelChar()
        {
            if (text.Count == 0)
                return;

            Pair<double, LinkListNode<Entity>> last = text[text.Count - 1];
            double charpos = last.First;
            LinkListNode<Entity> lle = last.Second;

            if (lle != null)
            {
                if ((lle.Data as EntityText).Text != " ") // a space is not in the drawing
                    drw.EraseEntity(lle);

                CreatedEntities.Remove(lle);
            }

            text.RemoveAt(text.Count - 1);
            CalculateAlignment();
            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
        }

        private void AddGraphicalChar(char ch)
        {
            double angle;
            Point2d pt;
            CharAnglePointAtPar(caretpos, ch, out angle, out pt);
            AddCharInternal(ch, angle, pt);
        }

        /// <summary>
        /// The position is taken at par, but the angle at the character's middle. For example, a
        /// width of 10 on a polyline of length 200 samples the angle at par + 0.025, which treats
        /// the parameter as a fraction of the length.
        /// </summary>
        private void CharAnglePointAtPar(double par, char ch, out double angle, out Point2d pt)
        {
            double cmid = CharMid(ch);
            double charmidpar = par + cmid / polylength;

            pt = FindPoint(par);

			angle = FindAngle(charmidpar);
        }

		private double CharMid(char ch)
		{
			return DX(ch) * 0.5;
		}

        private double FindAngle(double param)
        {
            double angle;
            basepoly.Eval(param, out angle);
            return angle;
        }

        private Point2d FindPoint(double param)
        {
            return basepoly.Eval(param);
        }

        private EntityText AddCharInternal(char ch, double angle, Point2d pt)
        {
            EntityText t = null;
            LinkListNode<Entity> lle = null;
            // XJustify is always Left here, because horizontal justification is done by moving
            // parameters in CalculateAlignment.
            t = new EntityText(fontname, ch.ToString(), pt, angle, height);
            t.YJustify = justify;
            t.XJustify = TextJustify.Left;

            // Spaces get a detached node so that they still occupy a slot in text.
            if (ch != ' ') {
                lle = drw.AddEntity(t);
                CreatedEntities.Add(lle);
            }
            else {
                lle = new LinkListNode<Entity>();
                lle.Data = t;
            }

            text.Add(new Pair<double, LinkListNode<Entity>>(caretpos, lle));
            CalculateAlignment();

            return t;
        }

        /// <summary>
        /// Maps the span of stored parameters onto a range anchored at basepar. For Left, the range
        /// starts at basepar. For Right with characters at 0.10 and 0.15 and basepar 0.5, the span
        /// 0.05 maps to 0.45..0.50, and each is then moved back by the last character's width /
        /// polylength so that the text ends at basepar. Center uses half of each shift.
        /// </summary>
        private void CalculateAlignment()
        {
            double minpos = double.MaxValue;
            double maxpos = double.MinValue;

            foreach (Pair<double, LinkListNode<Entity>> p in text)
            {
                if (p.First < minpos)
                    minpos = p.First;

                if (p.First > maxpos)
                    maxpos = p.First;
            }

            double sizepar = maxpos - minpos;
            double minpospar = basepar;
            double maxpospar = basepar + sizepar;
            double rsideoffset = 0;

            if (hjustify == TextJustify.Center)
            {
                minpospar = basepar - sizepar * 0.5;
                maxpospar = basepar + sizepar * 0.5;

                if (text.Count > 0)
                {
                    EntityText t = text[text.Count - 1].Second.Data as EntityText;
                    rsideoffset = DX(t.Text[0], t.Height) * 0.5 / polylength;
                }
            }
            else if (hjustify == TextJustify.Right)
            {
                minpospar = basepar - sizepar;
                maxpospar = basepar;

                if (text.Count > 0)
                {
                    EntityText t = text[text.Count - 1].Second.Data as EntityText;
                    rsideoffset = DX(t.Text[0], t.Height) / polylength;
                }
            }

            for (int ix = 0; ix < text.Count; ix++)
            {
                Pair<double, LinkListNode<Entity>> p = text[ix];

                // With zero span (one character, or all at one parameter), every character goes to
                // basepar.
                double newpar = (sizepar == 0) ? basepar : Calc.Map(p.First, minpos, maxpos, minpospar, maxpospar);
                newpar -= rsideoffset;

                char ch = (p.Second.Data as EntityText).Text[0];

                double charpointangle;
                Point2d charpt;
                CharAnglePointAtPar(newpar, ch, out charpointangle, out charpt);

                (p.Second.Data as EntityText).Angle = charpointangle;
                (p.Second.Data as EntityText).Pos = charpt;
                (p.Second.Data as EntityText).Uncache();
                p.First = newpar;
            }

            if (text.Count > 0)
                caretpos = text[text.Count - 1].First + (text[text.Count - 1].Second.Data as EntityText).DX / polylength;
            else
                caretpos = basepar;

            CoreAPI.Redraw();
        }

        /// <summary>
        /// Measures the character width with a GDI+ painter using the current font and height; the
        /// overload below takes an explicit height.
        /// </summary>
        private double DX(char ch)
        {
            using (PainterGDIPlus painter = new PainterGDIPlus(true)) {
                double dx, dy;
                painter.Font = fontname;
                painter.GetTextSize(ch.ToString(), height, out dx, out dy);
                return dx;
            }
        }

        private double DX(char ch, double th)
        {
            using (PainterGDIPlus painter = new PainterGDIPlus(true))
            {
                double dx, dy;
                painter.Font = fontname;
                painter.GetTextSize(ch.ToString(), th, out dx, out dy);
                return dx;
            }
        }

        /// <summary>
        /// Draws the caret as a segment one text height long across the path, with short ticks of
        /// 0.2 × height along the path at both ends. It is shifted back by half or all of the
        /// height for Center or Right vertical justification.
        /// </summary>
        internal void DrawCaret(XORDrawer s)
        {
            double angle = FindAngle(caretpos);
            double parallel = angle + Calc.D2R(90);
            double texth = this.height * 0.2;

            Point2d cursorpos = FindPoint(caretpos);

            if (justify == TextJustify.Center)
                cursorpos = cursorpos.Polar(parallel, -height * 0.5);
            else if (justify == TextJustify.Right)
                cursorpos = cursorpos.Polar(parallel, -height);

            Point2d hior1 = cursorpos.Polar(parallel, height);
            Point2d ver11 = cursorpos.Polar(angle, -texth / 2);
            Point2d ver12 = ver11.Polar(angle, texth);

            Point2d midpt = ver11.Polar(parallel, height);
            Point2d ver22 = midpt.Polar(angle, texth);
            s.SetPen(false, 2, 65280, true);
            s.DrawWorldLine(cursorpos, hior1);
            s.DrawWorldLine(ver11, ver12);
            s.DrawWorldLine(midpt, ver22);
        }

        internal Point2d GetCursorPos()
        {
            return FindPoint(caretpos);
        }

        /// <summary>
        /// Moves to a new line by shifting a copy of the path down by 1.33 × height in world Y.
        /// Entities already drawn stay in the drawing and in CreatedEntities, but are no longer
        /// realigned.
        /// </summary>
        internal void Newline()
        {
            basepoly = new Poly2d(basepoly);
            basepoly.Translate(new Vector2d(0, -height * 1.33));
            caretpos = basepar;
            text.Clear();
        }
    }
}
