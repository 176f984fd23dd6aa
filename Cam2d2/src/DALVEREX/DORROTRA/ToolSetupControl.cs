/*
 * Draws a row of tool slots, where each entry in Tools pairs an active flag (First) with a
 * position (Second), and lets the user edit positions, toggle tools and drag active tools. Paint
 * draws every tool shape, the gap between neighbours, each position, and a bracket between each
 * pair of consecutive active tools. While painting, it records the hit area of whichever label is
 * under the pointer, so a click only finds a label that an earlier paint has already stored.
 * ClickTool reads those areas and raises DistBtnClicked with an edit type and indexes that match
 * SetDist's parameters. SetDist, a toggle and a finished drag each end by raising ToolsModifed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Text;

using Turtle;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Describes which label was clicked: type 1 is the gap from tool idx1 to the next tool, 0 is
    /// the position of tool idx1, and 2 is the span from active tool idx2 to active tool idx1;
    /// SetDist takes these same three values as changeType, changeIdx and changeIdx2.
    /// </summary>
    public class TSEventArgs : EventArgs
    {
        public int type;
        public int idx1;
		public int idx2;
        public TSEventArgs(int type, int idx1, int idx2)
        {
            this.type = type;
            this.idx1 = idx1;
			this.idx2 = idx2;
        }
    }
    /// <summary>
    /// Lays out Tools.Count equal columns across the control's width and places one tool shape, its
    /// labels and its brackets in each column.
    /// </summary>
    public class ToolSetupControl : UserControl
    {
        [CategoryAttribute("Tools")]
        public delegate void DistBtnClickedHandler(object sender, TSEventArgs e);
        /// <summary>
        /// Raised by CreateTextBox with a null sender once ClickTool has found the label under the
        /// pointer.
        /// </summary>
        public event DistBtnClickedHandler DistBtnClicked;

        public delegate void ToolsModifiedHandler(object sender, EventArgs e);
        /// <summary>
        /// Raised with null EventArgs after SetDist, after a click that toggles a tool and after a
        /// drag that is accepted.
        /// </summary>
        public event ToolsModifiedHandler ToolsModifed;

        private Color toolcolor = Color.LightGray;
        private Color toolcoloractive = Color.LightBlue;
        private Color highcolor = Color.Yellow;

        /// <summary>
        /// Used only by UpdateQuantity as the starting gap, so changing it does not move tools that
        /// already exist.
        /// </summary>
        [CategoryAttribute("Tools")]
        public double ToolDistance
        {
            set { tooldistance = value; Invalidate(); }
            get { return tooldistance; }
        }
        /// <summary>
        /// Setting this only repaints; existing gaps are checked against it the next time SetDist
        /// runs.
        /// </summary>
        [CategoryAttribute("Tools")]
        public double MinDistance
        {
            set { mindistance = value; Invalidate(); }
            get { return mindistance; }
        }
        [CategoryAttribute("Tools")]
        public double MaxDistance
        {
            set { maxdistance = value; Invalidate(); }
            get { return maxdistance; }
        }
        [CategoryAttribute("Tools")]
        public Color ToolColor
        {
            set { toolcolor = value; Invalidate(); }
            get { return toolcolor; }
        }
        [CategoryAttribute("Tools")]
        public Color ToolColorActive
        {
            set { toolcoloractive = value; Invalidate(); }
            get { return toolcoloractive; }
        }
        [CategoryAttribute("Tools")]
        public Color HighColor
        {
            set { highcolor = value; Invalidate(); }
            get { return highcolor; }
        }
        /// <summary>
        /// Setting this rebuilds Tools from scratch and discards every active flag and position.
        /// </summary>
        [CategoryAttribute("Tools")]
        public int Quantity
        {
            get { return quantity; }
            set
            {
                quantity = value;
                UpdateQuantity();
                Invalidate();
            }
        }

        int quantity;
        bool spaceinactiveequal;
        /// <summary>
        /// List index is the left-to-right column; SetDist and SpaceEqual treat Second as
        /// increasing with the index and compare each neighbour gap with Min/MaxDistance.
        /// </summary>
        public List<Pair<bool, double>> Tools = new List<Pair<bool, double>>();
        double tooldistance = 300;
        double mindistance = 100;
        double maxdistance = 500;
		/// <summary>
		/// When true, a gap label can be edited only if both tools around it are active, and a
		/// position label only if its tool is active; false allows editing every label in Paint and
		/// ClickTool.
		/// </summary>
		public bool SpaceInactiveEqual = true;

        public ToolSetupControl()
        {
            InitializeComponent();
            DoubleBuffered = true;
            // quantity is still 0 here, so Tools stays empty until Quantity is set.
            UpdateQuantity();
        }
		/// <summary>
		/// The List indexer throws ArgumentOutOfRangeException when tool is outside Tools.
		/// </summary>
		public void Activate(int tool, bool active)
		{
			Tools[tool].First = active;
			Invalidate();
		}
        /// <summary>
        /// Example: with quantity 4 and ToolDistance 300, the positions are 0, 300, 600 and 900,
        /// all inactive.
        /// </summary>
        void UpdateQuantity()
        {
            Tools.Clear();
            for (int i = 0; i < quantity; i++)
            {
                Tools.Add(new Pair<bool, double>(false, ToolDistance * i));
            }
        }
        private void ToolSetupControl_Paint(object sender, PaintEventArgs e)
        {
            // TH is the text height of the control's Font, and every layout helper sizes its bands
            // from it; before the first paint they use the initial value of 10.
            TH = e.Graphics.MeasureString(ad.ajm.krv(), Font).Height;
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.TextRenderingHint = TextRenderingHint.AntiAlias;

            // Falls back to metric in the designer or when no drawing is open; the choice sets the
            // precision argument (2 or 3) and the unit passed to every DistToString call below.
            bool metric = true;
            if (!DesignMode && CoreAPI.CurrentDrawing != null)
            {
                metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;
            }

            e.Graphics.FillRectangle(new SolidBrush(BackColor), ClientRectangle);

            SolidBrush highbrush = new SolidBrush(Color.FromArgb(200, HighColor));

            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            for (int i = 0; i < Tools.Count; i++)
            {
                Rectangle tr = GetToolRect(i);

                GraphicsPath path = GetPath(tr);
                // The gradient runs horizontally, and the ColorBlend replaces the black endpoints
                // so each shape is lighter in the middle than at its sides.
                using (LinearGradientBrush lgb = new LinearGradientBrush(tr, Color.Black, Color.Black, 0f))
                {
                    ColorBlend cb = new ColorBlend();
                    cb.Colors = new Color[] { ToolColor, Color.White, ToolColor };
                    if (Tools[i].First)
                        cb.Colors = new Color[] { ToolColorActive, Color.White, ToolColorActive };
                    cb.Positions = new float[] { 0, 0.5f, 1 };
                    lgb.InterpolationColors = cb;
                    e.Graphics.FillPath(lgb, path);
                }

                // In move mode, only drop targets returned by ValidMoveIndexes are highlighted, so
                // the user sees where the dragged tool may land.
                bool highlight = path.IsVisible(mousepos);
                if (highlight)
                {
                    if (MoveToolMode)
                    {
                        if (ValidMoveIndexes().Contains(i))
                            e.Graphics.FillPath(highbrush, path);
                    }
                    else
                    {
                        e.Graphics.FillPath(highbrush, path);
                    }
                }
                e.Graphics.DrawPath(Pens.Gray, path);
                // PathPoints 1 and 4 are the two shoulder corners from GetPath, so this line marks
                // where the body narrows to the tip.
                e.Graphics.DrawLine(Pens.Gray, path.PathPoints[1], path.PathPoints[4]);
                if (Tools[i].First)
                {
                    // Active tools get a thick line that runs 2*TH down from the tip, which is
                    // exactly where the position band from GetLocationRect begins.
                    e.Graphics.DrawLine(new Pen(ToolColorActive, 3), tr.Left + tr.Width * 0.5f, tr.Bottom, tr.Left + tr.Width * 0.5f, tr.Bottom + TH * 2);
                }

                PointF p = new PointF(tr.X + tr.Width * 0.5f, tr.Y + 20);
                // The caption is a string from ad.ajm followed by the 1-based tool number.
                e.Graphics.DrawString(ad.ajm.dny() + (i + 1).ToString(), Font, new SolidBrush(ForeColor), p, sf);

                // Each gap label spans from the centre of column i to the centre of column i+1, so
                // the last tool has none.
                if (i < Tools.Count - 1)
                {
                    Rectangle dr = GetTextRect(i);
                    double d = Tools[i + 1].Second - Tools[i].Second;
                    String txt = Format.DistToString(null, d, metric ? 2 : 3, false, false, metric ? UnitType.Millimeter : UnitType.Inch);
                    e.Graphics.DrawString(txt, Font, Brushes.Green, dr, sf);

                    // Measures the real text so that the hover area dc covers only the centred
                    // text and not the whole GetTextRect band.
                    SizeF r2 = new SizeF(dr.Width, dr.Height);
                    SizeF sz = e.Graphics.MeasureString(txt, Font, r2, sf);

                    float cx = dr.Left + dr.Width * 0.5f;
                    float cy = dr.Top + dr.Height * 0.5f;
                    RectangleF dc = new RectangleF(cx - sz.Width * 0.5f, cy - sz.Height * 0.5f, sz.Width, sz.Height);
                    if (dc.Contains(mousepos))
                    {
                        // && binds tighter than ||, so this reads (both tools active) ||
                        // !SpaceInactiveEqual, the same test that ClickTool uses.
                        if (Tools[i].First && Tools[i + 1].First || !SpaceInactiveEqual)
                        {
                            e.Graphics.DrawString(txt, Font, Brushes.Red, dr, sf);
                            // ClickTool looks the gap up by index i and tests mousepos against
                            // this stored rectangle again.
                            DistRects[i] = dc;
                        }
                    }
                }

                // Show Location
                {
                    Rectangle lr = GetLocationRect(i);
                    {
                        String txt = Format.DistToString(null, Tools[i].Second, metric ? 2 : 3, false, false, metric ? UnitType.Millimeter : UnitType.Inch);
                        e.Graphics.DrawString(txt, Font, Brushes.Green, lr, sf);

                        SizeF r2 = new SizeF(lr.Width, lr.Height);
                        SizeF sz = e.Graphics.MeasureString(txt, Font, r2, sf);
                        {

                            float cx = lr.Left + lr.Width * 0.5f;
                            float cy = lr.Top + lr.Height * 0.5f;
                            RectangleF dc = new RectangleF(cx - sz.Width * 0.5f, cy - sz.Height * 0.5f, sz.Width, sz.Height);
                            if (dc.Contains(mousepos))
                            {
                                // The first tool's position label is never made clickable.
                                if (i > 0)
                                {
                                    if (Tools[i].First || !SpaceInactiveEqual)
                                    {
                                        e.Graphics.DrawString(txt, Font, Brushes.Red, lr, sf);
                                        PosRects[i] = dc;
                                    }
                                }
                            }

                            // Draws the dragged tool a second time as a translucent ghost, moved
                            // by the pointer's offset from the press point in MoveToolPos.
                            if (MoveToolMode)
                            {
                                if (i == MoveToolIdx)
                                {
                                    SolidBrush brush = new SolidBrush(Color.FromArgb(50, Color.Black));
                                    double dx = mousepos.X - MoveToolPos.X;
                                    double dy = mousepos.Y - MoveToolPos.Y;
                                    var mtx = new Matrix();
                                    mtx.Translate((float)dx, (float)dy);
                                    path.Transform(mtx);
                                    e.Graphics.FillPath(brush, path);
                                    e.Graphics.DrawPath(Pens.Yellow, path);
                                }
                            }
                        }
                    }
                }
            }

            // Active distance measurements
            int previ = -1;

            // Far alignment puts each span text at the bottom of its rectangle, just above the
            // bracket; for that reason dc below is anchored to ar.Bottom and not centred.
            sf.LineAlignment = StringAlignment.Far;

            // Pairs each active tool with the previous active one and skips inactive tools; for
            // example, active tools 0, 2 and 3 give the brackets 0→2 and 2→3.
            for (int i = 0; i < Tools.Count; i++)
            {
                if (Tools[i].First)
                {
                    if (previ >= 0)
                    {
                        Rectangle ar = GetActiveRect(previ, i);
                        double d = Tools[i].Second - Tools[previ].Second;
                        String txt = Format.DistToString(null, d, metric ? 2 : 3, false, false, metric ? UnitType.Millimeter : UnitType.Inch);
                        e.Graphics.DrawString(txt, Font, Brushes.Green, ar, sf);

                        SizeF r2 = new SizeF(ar.Width, ar.Height);
                        SizeF sz = e.Graphics.MeasureString(txt, Font, r2, sf);

                        float cx = ar.Left + ar.Width * 0.5f;
                        RectangleF dc = new RectangleF(cx - sz.Width * 0.5f, ar.Bottom - sz.Height, sz.Width, sz.Height);
                        if (dc.Contains(mousepos))
                        {
                            e.Graphics.DrawString(txt, Font, Brushes.Red, ar, sf);
                            // ClickTool builds the same key from previ, the same ad.ajm separator
                            // and i, so the two loops must keep pairing tools in the same way.
                            string txt2 = previ.ToString() + ad.ajm.dty() + i.ToString();
                            ActiveRects[txt2] = dc;
                        }
                        // Draws two ticks below the rectangle at the centres of the two tools,
                        // joined by a line along its bottom edge.
                        e.Graphics.DrawLine(Pens.Black, ar.Left, ar.Bottom + ar.Height, ar.Left, ar.Bottom);
                        e.Graphics.DrawLine(Pens.Black, ar.Right, ar.Bottom + ar.Height, ar.Right, ar.Bottom);
                        e.Graphics.DrawLine(Pens.Black, ar.Left, ar.Bottom, ar.Right, ar.Bottom);
                    }
                    previ = i;
                }
            }
        }
        /// <summary>
        /// Lists the inactive tools that run without a break to the right of MoveToolIdx and then
        /// to the left, stopping at the first active tool on each side. Example: if tools 1 and 5
        /// of 7 are active and tool 1 is being moved, the result is [2, 3, 4, 0].
        /// </summary>
        List<int> ValidMoveIndexes()
        {
            List<int> res = new List<int>();
            for (int i = MoveToolIdx + 1; i < Tools.Count; i++)
            {
                if (Tools[i].First)
                {
                    break;
                }
                res.Add(i);
            }                       
            for (int i = MoveToolIdx - 1; i >= 0; i--)
            {
                if (Tools[i].First)
                {
                    break;
                }
                res.Add(i);
            }
            return res;
        }
        /// <summary>
        /// Builds a closed outline: a rectangle body whose lower corners are raised by 3.5 fifths
        /// of its width, narrowing to a flat tip from 2/5 to 3/5 of the width. Example: with a
        /// width of 20, th is 4, the tip runs from x+8 to x+12 and the shoulders sit 14 above the
        /// bottom.
        /// </summary>
        GraphicsPath GetPath(Rectangle t)
        {
            PointF p1 = new PointF(t.Left, t.Top);
            PointF p2 = new PointF(t.Left, t.Bottom);
            PointF p3 = new PointF(t.Right, t.Bottom);
            PointF p4 = new PointF(t.Right, t.Top);

            float th = t.Width / 5.0f;
            PointF p5 = new PointF(t.Left + 2 * th, t.Bottom);
            PointF p6 = new PointF(t.Left + 3 * th, t.Bottom);
            p3.Y -= th * 3.5f; // 5
            p2.Y -= th * 3.5f; // 0

            PointF[] pts = new PointF[] { p1, p2, p5, p6, p3, p4, p1 };
            GraphicsPath path = new GraphicsPath();
            path.AddPolygon(pts);
            return path;
        }
        /// <summary>
        /// Example: with Width 700 and 7 tools, each column is 100 wide, so idx 2 gives a band from
        /// x 250 to 350, between the centres of tools 2 and 3, one sixth of the height tall and
        /// centred vertically.
        /// </summary>
        Rectangle GetTextRect(int idx)
        {
            float width = (float)Width / Tools.Count; ;
            float X = idx * width + width * 0.5f;
            float height = Height / 6.0f;
            return new Rectangle((int)X, (int)(Height * 0.5 - height * 0.5), (int)width, (int)height);
        }
        /// <summary>
        /// Returns the full column width in the bottom band of height 3*TH, where the position text
        /// is drawn.
        /// </summary>
        Rectangle GetLocationRect(int idx)
        {
            float width = (float)Width / Tools.Count;
            float X = idx * width;
            float Y = Height / 6.0f;

            Y = Height - TH * 3;


            return new Rectangle((int)X, (int)Y, (int)width, (int)(TH * 3));
        }
        /// <summary>
        /// Runs from the centre of column idx1 to the centre of column idx2 at the top of the
        /// control, 1.5*TH tall, with the ticks drawn below it.
        /// </summary>
        Rectangle GetActiveRect(int idx1, int idx2)
        {
            float width = (float)Width / Tools.Count; ;
            float X1 = idx1 * width + width * 0.5f;
            float X2 = idx2 * width + width * 0.5f;
            float height = Height / 6.0f;
            height = TH * 3;
            return new Rectangle((int)X1, 0, (int)(X2 - X1), (int)(height * 0.5));
        }
        /// <summary>
        /// The shape is 0.4 of a column wide, with its top at 3*TH and its height equal to Height
        /// minus 8*TH. Example: with Height 348 and TH 14, it spans y 42 to 278; the active line
        /// below it then reaches 306, where the position band starts.
        /// </summary>
        Rectangle GetToolRect(int idx)
        {
            float width = (float)Width / Tools.Count; ;
            float cx = idx * width + width * 0.5f;
            float tw = width * 0.2f;
            float height = Height / 6.0f;
            height = TH * 3;
            float th = Height - height * 2;
            return new Rectangle((int)(cx - tw), (int)height, (int)(tw * 2), (int)(th - TH * 2));
        }
        private void ToolSetupControl_Resize(object sender, EventArgs e)
        {
            // Moving the pointer off every shape stops a hover highlight or a hit area from the
            // old layout being drawn after the resize.
            mousepos = new Point(-1, -1);
            Invalidate();
        }
        /// <summary>
        /// Applies one edit from DistBtnClicked. Type 0 sets tool changeIdx to val. Type 1 places
        /// the next tool val after changeIdx, and is rejected at once if val is outside
        /// [MinDistance, MaxDistance]. Type 2 places changeIdx val after changeIdx2. After the
        /// edit, neighbour gaps are checked and forced into range.
        /// </summary>
        public void SetDist(double val, int changeType, int changeIdx, int changeIdx2)
        {
            if (changeType == 1)
            {
                if (val < MinDistance || val > MaxDistance)
                {
                    MessageBox.Show(LTF.NotAllowed, LTF.Error, MessageBoxButtons.OKCancel, MessageBoxIcon.Error);
                    return;
                }
            }
            // bak keeps the value that is being overwritten so the revert path below can restore
            // it.
            double bak = 0;
            if (changeType == 0) // distance between tools
            {
                bak = Tools[changeIdx].Second;
                Tools[changeIdx].Second = val;
            }
            else if (changeType == 1) // distance
            {
                bak = Tools[changeIdx + 1].Second;
                Tools[changeIdx + 1].Second = Tools[changeIdx].Second + val;
            }
			else if (changeType == 2) // distance
			{
				bak = Tools[changeIdx].Second;
				Tools[changeIdx].Second = Tools[changeIdx2].Second + val;
			}

            bool ok = true;

            // Finds whether any neighbour gap now lies outside [MinDistance, MaxDistance].
            for (int i = 1; i < Tools.Count; i++)
            {
                double d0 = Tools[i-1].Second;
                double d = Tools[i].Second - d0;
                if (d < MinDistance)
                {
                    ok = false;
                    break;
                }
                if (d > MaxDistance)
                {
                    ok = false;
                    break;
                }
            }
            // The revert runs only for a type 0 edit on an inactive tool; it restores the old
            // position, shows the error and returns without raising ToolsModifed.
            if (!ok && changeType == 0 && !Tools[changeIdx].First)
            {
                if (changeType == 0) // distance between tools
                {
                    Tools[changeIdx].Second = bak;
                }
                else if (changeType == 1) // distance
                {
                    Tools[changeIdx + 1].Second = bak;
                }
                else if (changeType == 2) // distance
                {
                    Tools[changeIdx].Second = bak;
                }
                MessageBox.Show(LTF.NotAllowed, LTF.Error, MessageBoxButtons.OKCancel, MessageBoxIcon.Error);
                return;
            }

            // Otherwise clamps from left to right, setting each gap that is out of range to
            // exactly Min or Max and measuring each next gap from the value just corrected.
            // Example: with Min 100 and Max 500, the positions 0, 50, 200 become 0, 100, 200.
            ok = true;
            for (int i = 1; i < Tools.Count; i++)
            {
                double d0 = Tools[i - 1].Second;
                double d = Tools[i].Second - d0;
                if (d < MinDistance)
                {
                    Tools[i].Second = d0 + MinDistance;
                    ok = false;
                }
                else if (d > MaxDistance)
                {
                    Tools[i].Second = d0 + MaxDistance;
                    ok = false;
                }
            }
            if (ToolsModifed != null)
                ToolsModifed(this, null);
        }
        /// <summary>
        /// Redistributes positions with the active tools as anchors. Inactive tools between two
        /// active tools are spaced evenly; for example, active tool 1 at 100 and active tool 4 at
        /// 700 give a step of 200, so tools 2 and 3 move to 300 and 500. The first active tool and
        /// all tools before it are reset to multiples of mindistance, and tools after the last
        /// active one follow at mindistance apart.
        /// </summary>
        public void SpaceEqual()
        {
            int lastactive = -1;
            for (int i = 0; i < Tools.Count; i++)
            {
                if (Tools[i].First)
                {
                    if (lastactive >= 0)
                    {
                        double d = ((Tools[i].Second - Tools[lastactive].Second) / (double)(i - lastactive));
                        for (int j = lastactive + 1; j < i; j++)
                        {
                            Tools[j].Second = Tools[j - 1].Second + d;
                        }
                    }
                    else
                    {
                        for (int j = 0; j <= i; j++)
                            Tools[j].Second = j * mindistance;
                    }
                    lastactive = i;
                }
            }
            for (int i = lastactive + 1; i < Tools.Count; i++)
            {
                Tools[i].Second = Tools[i - 1].Second + mindistance;
            }
        }
        /// <summary>
        /// First resets every current tool to inactive, at 0, MinDistance, 2*MinDistance and so on.
        /// An empty input activates tool 0; otherwise the first tools.Count entries are replaced by
        /// copies and the rest keep the reset values. An input longer than Tools makes the List
        /// indexer throw.
        /// </summary>
        internal void SetTools(List<Pair<bool, double>> tools)
        {
            // reset all
            double d = 0;
            foreach (var tool in Tools)
            {
                tool.First = false;
                tool.Second = d;
                d += MinDistance;
            }
            if(tools.Count <= 0)
            {
                Activate(0, true);
            }
            else
            { 
                for(int i = 0; i < tools.Count; i++)
                {
                    Tools[i] = new Pair<bool, double>(tools[i].First, tools[i].Second);
                }
            }
            // Refresh repaints at once, so TH and the hit areas reflect the new tools before the
            // next input.
            Refresh();
        }
        /// <summary>
        /// Clears the hover point so no label remains highlighted while the host handles the edit,
        /// then raises DistBtnClicked with the label's type and indexes.
        /// </summary>
        void CreateTextBox(double val, string caption, RectangleF tr, int type, int idx, int idx2 = 0)
        {
            mousepos = new Point(-1, -1);
            if (DistBtnClicked != null)
                DistBtnClicked(null, new TSEventArgs(type, idx, idx2));
            Invalidate();
        }
        void PickDist_Click(object sender, EventArgs e)
        {
        }

        private void ToolSetupControl_MouseMove(object sender, MouseEventArgs e)
        {
            // Hover tracking is ignored while Editing is set.
            if (Editing)
                return;
            Point p = e.Location;
            // Skips repainting when the pointer has not actually moved.
            if (p.X == mousepos.X && p.Y == mousepos.Y)
                return;
            mousepos = e.Location;
            Invalidate();
        }
        bool Editing;
        bool MoveToolMode;
        int MoveToolIdx = 0;
        PointF MoveToolPos = new PointF();
        /// <summary>
        /// A left press on an active tool's shape starts a drag and records the tool and the press
        /// point; a press anywhere else is handled at once as a click.
        /// </summary>
        private void ToolSetupControl_MouseDown(object sender, MouseEventArgs e)
        {
            if (Editing || e.Button != MouseButtons.Left)
                return;
            mousepos = e.Location;
            for (int i = 0; i < Tools.Count; i++)
            {
                Rectangle tr = GetToolRect(i);
                GraphicsPath path = GetPath(tr);
                if (Tools[i].First)
                if(path.IsVisible(e.Location))
                {
                    if (!Tools[i].First)
                        break;
                    MoveToolMode = true;
                    MoveToolIdx = i;
                    MoveToolPos = e.Location;
                    Invalidate();
                    return;
                }
            }
            ClickTool();
        }
        /// <summary>
        /// Returns the first tool whose shape contains mousepos, or -1 when none does.
        /// </summary>
        int GetToolIdx()
        {
            for (int i = 0; i < Tools.Count; i++)
            {
                Rectangle tr = GetToolRect(i);
                if (GetPath(tr).IsVisible(mousepos))
                {
                    return i;
                }
            }
            return -1;
        }
        private void ToolSetupControl_MouseUp(object sender, MouseEventArgs e)
        {
            // Only a drag started in MouseDown is handled; releasing at the exact press point
            // counts as a click on that tool.
            if (MoveToolMode)
            {
                MoveToolMode = false;
                mousepos = e.Location;
                if (e.Location.X == MoveToolPos.X && e.Location.Y == MoveToolPos.Y)
                {
                    ClickTool();
                }
                else
                {
                    int index0 = MoveToolIdx;
                    int index1 = GetToolIdx();
                    // The drop target must be one of the inactive tools next to the source, so a
                    // drag can never pass over another active tool.
                    if (index1 >= 0 && ValidMoveIndexes().Contains(index1))
                    {
                        // The target takes the source's position and its active flag, SpaceEqual
                        // then re-spaces the tools, and every tool to the right of the target is
                        // shifted by however far SpaceEqual moved the target from that position.
                        double dif = Tools[index0].Second;
                        Tools[index1].Second = Tools[index0].Second;

                        Tools[index1].First = true;
                        Tools[index0].First = false;

                        SpaceEqual();
                        double diff = Tools[index1].Second - dif;
                        for (int i = index1 + 1; i < Tools.Count; i++)
                        {
                            Tools[i].Second += diff;
                        }
                        if (ToolsModifed != null)
                            ToolsModifed(this, null);
                    }
                }
                Invalidate();
            }
        }
        /// <summary>
        /// Hit areas filled by Paint and read by ClickTool: DistRects is keyed by gap index,
        /// PosRects by tool index, and ActiveRects by the two joined tool indexes.
        /// </summary>
        Dictionary<int, RectangleF> DistRects = new Dictionary<int, RectangleF>();
        Dictionary<int, RectangleF> PosRects = new Dictionary<int, RectangleF>();
        Dictionary<string, RectangleF> ActiveRects = new Dictionary<string, RectangleF>();
        /// <summary>
        /// (-1, -1) stands for no pointer over the control, which clears every hover test.
        /// </summary>
        Point mousepos = new Point(-1, -1);

        Font fnt = new Font("Verdana", 10, FontStyle.Bold);
        float TH = 10;

        /// <summary>
        /// Walks the tools in order and, for each index, tests the tool shape, then gap label i,
        /// then position label i, then the span label that ends at i; the first hit handles the
        /// click and stops the loop.
        /// </summary>
        void ClickTool()
        {
            int previ = -1;
            for (int i = 0; i < Tools.Count; i++)
            {
                Rectangle tr = GetToolRect(i);
                if (GetPath(tr).IsVisible(mousepos))
                {
                    // Toggling can leave no tool active; in that case tool 0 is activated, so at
                    // least one tool stays active after a toggle.
                    Tools[i].First = !Tools[i].First;
                    // Decleare numer of valid tools
                    bool noselect = true;
                    foreach (var t in Tools)
                    {
                        if (t.First)
                        {
                            noselect = false;
                            break;
                        }
                    }
                    if (noselect)
                        Tools[0].First = true;
                    if (ToolsModifed != null)
                        ToolsModifed(this, null);
                    break;
                }
                if (DistRects.ContainsKey(i))
                {
                    // Re-applies Paint's editability rule so a stored area cannot be used after
                    // SpaceInactiveEqual or the flags change.
                    if (Tools[i].First && Tools[i + 1].First || !SpaceInactiveEqual)
                    {
                        RectangleF dr = DistRects[i];
                        if (dr.Contains(mousepos))
                        {
                            double d = Tools[i + 1].Second - Tools[i].Second;
                            CreateTextBox(d, ad.ajm.fyl(), dr, 1, i);
                            break;
                        }
                    }
                }
                if (i > 0 && PosRects.ContainsKey(i))
                {
                    if (Tools[i].First || !SpaceInactiveEqual)
                    {
                        RectangleF pr = PosRects[i];
                        if (pr.Contains(mousepos))
                        {
                            double d = Tools[i].Second;
                            CreateTextBox(d, ad.ajm.fnm(), pr, 0, i);
                            break;
                        }
                    }
                }
                // previ follows the last active tool seen, pairing tools in the same way Paint did
                // so that the ActiveRects key matches.
                if (Tools[i].First)
                {
                    if (previ >= 0)
                    {
                        string name = (previ.ToString() + ad.ajm.dty() + i.ToString());
                        if (ActiveRects.ContainsKey(name))
                        {
                            RectangleF dr = ActiveRects[name];
                            if (dr.Contains(mousepos))
                            {
                                double d = Tools[i].Second - Tools[previ].Second;
                                CreateTextBox(d, ad.ajm.fyl(), dr, 2, i, previ);
                                break;
                            }
                        }
                    }
                    previ = i;
                }
            }
            Invalidate();
        }
        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ToolSetupControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = ad.ajm.ntm();
            this.Size = new System.Drawing.Size(717, 348);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ToolSetupControl_Paint);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ToolSetupControl_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ToolSetupControl_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ToolSetupControl_MouseUp);
            this.Resize += new System.EventHandler(this.ToolSetupControl_Resize);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
