/*
 * Collects what a new block needs and tells the caller the next step through Action. The caller
 * fills Entities and Basepoint before showing the form. The pick buttons and OK all end the dialog
 * with DialogResult.OK and a different Action, so the caller then picks in the view or creates the
 * block, and may show the form again. Cancel ends it with DialogResult.Cancel and leaves Action as
 * it was.
 */
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    using System.Windows.Forms;

    /// <summary>
    /// The block dialog: the block's name, its objects and base point (each picked in the view:
    /// the button closes the dialog with that Action and CommandBlock shows it again), and how
    /// the objects are kept: retained, converted to an insert of the block, or deleted.
    /// </summary>
    public class CreateBlockForm : Form
    {
        /// <summary>
        /// Only meaningful when ShowDialog returned OK. Cancel does not reset it, so it may still
        /// hold the previous step.
        /// </summary>
        public CreateBlockFormAction Action;
        public Point2d Basepoint = new Point2d(0, 0);
        public List<LinkListNode<Entity>> Entities = new List<LinkListNode<Entity>>();
        public bool CreateImage;

        readonly TextBox name = new TextBox();
        readonly Label count = new Label();
        readonly Label basept = new Label();
        readonly RadioButton retain = new RadioButton();
        readonly RadioButton convert = new RadioButton();
        readonly RadioButton delete = new RadioButton();

        public string BlockName
        {
            // Trimmed, so a name of only spaces counts as empty and OK refuses it.
            get { return name.Text.Trim(); }
            set { name.Text = value; }
        }

        public CreateBlockForm()
        {
            Text = LTF.CreateBlock;
            ClientSize = new System.Drawing.Size(320, 200);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            Controls.Add(new Label { Text = LTF.Name, Left = 10, Top = 12, Width = 80 });
            name.SetBounds(95, 10, 215, 20);
            Controls.Add(name);
            AddButton(LTF.SelectObjects, 10, 40, CreateBlockFormAction.PickObjects);
            count.SetBounds(140, 44, 170, 20);
            Controls.Add(count);
            AddButton(LTF.SpecifyBasePoint, 10, 70, CreateBlockFormAction.SelectBasePoint);
            basept.SetBounds(140, 74, 170, 20);
            Controls.Add(basept);
            retain.SetBounds(10, 100, 100, 20);
            convert.SetBounds(110, 100, 100, 20);
            delete.SetBounds(210, 100, 100, 20);
            retain.Text = "Retain";
            convert.Text = "Convert";
            delete.Text = LTF.Delete;
            // Convert is the preselected way of keeping the objects.
            convert.Checked = true;
            Controls.Add(retain);
            Controls.Add(convert);
            Controls.Add(delete);
            Button ok = new Button { Text = LTF.OK, Left = 150, Top = 165, Width = 75 };
            ok.Click += (s, e) =>
            {
                // Without a name or any objects, OK does nothing and the dialog stays open.
                if (BlockName.Length == 0 || Entities.Count == 0)
                    return;
                // Retain wins over delete, and convert is taken when neither is checked.
                Close(retain.Checked ? CreateBlockFormAction.CreateBlockRetain : delete.Checked ? CreateBlockFormAction.CreateBlockDelete : CreateBlockFormAction.CreateBlockConvert);
            };
            Controls.Add(ok);
            Button cancel = new Button { Text = LTF.Cancel, Left = 235, Top = 165, Width = 75, DialogResult = DialogResult.Cancel };
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            // The labels are filled from Entities and Basepoint when the form appears, not when
            // those values are set.
            Shown += (s, e) =>
            {
                count.Text = Entities.Count.ToString();
                basept.Text = Format.PointToString(CoreAPI.CurrentDrawing, Basepoint);
            };
        }

        void AddButton(string text, int x, int y, CreateBlockFormAction action)
        {
            Button b = new Button { Text = text, Left = x, Top = y, Width = 120 };
            b.Click += (s, e) => Close(action);
            Controls.Add(b);
        }

        /// <summary>
        /// Action is set before DialogResult because setting DialogResult on a modal form ends
        /// ShowDialog, so Action already holds the step when ShowDialog returns.
        /// </summary>
        void Close(CreateBlockFormAction action)
        {
            Action = action;
            DialogResult = DialogResult.OK;
        }
    }
}
