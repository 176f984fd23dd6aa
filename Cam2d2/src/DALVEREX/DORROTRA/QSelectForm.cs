/*
 * Builds a fixed quick-select dialog row by row, then on load fills the type and layer lists from
 * the current drawing. Callers read the chosen conditions through the read-only properties after
 * the dialog closes. Each optional numeric condition has a checkbox that says whether to apply it,
 * and the value is kept either way. The type and layer lists start with LTF.All, which the All
 * properties detect by its index.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Quick select: the conditions an entity must meet to be taken by a selection (type, part
    /// name, block, layer, colour, length and radius limits). The entity types and layers offered
    /// are those of the current drawing.
    /// </summary>
    public class QSelectForm : Form
    {
        ComboBox entitycombo = new ComboBox();
        CheckBox usepartname = new CheckBox();
        TextBox partname = new TextBox();
        TextBox blockname = new TextBox();
        ComboBox layercombo = new ComboBox();
        CheckBox usecolor = new CheckBox();
        NumericUpDown color = new NumericUpDown();
        CheckBox uselonger = new CheckBox();
        NumericUpDown longer = new NumericUpDown();
        CheckBox useshorter = new CheckBox();
        NumericUpDown shorter = new NumericUpDown();
        CheckBox uselongerradius = new CheckBox();
        NumericUpDown longerradius = new NumericUpDown();
        CheckBox useshorterradius = new CheckBox();
        NumericUpDown shorterradius = new NumericUpDown();

        public QSelectForm()
        {
            Text = "Quick select";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 330);
            entitycombo.DropDownStyle = ComboBoxStyle.DropDownList;
            layercombo.DropDownStyle = ComboBoxStyle.DropDownList;
            // The range is 0 to 257 in whole numbers, since NumericUpDown keeps no decimals by
            // default, so the int cast in SelectedColor never drops a fraction.
            color.Maximum = 257;
            // Length and radius limits take three decimals and run from 0, the NumericUpDown
            // default minimum, up to 1000000.
            foreach (NumericUpDown n in new NumericUpDown[] { longer, shorter, longerradius, shorterradius })
            {
                n.DecimalPlaces = 3;
                n.Maximum = 1000000;
            }
            // Running top edge: each AddRow adds 30, so nine rows end at 280 and the buttons sit
            // at 285, inside the 330-high client area.
            int y = 10;
            AddRow("Type", entitycombo, ref y);
            usepartname.Text = "Part name";
            AddRow(usepartname, partname, ref y);
            AddRow("Block", blockname, ref y);
            AddRow("Layer", layercombo, ref y);
            usecolor.Text = "Color";
            AddRow(usecolor, color, ref y);
            uselonger.Text = "Length at least";
            AddRow(uselonger, longer, ref y);
            useshorter.Text = "Length at most";
            AddRow(useshorter, shorter, ref y);
            uselongerradius.Text = "Radius at least";
            AddRow(uselongerradius, longerradius, ref y);
            useshorterradius.Text = "Radius at most";
            AddRow(useshorterradius, shorterradius, ref y);
            Button ok = new Button { Text = LTF.OK, DialogResult = DialogResult.OK, Location = new Point(190, y + 5), Width = 75 };
            Button cancel = new Button { Text = LTF.Cancel, DialogResult = DialogResult.Cancel, Location = new Point(272, y + 5), Width = 75 };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        void AddRow(string label, Control c, ref int y)
        {
            AddRow(new Label { Text = label }, c, ref y);
        }

        /// <summary>
        /// Labels take x 10 to 150 and inputs x 160 to 345, leaving a margin in the 360-wide area;
        /// y is then advanced for the next row.
        /// </summary>
        void AddRow(Control label, Control c, ref int y)
        {
            label.Location = new Point(10, y);
            label.Width = 140;
            c.Location = new Point(160, y);
            c.Width = 185;
            Controls.Add(label);
            Controls.Add(c);
            y += 30;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Read before Clear, which drops the selection, so a form loaded again keeps the
            // user's choice when that type or layer still exists.
            string oldtype = entitycombo.SelectedItem as string;
            string oldlayer = layercombo.SelectedItem as string;
            entitycombo.Items.Clear();
            layercombo.Items.Clear();
            // The All item goes in first, at index 0, which SelectedAll and LayerAll rely on.
            entitycombo.Items.Add(LTF.All);
            layercombo.Items.Add(LTF.All);
            Drawing drw = CoreAPI.CurrentDrawing;
            if (drw != null)
            {
                foreach (Entity ent in drw.ModelSpace.Data.Entities)
                {
                    string name = ent.GetType().Name;
                    // Drops the first six characters, the length of "Entity": a type named
                    // EntityCircle is listed as Circle, and other names stay whole.
                    if (name.StartsWith("Entity"))
                        name = name.Substring(6);
                    // One entry per type actually present in model space, in the order each is
                    // first met.
                    if (!entitycombo.Items.Contains(name))
                        entitycombo.Items.Add(name);
                }
                // Every layer is offered, even one with no entities.
                foreach (Layer layer in drw.Layers)
                    layercombo.Items.Add(layer.Name);
            }
            entitycombo.SelectedItem = oldtype != null && entitycombo.Items.Contains(oldtype) ? oldtype : LTF.All;
            layercombo.SelectedItem = oldlayer != null && layercombo.Items.Contains(oldlayer) ? oldlayer : LTF.All;
        }

        /// <summary>
        /// True for the All item at index 0 and also for no selection at -1. In those cases
        /// SelectedEntity gives the All item's text or null, so read it only when this is false.
        /// </summary>
        public bool SelectedAll { get { return entitycombo.SelectedIndex <= 0; } }
        public string SelectedEntity { get { return entitycombo.SelectedItem as string; } }
        public bool UseSelectedPartName { get { return usepartname.Checked; } }
        public string SelectedPartName { get { return partname.Text; } }
        /// <summary>
        /// No checkbox gates the block name; an untouched box gives an empty string.
        /// </summary>
        public string BlockName { get { return blockname.Text; } }
        public bool LayerAll { get { return layercombo.SelectedIndex <= 0; } }
        public string SelectedLayer { get { return layercombo.SelectedItem as string; } }
        public bool FilterByColor { get { return usecolor.Checked; } }
        public int SelectedColor { get { return (int)color.Value; } }
        public bool FilterByLonger { get { return uselonger.Checked; } }
        public double SelectedLonger { get { return (double)longer.Value; } }
        public bool FilterByShorter { get { return useshorter.Checked; } }
        public double SelectedShorter { get { return (double)shorter.Value; } }
        public bool FilterByLongerRadius { get { return uselongerradius.Checked; } }
        public double SelectedLongerRadius { get { return (double)longerradius.Value; } }
        public bool FilterByShorterRadius { get { return useshorterradius.Checked; } }
        public double SelectedShorterRadius { get { return (double)shorterradius.Value; } }
    }
}
