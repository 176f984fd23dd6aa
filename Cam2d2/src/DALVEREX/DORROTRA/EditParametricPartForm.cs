/*
 * Shows the named numeric parameters of a ParamShape in a grid, with its thumbnail beside it, and
 * records which follow-up action the user chose. The grid is filled from shape.Params, and every
 * cell edit writes all rows back into the same shape and redraws the thumbnail, so the shape has
 * already changed when the dialog closes, even through Close. The action buttons store the
 * EditShapeAction and the check box states, then end the dialog with OK. The caller reads Action
 * and MultiInsert afterwards. SpecifyAngle and ReturnWhenDone are static, so their last choice
 * carries over to the next instance.
 */
using System;
using System.Collections.Generic;

namespace DALVEREX.DORROTRA
{
    using System.Windows.Forms;

    /// <summary>
    /// The parameters of a parametric shape, edited in a grid with the shape's picture beside it.
    /// Insert and Create image close the dialog with that Action (CommandParametricShapes acts and,
    /// for a picture or with ReturnWhenDone, shows it again); Close leaves DropDead.
    /// </summary>
    public class EditParametricPartForm : Form
    {
        /// <summary>
        /// Shared by all instances: a new form reads these into its check boxes, and only an action
        /// button writes them back.
        /// </summary>
        public static bool SpecifyAngle;
        public static bool ReturnWhenDone;

        public EditShapeAction Action;
        public bool MultiInsert;
        public PictureBox pictureBox1 = new PictureBox();

        readonly ParamShape shape;
        readonly DataGridView grid = new DataGridView();
        readonly CheckBox multi = new CheckBox();
        readonly CheckBox angle = new CheckBox();
        readonly CheckBox again = new CheckBox();

        public EditParametricPartForm(ParamShape shape)
        {
            this.shape = shape;
            Text = shape.Group + " " + shape.Name;
            ClientSize = new System.Drawing.Size(520, 330);
            grid.SetBounds(10, 10, 250, 250);
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.RowHeadersVisible = false;
            grid.Columns.Add("Name", LTF.Name);
            grid.Columns.Add("Value", LTF.Value);
            // The name cell stays read-only because ReadParams matches each row to a parameter by
            // this text.
            grid.Columns[0].ReadOnly = true;
            foreach (KeyValuePair<string, double> kv in shape.Params)
                grid.Rows.Add(kv.Key, Format.RealToStringExact(kv.Value));
            // Reads every row, not only the edited cell. The handler is attached after the rows
            // are added, so filling the grid does not trigger it.
            grid.CellValueChanged += (s, e) => { ReadParams(); ShowImage(); };
            Controls.Add(grid);
            pictureBox1.SetBounds(270, 10, 240, 250);
            pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            Controls.Add(pictureBox1);
            multi.SetBounds(10, 268, 120, 20);
            multi.Text = "Multi";
            angle.SetBounds(140, 268, 120, 20);
            angle.Text = LTF.Angle;
            angle.Checked = SpecifyAngle;
            again.SetBounds(270, 268, 240, 20);
            again.Checked = ReturnWhenDone;
            Controls.Add(multi);
            Controls.Add(angle);
            Controls.Add(again);
            AddButton(LTF.Insert, 10, EditShapeAction.Insert);
            AddButton(LTF.Image, 120, EditShapeAction.CreateImage);
            Button close = new Button { Text = LTF.Close, Left = 435, Top = 298, Width = 75, DialogResult = DialogResult.Cancel };
            // Sets DropDead before the button's DialogResult.Cancel ends the dialog. Escape
            // reaches this handler through CancelButton. Closing with the title bar's X skips it
            // and leaves Action at its current value.
            close.Click += (s, e) => Action = EditShapeAction.DropDead;
            Controls.Add(close);
            CancelButton = close;
            // Drawn on Shown rather than in the constructor, when pictureBox1 has its final client
            // size.
            Shown += (s, e) => ShowImage();
        }

        void AddButton(string text, int x, EditShapeAction action)
        {
            // The button has no DialogResult of its own. The handler sets the form's DialogResult
            // only after the values are stored, and that closes the modal dialog.
            Button b = new Button { Text = text, Left = x, Top = 298, Width = 100 };
            b.Click += (s, e) =>
            {
                // Reads the grid again so the parameters match the rows at the moment of the
                // click.
                ReadParams();
                Action = action;
                MultiInsert = multi.Checked;
                // The statics change only here, so a dialog left with Close keeps the previous
                // choices for the next one.
                SpecifyAngle = angle.Checked;
                ReturnWhenDone = again.Checked;
                DialogResult = DialogResult.OK;
            };
            Controls.Add(b);
        }

        /// <summary>
        /// The values typed in the grid become the shape's parameters (a value that does not read
        /// keeps the old one).
        /// </summary>
        void ReadParams()
        {
            foreach (DataGridViewRow row in grid.Rows)
            {
                // A row is skipped when its name cell holds no string or a name that is not a key
                // of Params.
                string key = row.Cells[0].Value as string;
                if (key != null && shape.Params.ContainsKey(key))
                    shape.Params[key] = Format.ParseReal(Convert.ToString(row.Cells[1].Value), shape.Params[key]);
            }
        }

        void ShowImage()
        {
            // The old thumbnail is kept and disposed only after the box has the new one, so the
            // box never paints a disposed image.
            System.Drawing.Image old = pictureBox1.Image;
            // The thumbnail size is the box's client area in pixels. With no border, the 240 x 250
            // bounds give a 240 x 250 picture.
            pictureBox1.Image = shape.GetThumbnail(pictureBox1.ClientSize.Width, pictureBox1.ClientSize.Height);
            if (old != null)
                old.Dispose();
        }
    }
}
