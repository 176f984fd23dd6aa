/*
 * Shows one polyline entity's nodes in a three-column grid, with a checkbox for closed, and writes
 * every edit straight back to the drawing. Fill copies the polyline into the controls while the
 * filling flag is set. After that, a cell or checkbox change calls Apply, which rebuilds the whole
 * polyline from the grid, swaps it in through CoreAPI.ReplaceEntity and keeps the node that call
 * returns. A selection change asks for an overlay redraw, and HighlightEdge paints the current
 * row's edge in the jig colour.
 */
namespace DALVEREX.DORROTRA.CAD
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using DALVEREX.Genamo;

    /// <summary>
    /// The nodes of a polyline (x, y, bulge) in a grid; an edited cell changes the polyline at
    /// once (undoable), the edge of the selected row is highlighted in the view.
    /// </summary>
    public class PolylineEditorForm : Form
    {
        /// <summary>
        /// Each Apply replaces this with the node that ReplaceEntity returns, so Poly and later
        /// edits always work on the current entity.
        /// </summary>
        LinkListNode<Entity> node;
        readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false };
        readonly CheckBox closed = new CheckBox { Dock = DockStyle.Bottom };
        /// <summary>
        /// True while Fill writes the controls, so the change events that writing raises don't call
        /// Apply on half-filled rows.
        /// </summary>
        bool filling;

        public PolylineEditorForm(LinkListNode<Entity> pl)
        {
            node = pl;
            Text = LTF.Polyline;
            Size = new Size(320, 360);
            StartPosition = FormStartPosition.Manual;
            grid.Columns.Add("x", "X");
            grid.Columns.Add("y", "Y");
            grid.Columns.Add("b", LTF.Bulge);
            closed.Text = LTF.Close;
            Controls.Add(grid);
            Controls.Add(closed);
            Fill();
            grid.CellValueChanged += delegate { if (!filling) Apply(); };
            closed.CheckedChanged += delegate { if (!filling) Apply(); };
            grid.SelectionChanged += delegate { CoreAPI.UpdateGFX(UpdateGFXMode.Overlay); };
        }

        Poly2d Poly { get { return ((EntityPoly)node.Data).Poly; } }

        void Fill()
        {
            filling = true;
            grid.Rows.Clear();
            foreach (PolyPoint2d p in Poly.Points)
                grid.Rows.Add(CadInputForm.WriteDouble(p.x), CadInputForm.WriteDouble(p.y), CadInputForm.WriteDouble(p.Bulge));
            closed.Checked = Poly.Closed;
            filling = false;
        }

        void Apply()
        {
            Poly2d p = new Poly2d();
            foreach (DataGridViewRow row in grid.Rows)
            {
                double x, y, b;
                // One unreadable cell cancels the whole edit: the drawing keeps the previous
                // polyline while the grid still shows the typed text.
                if (!Read(row.Cells[0], out x) || !Read(row.Cells[1], out y) || !Read(row.Cells[2], out b))
                    return;
                p.Add(x, y, b);
            }
            p.Closed = closed.Checked;
            // The live entity is never changed in place; an edited copy replaces it.
            EntityPoly ep = (EntityPoly)node.Data.Copy();
            ep.Poly.Points.Clear();
            ep.Poly.Points.AddRange(p.Points);
            ep.Poly.Closed = p.Closed;
            ep.Uncache();
            node = CoreAPI.ReplaceEntity(CoreAPI.GetDrawingOrExcept(), node, ep);
            CoreAPI.Redraw();
        }

        static bool Read(DataGridViewCell c, out double v)
        {
            // Commas become dots and the invariant culture is used, so both 1,5 and 1.5 read as
            // 1.5. The text 1,234.5 becomes 1.234.5 and fails, and a blank or null cell fails too.
            return double.TryParse(Convert.ToString(c.Value).Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v);
        }

        /// <summary>
        /// Draws the edge that starts at the selected node.
        /// </summary>
        public void HighlightEdge(Turtle.Painter p)
        {
            if (grid.CurrentRow == null)
                return;
            // The row index equals the node index because Fill adds one row per point, in order.
            int i = grid.CurrentRow.Index;
            Poly2d poly = Poly;
            if (i >= poly.EdgeCount)
                return;
            Arc2d a = poly.Arc(i);
            p.Color = CoreAPI.DefaultJigRGB;
            p.DrawArcT(a.X1, a.Y1, a.X2, a.Y2, a.Bulge);
        }
    }
}
