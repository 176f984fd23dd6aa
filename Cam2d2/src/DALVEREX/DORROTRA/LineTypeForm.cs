/*
 * Shows the current drawing's line types in a grid and lets the user rename, describe, load,
 * erase, filter by and pick them, and set the line type scales. Each row's Tag is a LinetypePair
 * that links the drawing's list node to a working copy, so every edit, load and erase touches only
 * the copies and the pending-deletion list until OK. On OK the drawing erases pending nodes,
 * replaces changed ones, adds new ones and records the selection. Usage counts come from walking
 * model-space entities, recursing into inserted blocks, plus each layer's line type. The Load
 * handler applies layer mode, so LayerMode has to be set before the form is shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// DORROTRA FrontEnd Linetype management dialog box
    /// </summary>
    class LineTypeForm : Form
    {
        /// <summary>
        /// Actions to do when form closes
        /// </summary>
        public LineTypeFormAction Action;

        /// <summary>
        /// Switches functionality of this form for layer management mode  
        /// </summary>
        public bool LayerMode;

        /// <summary>
        /// Selected linetype
        /// </summary>
        public LinkListNode<LineType> SelectedLineType;

        /// <summary>
        /// Selected linetypes list
        /// </summary>
        public List<LinkListNode<LineType>> SelectedLineTypes = new List<LinkListNode<LineType>>();

        //// Class contructor ////
        /// <summary>
        /// contructor of LinetypeForm class
        /// </summary>
        /// <param name="selected"></param>
        public LineTypeForm(LinkListNode<LineType> selected)
        {
            // Creates the grid and the other controls, so it has to run before translation and
            // before any row is added.
            InitializeComponent();
            Translator.TranslateForm(this, true);

            // Without a current drawing there is nothing to list, so construction fails with an
            // exception.
            Drawing drw = CoreAPI.CurrentDrawing;
            if (drw == null)
            {
                throw new Exception(LTF.NoCurrentDrawing);
            }
            SelectedLineType = selected;

            // Fill list with info gathered from linetypes in drawing
            for (LinkListNode<LineType> curr = drw.LineTypes.First; curr != null; curr = curr.Next)
            {
                // The copy constructor clones the pattern array, so grid edits change only this
                // copy until OK applies it to the drawing.
                LineType tmp = new LineType(curr.Data);

                // First is the drawing's own node and Second is the editable copy; OK compares
                // them with Equals to decide whether the node needs ReplaceLineType.
                LinetypePair pair = new LinetypePair(curr, tmp);

                int row = Grid.Rows.Add();
                Grid.Rows[row].Tag = pair;

                Grid.Rows[row].Cells[0].Value = curr.Data.Name;
                Grid.Rows[row].Cells[1].Value = curr.Data.Description;

                // Remembers the drawing's current line type row so Grid_CellPainting can draw it
                // in bold.
                if (drw.Variables.CurrentLineType == curr)
                {
                    currentltrow = Grid.Rows[row];
                }
            }
            // Every row at this point has a non-null First, which CountObjects needs because it
            // keys its map on First.Data.
            CountObjects();

            GlobScale.Value = drw.Variables.GlobalLineTypeScale;
            ObjScale.Value = drw.Variables.CurrentLineTypeScale;

            // This selection is not final, because LineTypeForm_Load clears it again and selects
            // the row of the node passed in.
            Grid.Rows[1].Selected = true;
        }


        /// <summary>
        /// Drawing nodes whose rows were erased; they are removed from the drawing only when OK
        /// runs.
        /// </summary>
        private List<LinkListNode<LineType>> deleted = new List<LinkListNode<LineType>>();
        /// <summary>
        /// Cell text captured when an edit starts, written back when Grid_CellEndEdit rejects the
        /// new value.
        /// </summary>
        private string currenteditvalue;
        /// <summary>
        /// Row of the drawing's current line type; button5_Click can move it to the ByLayer row.
        /// </summary>
        private DataGridViewRow currentltrow;

        private System.ComponentModel.IContainer components;
        private DataGridView Grid;
        private Button button2;
        private Button btnOK;
        private UniEdit GlobScale;
        private UniEdit ObjScale;
        private Button btnAdd;
        private Button btnErase;
        private Button button6;
        private Button btnFilter;
        private DataGridViewTextBoxColumn ColLinetype;
        private DataGridViewTextBoxColumn ColDescription;
        private DataGridViewTextBoxColumn ColObjects;


        #region Count objects

        /// <summary>
        /// Row payload: First is null for a line type loaded during this session and filled when OK
        /// adds it to the drawing, and Second is the copy that is painted and edited.
        /// </summary>
        private class LinetypePair
        {
            public LinetypePair(LinkListNode<LineType> first, LineType second)
            {
                itsFirst = first;
                itsSecond = second;
            }

            private LinkListNode<LineType> itsFirst;
            public LinkListNode<LineType> First
            {
                get { return itsFirst; }
                set { itsFirst = value; }
            }

            private LineType itsSecond;
            public LineType Second
            {
                get { return itsSecond; }
                set { itsSecond = value; }
            }

            /// <summary>
            /// Set only by CountObjects, which runs in the constructor, so rows added later keep 0
            /// and can always be erased.
            /// </summary>
            public int objectcount = 0;
        }

        /// <summary>
        /// A null block means model space. An entity is counted when its line type is a map key,
        /// and an insert with a counted line type also counts its referenced block's entities once
        /// per insert. For example, a block of 3 entities inserted twice adds 6 to the counts.
        /// </summary>
        private void RecursiveCountObjects(BlockDefinition block, Dictionary<LineType, LinetypePair> map)
        {
            if (block == null)
            {
                block = CoreAPI.CurrentDrawing.ModelSpace.Data;
            }
            foreach (Entity ent in block.Entities)
            {
                LinetypePair ltp;
                // Dictionary lookups hash with LineType.GetHashCode, which falls back to the
                // default object hash, so a match needs the same LineType instance that the
                // drawing list holds.
                if (map.TryGetValue(ent.LineType.Data, out ltp))
                {
                    ltp.objectcount++;

                    EntityInsert insert = ent as EntityInsert;
                    if (insert != null)
                    {
                        RecursiveCountObjects(insert.ReferencedBlock.Data, map);
                    }
                }
            }
        }

        private void CountObjects()
        {
            // Keyed by the drawing's own LineType objects, not by the copies, because entities and
            // layers point at the drawing's objects.
            Dictionary<LineType, LinetypePair> map = new Dictionary<LineType, LinetypePair>();

            foreach (DataGridViewRow row in Grid.Rows)
            {
                LinetypePair ltp = (LinetypePair)row.Tag;
                map.Add(ltp.First.Data, ltp);
            }

            RecursiveCountObjects(null, map);

            // layers
            LinkListNode<Layer> layer;
            // Layers count as users too, so a line type that only a layer references still cannot
            // be erased.
            for (layer = CoreAPI.CurrentDrawing.Layers.First; layer != null; layer = layer.Next)
            {
                LinetypePair ltp;
                if (map.TryGetValue(layer.Data.LineType.Data, out ltp))
                {
                    ltp.objectcount++;
                }
            }
        }

        private bool IsLineTypeModifiable(LineType lt)
        {
            // A null pattern marks the ByBlock and ByLayer entries, which have no dash sequence to
            // edit.
            if (lt.Pattern == null) // byblock, bylayer
            {
                return false;
            }
            return true;
        }
        #endregion


        private void LineTypeForm_Load(object sender, EventArgs e)
        {
            // Load runs after the constructor, so the caller's LayerMode value is honoured here
            // and not in the constructor.
            HandleLayerMode();
            UnselectAllButCurrentLineType();
        }

        /// <summary>
        /// Unselect all but current line type from list of drawing linetypes.
        /// </summary>
        private void UnselectAllButCurrentLineType()
        {
            // Picks the row whose original node is the SelectedLineType given to the constructor,
            // or the first row if none matches; an empty grid ends with nothing selected.
            DataGridViewRow selectedrow = null;
            // Unselect all
            foreach (DataGridViewRow row in Grid.Rows)
            {
                LinetypePair selectedpair = (LinetypePair)row.Tag;
                row.Selected = false;
                if (SelectedLineType == selectedpair.First)
                {
                    selectedrow = row;
                }
            }

            if (selectedrow != null)
            {
                selectedrow.Selected = true;
            }
            else
            {
                if (Grid.Rows.Count > 0)
                {
                    Grid.Rows[0].Selected = true;
                }
            }
        }

        /// <summary>
        /// Select which buttons are enabled or disabled. Layers can't include
        /// filterlinetype or scale or delete. 
        /// </summary>
        private void HandleLayerMode()
        {
            // In layer mode only single selection is allowed, scale, filter and erase are
            // disabled, and the ByLayer and ByBlock rows are removed.
            if (LayerMode)
            {
                GlobScale.Enabled = false;
                ObjScale.Enabled = false;
                button6.Enabled = false;
                btnFilter.Enabled = false;
                btnErase.Enabled = false;
                Grid.MultiSelect = false;
                btnFilter.Enabled = false;
                RemoveByLayer();
                RemoveByBlock();
            }
        }

        private void RemoveByBlock()
        {
            // The match is by node reference against the drawing's LineTypeByBlock node, not by
            // name.
            DataGridViewRow row = FindByBlockRow();
            if (row != null)
                Grid.Rows.Remove(row);
        }

        /// <summary>
        /// Find 'ByBlock' line -type from drawing. 
        /// </summary>
        /// <returns>Row object if found or null if not found.</returns>
        private DataGridViewRow FindByBlockRow()
        {
            foreach (DataGridViewRow row in Grid.Rows)
            {
                LinetypePair pair = (row.Tag as LinetypePair);
                if (pair.First == CoreAPI.CurrentDrawing.LineTypeByBlock)
                {
                    return row;
                }
            }
            return null;
        }


        private void RemoveByLayer()
        {
            // The match is by node reference against the drawing's LineTypeByLayer node, not by
            // name.
            DataGridViewRow row = FindByLayerRow();
            if (row != null)
                Grid.Rows.Remove(row);
        }

        /// <summary>
        /// Find 'ByLayer' line-type from drawing.
        /// </summary>
        /// <returns>Row object or null if not found.</returns>
        private DataGridViewRow FindByLayerRow()
        {
            foreach (DataGridViewRow row in Grid.Rows)
            {
                LinetypePair pair = (row.Tag as LinetypePair);
                if (pair.First == CoreAPI.CurrentDrawing.LineTypeByLayer)
                {
                    return row;
                }
            }
            return null;
        }

        // Find "Pen and Brush" for DataGridView Row
        private static void FindBrushAndPen(DataGridView grid,
                    DataGridViewCellPaintingEventArgs e, out Brush brush, out Pen pen)
        {
            DataGridViewCellStyle dgvstyle = grid.DefaultCellStyle;
            // Text uses the selection fore colour on selected rows so it stays readable on the
            // highlight.
            bool rowsel = grid.Rows[e.RowIndex].Selected;
            brush = new SolidBrush(rowsel ? dgvstyle.SelectionForeColor : dgvstyle.ForeColor);
            pen = new Pen(brush);
        }

        // Paint cell info
        private void Grid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // A row index of -1 is the column header, which keeps the default painting.
            if (e.RowIndex < 0) return;
            LinetypePair pair = Grid.Rows[e.RowIndex].Tag as LinetypePair;
            if (pair == null) return;
            Brush brush;
            Pen pen;
            FindBrushAndPen(Grid, e, out brush, out pen);
            LineType ltype = pair.Second;
            Font cfont = Grid.Font;
            Font boldfont = null;
            // Only the current line type row gets a bold font; that font is created on each paint
            // and disposed at the end of this handler.
            if (Grid.Rows[e.RowIndex] == currentltrow)
            {
                cfont = boldfont = new Font(cfont, FontStyle.Bold);
            }
            if (e.ColumnIndex == 0) // Name
            {
                e.PaintBackground(e.CellBounds, true);
                string name = ltype.Name;
                // Text height is measured with the regular grid font even when drawing in bold,
                // and this height is used for vertical centring.
                SizeF sz = e.Graphics.MeasureString(name, Grid.Font);
                e.Graphics.DrawString(name, cfont, brush, e.CellBounds.Left,
                        e.CellBounds.Top + e.CellBounds.Height / 2 - sz.Height / 2);
                e.Handled = true;
            }
            else if (e.ColumnIndex == 1) // description
            {
                e.PaintBackground(e.CellBounds, true);
                string text = ltype.Description;
                SizeF sz = e.Graphics.MeasureString(text, Grid.Font);
                e.Graphics.DrawString(text, cfont, brush, e.CellBounds.Left,
                        e.CellBounds.Top + e.CellBounds.Height / 2 - sz.Height / 2);

                // Sums the pattern to get one repeat's length; null or zero-sum patterns
                // (ByBlock/ByLayer) fall back to 500.
                double totlen = 0;
                if (ltype.Pattern != null)
                {
                    foreach (double l in ltype.Pattern)
                    {
                        totlen += l;
                    }
                }
                if (totlen == 0) // byblock / bylayer
                {
                    totlen = 500;
                }
                // Example: pattern {10, 5} gives totlen 15, repeats 33 and a preview 495 px wide.
                // DrawPreviewLine then receives 16 repeats, so its scale is 495 / (15*16) ≈ 2.06
                // px per unit.
                int repeats = Math.Max(1, (int)(500 / totlen));
                totlen *= repeats;
                // The preview starts 4 px after the measured description text.
                int left = e.CellBounds.Left + (int)sz.Width + 4;
                int right = left + (int)totlen;

                // Clip drawing so that there's no glitches
                Rectangle clip = new Rectangle(e.CellBounds.Left,
                        e.CellBounds.Top, e.CellBounds.Width - 4, e.CellBounds.Height);
                // Intersects with the cell minus its last 4 px, so the preview cannot draw into
                // the neighbouring cell.
                e.Graphics.SetClip(clip, System.Drawing.Drawing2D.CombineMode.Intersect);
                ltype.DrawPreviewLine(e.Graphics, pen, repeats / 2, left, right,
                        e.CellBounds.Top + e.CellBounds.Height / 2);
                e.Graphics.ResetClip();

                e.Handled = true;
            }
            else // count
            {
                e.PaintBackground(e.CellBounds, true);
                string text = pair.objectcount.ToString();
                SizeF sz = e.Graphics.MeasureString(text, Grid.Font);
                e.Graphics.DrawString(text, cfont, brush, e.CellBounds.Left,
                        e.CellBounds.Top + e.CellBounds.Height / 2 - sz.Height / 2);

                e.Handled = true;
            }
            if (boldfont != null)
            {
                boldfont.Dispose();
            }

            // The focus part is painted after the custom drawing, so the focus rectangle still
            // shows on handled cells.
            DataGridViewPaintParts parts = DataGridViewPaintParts.Focus;
            e.Paint(e.CellBounds, parts);
        }



        private void Grid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Read-only copies and the count column (index 2) are not editable. The old value is
            // captured even when the edit is cancelled.
            if ((Grid.Rows[e.RowIndex].Tag as LinetypePair).Second.ReadOnly || e.ColumnIndex >= 2)
            {
                e.Cancel = true;
            }
            currenteditvalue = (Grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value as string);
        }

        /// <summary>
        /// Test if linetype with name name exists. 
        /// </summary>
        /// <param name="name">Name to test</param>
        /// <param name="where">Output row object if found.</param>
        /// <param name="skiprow">Row to skip in compare, null to disable</param>
        /// <returns>Return true if found.</returns>
        private bool LTNameExists(string name, out DataGridViewRow where, DataGridViewRow skiprow)
        {
            // The comparison ignores case through ToUpper; skiprow lets a row be renamed to its
            // own name in different casing.
            string tname = name.ToUpper();
            foreach (DataGridViewRow row in Grid.Rows)
            {
                if (row != skiprow)
                {
                    LinetypePair lt = row.Tag as LinetypePair;
                    if (lt.Second.Name.ToUpper().CompareTo(tname) == 0)
                    {
                        where = row;
                        return true;
                    }
                }
            }
            where = null;
            return false;
        }


        /// <summary>
        /// Handler for btnAdd: it shows LoadLineTypeForm and merges the line types the user loaded
        /// into the grid.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            // Open files with found linetypes
            LoadLineTypeForm frm = new LoadLineTypeForm();
            if (frm.ShowDialog() == DialogResult.OK)
            {
                foreach (LineType lt in frm.LoadedLineTypes)
                {
                    DataGridViewRow row;
                    if (LTNameExists(lt.Name, out row, null))
                    {
                        // Any answer other than No swaps in the loaded copy while keeping First,
                        // so OK later replaces the drawing's existing line type.
                        if (MessageBox.Show(lt.Name + " " + LTF.alreadyExistsOverwrite,
                                LTF.Linetype,
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.No)
                        {
                            (row.Tag as LinetypePair).Second = lt;
                        }
                    }
                    else
                    {
                        int i = Grid.Rows.Add();
                        Grid.Rows[i].Cells[0].Value = lt.Name;
                        Grid.Rows[i].Cells[1].Value = lt.Description;
                        // A null First marks the row for AddLineType when OK runs.
                        Grid.Rows[i].Tag = new LinetypePair(null, lt);
                        Grid.Rows[i].Selected = true;
                    }
                }
            }
        }



        /// <summary>
        /// Handler for btnErase: it removes only rows that are not read-only and have a zero usage
        /// count, and reports how many rows it refused.
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            DataGridViewSelectedRowCollection rows = Grid.SelectedRows;

            int infileerror = 0;
            foreach (DataGridViewRow row in rows)
            {
                LinetypePair lt = row.Tag as LinetypePair;

                if (lt.Second.ReadOnly == false &&
                    lt.objectcount == 0)
                {
                    DataGridViewRow newcurrent;
                    // If the current line type row is erased, the bold current marker moves to the
                    // row named ByLayer when one exists.
                    if (currentltrow == row)
                    {
                        if (LTNameExists("ByLayer", out newcurrent, null))
                        {
                            currentltrow = newcurrent;
                        }
                    }

                    // Rows loaded in this session (null First) are only removed from the grid,
                    // because the drawing has no node for them yet.
                    if (lt.First != null) // In existing file
                    {
                        deleted.Add(lt.First);
                    }
                    Grid.Rows.Remove(row);
                }
                else
                {
                    infileerror++;
                }
            }
            if (infileerror != 0)
            {
                MessageBox.Show(infileerror + " " + LTF.ObjectsCouldNotBeDeleted);
            }
        }

        private void Grid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            LinetypePair lt = Grid.Rows[e.RowIndex].Tag as LinetypePair;

            DataGridViewRow otherrow;
            string newTxt = Grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value as string;
            // ValidateObjectName can rewrite newTxt through ref; if it fails, the text from the
            // start of the edit is restored.
            if (CoreUtil.ValidateObjectName(ref newTxt) == false)
            {
                MessageBox.Show(LTF.InvalidValue);
                Grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = currenteditvalue;
                return;
            }
            if (e.ColumnIndex == 0) // Name
            {
                // Names must be unique regardless of case among the other rows; a clash restores
                // the old text.
                if (LTNameExists(newTxt, out otherrow, Grid.Rows[e.RowIndex]))
                {
                    MessageBox.Show(LTF.InvalidValue);
                    Grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = currenteditvalue;
                    return;
                }
                // Only the copy changes; the drawing sees the new name when OK runs
                // ReplaceLineType.
                lt.Second.Name = newTxt;
            }
            else if (e.ColumnIndex == 1) // Description
            {
                lt.Second.Description = newTxt;
            }
        }


        /// <summary>
        /// Handler for btnOK, and also run by double-click and filter. It applies pending deletes,
        /// then replacements, then additions, then the scales.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            // Update all linetypes in selected drawing
            Drawing drw = CoreAPI.CurrentDrawing;

            // delete
            foreach (LinkListNode<LineType> node in deleted)
            {
                // Erased rows are already gone from the grid, so the loops below never reach these
                // nodes.
                drw.EraseLineType(node);
            }
            // modify
            foreach (DataGridViewRow row in Grid.Rows)
            {
                LinetypePair pair = row.Tag as LinetypePair;
                if (pair.First != null)
                {
                    // Equals compares name, description, pattern values and ReadOnly, so copies
                    // that were never changed skip ReplaceLineType.
                    if (!pair.First.Data.Equals(pair.Second))
                    {
                        drw.ReplaceLineType(pair.First, pair.Second);
                    }
                }
            }
            // add
            SelectedLineTypes.Clear();
            foreach (DataGridViewRow row in Grid.Rows)
            {
                LinetypePair pair = row.Tag as LinetypePair;
                if (pair.First == null)
                {
                    // Stores the new drawing node in First, so the selection lists below always
                    // hold drawing nodes and never null.
                    pair.First = drw.AddLineType(pair.Second);
                }
                if (row.Selected)
                {
                    SelectedLineTypes.Add(pair.First);
                }
            }

            // A line type is assigned to the drawing's selected entities only when exactly one row
            // is selected; ModifyEntities records the change under an undo caption.
            if (SelectedLineTypes.Count == 1)
            {
                var selectedlinetype = SelectedLineTypes[0];
                // Set selected linetype for entities too
                SetLineTypeForSelectedEntities(drw, selectedlinetype);
            }

            // 'Set'scale

            drw.Variables.CurrentLineTypeScale = ObjScale.Value;
            drw.Variables.GlobalLineTypeScale = GlobScale.Value;

            // This reads the first selected row; btnOK is only enabled when exactly one row is
            // selected.
            LinetypePair firstselectedpair = Grid.SelectedRows[0].Tag as LinetypePair;
            SelectedLineType = firstselectedpair.First;

            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
            Action = LineTypeFormAction.None;
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Set line type for selected entities
        /// </summary>
        /// <param name="drw">Target Drawing</param>
        /// <param name="selectedlinetype">Selected linetype</param>
        private static void SetLineTypeForSelectedEntities(Drawing drw, LinkListNode<LineType> selectedlinetype)
        {
            Selection drwsel = new Selection(drw);
            drwsel.ModifyEntities(delegate(Entity entity)
            {
                entity.LineType = selectedlinetype;
            }, CaptionLib.UndoMove);
        }


        /// <summary>
        /// Handler for the scale button: it stores both scales without touching line types and sets
        /// the ApplyScale action for the caller.
        /// </summary>
        private void button6_Click(object sender, EventArgs e)
        {
            Drawing drw = CoreAPI.CurrentDrawing;
            drw.Variables.CurrentLineTypeScale = ObjScale.Value;
            drw.Variables.GlobalLineTypeScale = GlobScale.Value;
            Action = LineTypeFormAction.ApplyScale;
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Clears Action when the form first appears, so a caller reading it after Cancel sees
        /// None.
        /// </summary>
        private void LineTypeForm_Shown(object sender, EventArgs e)
        {
            Action = LineTypeFormAction.None;
        }

        private void button2_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Handler for btnFilter: it commits the grid first so new line types get drawing nodes,
        /// then marks every model-space entity that uses a selected line type as selected. It sets
        /// flags only to true and never clears existing selections.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            button1_Click(sender, e); //When user check multiple selection and press filter, it apply changes and and change selection in DIG

            Drawing drw = CoreAPI.CurrentDrawing;

            // The dictionary is used as a set of the selected nodes; its int values are not read.
            Dictionary<LinkListNode<LineType>, int> lut = new Dictionary<LinkListNode<LineType>, int>();
            for (int i = 0; i < SelectedLineTypes.Count; i++)
            {
                lut.Add(SelectedLineTypes[i], 0);
            }

            CoreAPI.TraverseEntities(drw.ModelSpace.Data, delegate(LinkListNode<Entity> ent)
            {
                int dummy;
                if (lut.TryGetValue(ent.Data.LineType, out dummy))
                {
                    ent.Data.Selected = true;
                }
            });

            CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            Action = LineTypeFormAction.None;
            DialogResult = DialogResult.OK;
        }



        private void Grid_DoubleClick(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Double-clicking a data row acts like OK; the header row (index -1) is ignored.
        /// </summary>
        private void Grid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Double click = apply and close
            if (e.RowIndex < 0)
            {
                return;
            }
            button1_Click(sender, e);
        }

        private void Grid_SelectionChanged(object sender, EventArgs e)
        {
            // Erase and OK need exactly one selected row; filter needs at least one and is always
            // disabled in layer mode.
            bool mod = Grid.SelectedRows.Count == 1;
            btnErase.Enabled = mod;
            btnOK.Enabled = mod;
            btnFilter.Enabled = (Grid.SelectedRows.Count > 0 && !LayerMode);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the container of components created in InitializeComponent before the base
            // form disposes its controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires events: btnOK to button1_Click, btnAdd to button3_Click,
        /// btnErase to button5_Click, btnFilter to button4_Click, button6 to button6_Click and
        /// button2 as Cancel. Both scale editors are limited to the range 1e-6 to 1000.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LineTypeForm));
            this.Grid = new System.Windows.Forms.DataGridView();
            this.ColLinetype = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColObjects = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.button2 = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnErase = new System.Windows.Forms.Button();
            this.button6 = new System.Windows.Forms.Button();
            this.btnFilter = new System.Windows.Forms.Button();
            this.GlobScale = new UniEdit();
            this.ObjScale = new UniEdit();
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).BeginInit();
            this.SuspendLayout();
            // 
            // Grid
            // 
            this.Grid.AllowUserToAddRows = false;
            this.Grid.AllowUserToDeleteRows = false;
            this.Grid.AllowUserToResizeColumns = false;
            this.Grid.AllowUserToResizeRows = false;
            resources.ApplyResources(this.Grid, "Grid");
            this.Grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.Grid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColLinetype,
            this.ColDescription,
            this.ColObjects});
            this.Grid.MultiSelect = false;
            this.Grid.Name = "Grid";
            this.Grid.RowHeadersVisible = false;
            this.Grid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.Grid.RowTemplate.Height = 28;
            this.Grid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.Grid.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.Grid_CellBeginEdit);
            this.Grid.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.Grid_CellDoubleClick);
            this.Grid.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.Grid_CellEndEdit);
            this.Grid.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.Grid_CellPainting);
            this.Grid.SelectionChanged += new System.EventHandler(this.Grid_SelectionChanged);
            this.Grid.DoubleClick += new System.EventHandler(this.Grid_DoubleClick);
            // 
            // ColLinetype
            // 
            resources.ApplyResources(this.ColLinetype, "ColLinetype");
            this.ColLinetype.Name = "ColLinetype";
            // 
            // ColDescription
            // 
            resources.ApplyResources(this.ColDescription, "ColDescription");
            this.ColDescription.Name = "ColDescription";
            // 
            // ColObjects
            // 
            this.ColObjects.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.ColObjects, "ColObjects");
            this.ColObjects.Name = "ColObjects";
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, "button2");
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.button1_Click);
            // 
            // btnAdd
            // 
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.btnAdd.Image = StdBtnIcons.Add;
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.button3_Click);
            // 
            // btnErase
            // 
            resources.ApplyResources(this.btnErase, "btnErase");
            this.btnErase.Image = StdBtnIcons.Remove;
            this.btnErase.Name = "btnErase";
            this.btnErase.UseVisualStyleBackColor = true;
            this.btnErase.Click += new System.EventHandler(this.button5_Click);
            // 
            // button6
            // 
            resources.ApplyResources(this.button6, "button6");
            this.button6.Name = "button6";
            this.button6.UseVisualStyleBackColor = true;
            this.button6.Click += new System.EventHandler(this.button6_Click);
            // 
            // btnFilter
            // 
            resources.ApplyResources(this.btnFilter, "btnFilter");
            this.btnFilter.Name = "btnFilter";
            this.btnFilter.UseVisualStyleBackColor = true;
            this.btnFilter.Click += new System.EventHandler(this.button4_Click);
            // 
            // GlobScale
            // 
            resources.ApplyResources(this.GlobScale, "GlobScale");
            this.GlobScale.EditValue = 0D;
            this.GlobScale.MaxValue = 1000D;
            this.GlobScale.MaxValueEnabled = true;
            this.GlobScale.MinValue = 1E-06D;
            this.GlobScale.MinValueEnabled = true;
            this.GlobScale.Name = "GlobScale";
            this.GlobScale.TextBackColor = System.Drawing.SystemColors.Window;
            // 
            // ObjScale
            // 
            resources.ApplyResources(this.ObjScale, "ObjScale");
            this.ObjScale.EditValue = 0D;
            this.ObjScale.MaxValue = 1000D;
            this.ObjScale.MaxValueEnabled = true;
            this.ObjScale.MinValue = 1E-06D;
            this.ObjScale.MinValueEnabled = true;
            this.ObjScale.Name = "ObjScale";
            this.ObjScale.TextBackColor = System.Drawing.SystemColors.Window;
            // 
            // LineTypeForm
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.Controls.Add(this.GlobScale);
            this.Controls.Add(this.ObjScale);
            this.Controls.Add(this.button6);
            this.Controls.Add(this.btnFilter);
            this.Controls.Add(this.btnErase);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.Grid);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LineTypeForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.LineTypeForm_Load);
            this.Shown += new System.EventHandler(this.LineTypeForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
