/*
 * Runs an interactive viewport session for editing the connection vectors of one toolpath block.
 * It hides the normal toolpaths, rapids and contours and draws its own entities: the block's top
 * curve and optional bottom curve, a short blue line per connection with a hidden orange-red
 * companion, and the recalculated toolpath as gray segments joined by a blue polyline. A
 * ConnectForm drives the editing; it calls RecalcCons and RecalcLines after changes and receives
 * connection indices from viewport clicks. Closing the form ends the event, and Cleanup removes
 * the added entities and shows the hidden layers again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Eyeshot = devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

using DALVEREX.DORROTRA;
using devDept.Eyeshot.Control;
using Point = System.Drawing.Point;

namespace Cam2d2.Bev5xV2
{
    public class ConnectEvent : Event3d5x
    {
        /// <summary>
        /// Created in Startup; RecalcCons and RecalcLines read frm.IsClosed, so neither may run
        /// before Startup has set it.
        /// </summary>
        ConnectForm frm = null;
        EntityToolPath tp;
        /// <summary>
        /// Position i in Cons and Cons2 is connection i of the block, and this index is passed to
        /// and from the form. Cons2 holds companion lines that stay hidden until their connection
        /// is selected.
        /// </summary>
        List<Line> Cons = new List<Line>();
        List<Line> Cons2 = new List<Line>();

        /// <summary>
        /// Display segments from the latest recalculation, replaced on every RecalcLines call.
        /// </summary>
        List<Line> Lines = new List<devDept.Eyeshot.Entities.Line>();

        /// <summary>
        /// Highlighted world-space copies of the block curves; Bot stays null when the block has no
        /// bottom curve.
        /// </summary>
        Eyeshot.Entities.Entity Top = null;
        Eyeshot.Entities.Entity Bot = null;
        /// <summary>
        /// Polyline through the start points of Lines, rebuilt with them.
        /// </summary>
        Eyeshot.Entities.LinearPath lpdisp = null;

        public ConnectEvent(String Caption, EntityToolPath tp)
            : base(Caption)
        {
            this.tp = tp;
        }

        public override void DrawOverlayFull(Eyeshot.DrawSceneParams myParams)
        {
            // The point is cloned so that transforming it into world space does not move the
            // block's own curve start.
            Point3D pt = (Point3D)tp.GetBlock(null).TopCurve.StartPoint.Clone();
            pt.TransformBy(tp.Transformation);
            Vector3D vec = tp.GetBlock(null).TopCurve.StartTangent();
            vec.TransformBy(tp.Transformation);
            vp.DrawCross(vp.WorldToScreen(pt), 20);
            vp.DrawScreenArrow(pt, vec, Color.Yellow);
            // The plum start marker is drawn only for blocks that have a bottom curve.
            if (tp.GetBlock(null).BotCurve != null)
            {
                pt = (Point3D)tp.GetBlock(null).BotCurve.StartPoint.Clone();
                pt.TransformBy(tp.Transformation);
                vec = tp.GetBlock(null).BotCurve.StartTangent();
                vec.TransformBy(tp.Transformation);
                vp.DrawCross(vp.WorldToScreen(pt), 20);
                vp.DrawScreenArrow(pt, vec, Color.Plum);
            }
        }

        protected override void Startup()
        {
            frm = new ConnectForm(tp, this);
            frm.Owner = BevAPI.MainForm;
            frm.FormClosed += new FormClosedEventHandler(frm_FormClosed);
            // The form already exists here, because RecalcCons below reads its IsClosed state.
            BevAPI.ShowToolpaths(false);
            BevAPI.ShowRapids(false);
            BevAPI.ShowContours(false);

            ToolPathBlock block = tp.GetBlock(null);

            RecalcCons();

            // Like every entity added here, the copy is moved by tp.Transformation so it lines up
            // with the toolpath in the viewport.
            Top = block.TopCurve.ToCompositeCurve();
            Top.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byLayer;
            Top.LineWeight = 4;
            Top.TransformBy(tp.Transformation);
            vp.Entities.Add(Top, 0, Color.FromArgb(29, 196, 48));

            if (block.BotCurve != null)
            {
                Bot = block.BotCurve.ToCompositeCurve();
                Bot.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byLayer;
                Bot.LineWeight = 2;
                Bot.TransformBy(tp.Transformation);
                vp.Entities.Add(Bot, 0, Color.FromArgb(29, 196, 48));
            }

            RecalcLines();

            // The form is shown only after all display entities exist, so its first callbacks find
            // Cons and Cons2 filled.
            frm.Show();
        }

        public override void Cleanup()
        {
            foreach (Line line in Cons)
            {
                vp.Entities.Remove(line);
            }
            foreach (Line line in Cons2)
            {
                vp.Entities.Remove(line);
            }
            foreach (Line line in Lines)
            {
                vp.Entities.Remove(line);
            }
            if (lpdisp != null)
                vp.Entities.Remove(lpdisp);
            if (Top != null)
                vp.Entities.Remove(Top);
            if (Bot != null)
                vp.Entities.Remove(Bot);
            BevAPI.ShowToolpaths(true);
            BevAPI.ShowRapids(true);
            BevAPI.ShowContours(true);
            frm.Close();
        }

        /// <summary>
        /// Rebuilds both connection line lists from scratch, removing the previous lines from the
        /// viewport first.
        /// </summary>
        public void RecalcCons()
        {
            if (Cons != null)
            {
                foreach (Line line in Cons)
                {
                    vp.Entities.Remove(line);
                }
            }
            if (Cons2 != null)
            {
                foreach (Line line in Cons2)
                {
                    vp.Entities.Remove(line);
                }
            }
            Cons.Clear();
            Cons2.Clear();
            ToolPathBlock block = tp.GetBlock(null);
            // For a closed contour the last connection is made to copy the first one's direction
            // and standoff, so the seam matches.
            if (frm.IsClosed)
            {
                block.Connections[block.Connections.Count - 1].Dir = (Vector3D)block.Connections[0].Dir.Clone();
                block.Connections[block.Connections.Count - 1].Standoff = block.Connections[0].Standoff;
            }
            for (int i = 0; i < block.Connections.Count; i++)
            {
                // On a closed contour the last connection duplicates the first, so it is not
                // drawn. Cons then has one entry fewer than Connections, but the indices still
                // line up.
                if (!frm.IsClosed || i != block.Connections.Count - 1)
                {
                    ConnectionVector vec = block.Connections[i];
                    Vector3D dir = (Vector3D)vec.Dir.Clone();
                    // The line runs backwards from TopPos against the direction. For example, with
                    // DisplayLength 5 and dir (0,0,1) it goes from TopPos to TopPos minus (0,0,5).
                    dir.Length = tp.Settings.Vectors.DisplayLength;
                    Line l = new Line((Point3D)vec.TopPos.Clone(), vec.TopPos - dir);
                    l.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byLayer;
                    l.LineWeight = 3;
                    l.TransformBy(tp.Transformation);
                    Cons.Add(l);
                    vp.Entities.Add(l, Color.Blue);

                    // The companion extends forward to ten times the display length. For ruled
                    // connections it is replaced by the segment from TopPos to BotPos.
                    Vector3D d2 = (Vector3D)dir.Clone();
                    d2.Length *= 10;
                    Line l2 = new Line((Point3D)vec.TopPos.Clone(), vec.TopPos + d2);
                    if (vec.Ruled)
                    {
                        l2 = new Line((Point3D)vec.TopPos.Clone(), (Point3D)vec.BotPos.Clone());
                    }
                    l2.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byLayer;
                    l2.LineWeight = 2;
                    l2.TransformBy(tp.Transformation);
                    Cons2.Add(l2);
                    vp.Entities.Add(l2, Color.OrangeRed);
                    // Hidden after being added; SetSelected and AddSelected make it visible.
                    l2.Visible = false;
                }
            }
            vp.Invalidate();
        }

        /// <summary>
        /// Recomputes the toolpath preview after connections change, replacing the previous
        /// segments and polyline.
        /// </summary>
        public void RecalcLines()
        {
            foreach (Line line in Lines)
            {
                vp.Entities.Remove(line);
            }
            if (lpdisp != null)
                vp.Entities.Remove(lpdisp);
            ToolPathBlock block = tp.GetBlock(null);
            // This keeps the closed-contour seam in sync, as RecalcCons does. For ruled cuts the
            // last connection's bottom position is also copied from the first, and its bottom
            // parameter is set to 1.
            if (frm.IsClosed)
            {
                block.Connections[block.Connections.Count - 1].Dir = (Vector3D)block.Connections[0].Dir.Clone();
                block.Connections[block.Connections.Count - 1].Standoff = block.Connections[0].Standoff;
                if (tp.Settings.CutType == CuttingType.Ruled)
                {
                    block.Connections[block.Connections.Count - 1].BotParam = 1;
                    block.Connections[block.Connections.Count - 1].BotPos = (Point3D)block.Connections[0].BotPos.Clone();
                }
            }

            // Only the first list returned by Recalculate is shown. It is then resampled for
            // display at a tenth of the maximum vector length, for example 2 when MaxLength is 20.
            Lines = tp.Recalculate(true, null)[0];
            Lines = ToolPathBlock.CalcForDisplay(Lines, tp.Settings.Vectors.MaxLength * 0.1);
            new Transformation().Identity();
            List<Point3D> pts = new List<Point3D>();
            foreach (Line line in Lines)
            {

                // The start point is cloned before the line is transformed below, so pts stays in
                // toolpath coordinates and lpdisp is transformed exactly once.
                pts.Add((Point3D)line.StartPoint.Clone());

                line.LineWeightMethod = devDept.Eyeshot.Entities.colorMethodType.byLayer;
                line.LineWeight = 1;
                line.TransformBy(tp.Transformation);
                vp.Entities.Add(line, 0, Color.LightSlateGray);
            }
            lpdisp = new LinearPath(pts);
            lpdisp.TransformBy(tp.Transformation);
            vp.Entities.Add(lpdisp, Color.DodgerBlue);

            vp.Invalidate();
        }

        void frm_FormClosed(object sender, FormClosedEventArgs e)
        {
            End();
        }

        /// <summary>
        /// Returns a viewport entity index, not a Cons index, or -1 if no connection line is under
        /// the cursor. Callers map the result with Cons.IndexOf. The call also clears the viewport
        /// selection.
        /// </summary>
        public int FindSelectedCon(Point point)
        {
            int[] inds = vp.GetAllEntitiesUnderMouseCursor(point, true);
            vp.Entities.ClearSelection();
            foreach (int i in inds)
            {
                if (Cons.Contains(vp.Entities[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Hover feedback: only the connection line under the cursor stays selected.
        /// </summary>
        public override void OnMouseMove(System.Drawing.Point point)
        {
            int ind = FindSelectedCon(point);
            vp.Entities.ClearSelection();
            if (ind >= 0)
            {
                vp.Entities[ind].Selected = true;
            }
        }

        /// <summary>
        /// Ctrl passes the clicked connection to AddSelected, Shift to AddSelectedTo, and a plain
        /// click replaces the selection through SetSelected.
        /// </summary>
        public override void OnMouseDown(System.Drawing.Point point, System.Windows.Forms.MouseEventArgs e)
        {
            int ind = FindSelectedCon(point);
            if (ind >= 0)
            {
                int sel = Cons.IndexOf(vp.Entities[ind] as Line);
                if (CoreAPI.IsControlDown())
                {
                    frm.AddSelected(sel);
                }
                else if (CoreAPI.IsShiftDown())
                {
                    frm.AddSelectedTo(sel);
                }
                else
                {
                    frm.SetSelected(sel);
                }
            }
        }

        /// <summary>
        /// A double-click on a connection line asks the form to edit that connection.
        /// </summary>
        public override void OnMouseDoubleClick(System.Drawing.Point point, System.Windows.Forms.MouseEventArgs e)
        {
            int ind = FindSelectedCon(point);
            if (ind >= 0)
            {
                int sel = Cons.IndexOf(vp.Entities[ind] as Line);

                frm.EditTool(sel);
            }
        }

        /// <summary>
        /// Returns every connection line to blue and hides every companion line.
        /// </summary>
        internal void ClearSelected()
        {
            foreach (Line line in Cons)
            {
                line.Color = Color.Blue;
            }
            foreach (Line line in Cons2)
            {
                line.Visible = false;
            }
        }

        /// <summary>
        /// Single selection: clears the others, then marks this one red and shows its companion.
        /// </summary>
        internal void SetSelected(int sel)
        {
            ClearSelected();
            Cons[sel].Color = Color.Red;
            Cons2[sel].Visible = true;
        }

        /// <summary>
        /// Adds to the current selection without clearing the others.
        /// </summary>
        internal void AddSelected(int sel)
        {
            Cons[sel].Color = Color.Red;
            Cons2[sel].Visible = true;
        }

        /// <summary>
        /// Reverses AddSelected for one connection only.
        /// </summary>
        internal void RemoveSelected(int sel)
        {
            Cons[sel].Color = Color.Blue;
            Cons2[sel].Visible = false;
        }
    }
}
