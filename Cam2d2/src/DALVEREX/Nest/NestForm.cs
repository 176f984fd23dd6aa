namespace DALVEREX.Nest
{
    using System.Windows.Forms;
    using DALVEREX.DORROTRA;

    /// <summary>
    /// The automatic nest dialog: the parts to nest with their quantities, the distance between
    /// parts (the material's to start with) and the nest direction. Nest closes it with OK, Add
    /// parts with Retry (CommandAutoNest picks more and shows it again), Close with Cancel.
    /// </summary>
    public class NestForm : Form
    {
        public NestInfo nestdata = new NestInfo(1.0);

        readonly ListBox parts = new ListBox();
        readonly TextBox distance = new TextBox();
        readonly ComboBox direction = new ComboBox();

        public NestForm(Cam2d2.Material2 mat, Cam2d2.Machine2 mac)
        {
            nestdata.PartDistance = mat.PartDistance;
            Text = LTF._Nest;
            ClientSize = new System.Drawing.Size(360, 300);
            parts.SetBounds(10, 10, 340, 190);
            Controls.Add(parts);
            Controls.Add(new Label { Text = LTF.Distance, Left = 10, Top = 213, Width = 100 });
            distance.SetBounds(115, 210, 80, 20);
            Controls.Add(distance);
            direction.DropDownStyle = ComboBoxStyle.DropDownList;
            direction.Items.AddRange(new object[] { NestDirection.Horizontal, NestDirection.Vertical, NestDirection.Auto });
            direction.SetBounds(205, 210, 145, 20);
            Controls.Add(direction);
            Button nest = new Button { Text = LTF._Nest, Left = 10, Top = 265, Width = 100 };
            nest.Click += (s, e) =>
            {
                nestdata.PartDistance = Format.ParseReal(distance.Text, nestdata.PartDistance);
                nestdata.Direction = (NestDirection)direction.SelectedItem;
                if (nestdata.Parts.Count > 0)
                    DialogResult = DialogResult.OK;
            };
            Controls.Add(nest);
            Button add = new Button { Text = LTF.SelectParts, Left = 120, Top = 265, Width = 100, DialogResult = DialogResult.Retry };
            Controls.Add(add);
            Button close = new Button { Text = LTF.Close, Left = 250, Top = 265, Width = 100, DialogResult = DialogResult.Cancel };
            Controls.Add(close);
            CancelButton = close;
        }

        public void AddPart(Cam2d2.EntityPart prt)
        {
            if (prt == null)
                return;
            foreach (NestPartInfo pi in nestdata.Parts)
                if (pi.Prt.Part.Part == prt.Part.Part)
                    return;
            nestdata.AddPart(prt);
            UpdateList();
        }

        public void Init()
        {
            distance.Text = Format.DistToString(CoreAPI.CurrentDrawing, nestdata.PartDistance, true);
            direction.SelectedItem = nestdata.Direction;
            UpdateList();
        }

        /// <summary>
        /// One line a part: its name and the quantity still to nest.
        /// </summary>
        public void UpdateList()
        {
            parts.Items.Clear();
            foreach (NestPartInfo pi in nestdata.Parts)
                parts.Items.Add(pi.Prt.Part.Part.Name + "  " + pi.Quantity);
        }
    }
}
