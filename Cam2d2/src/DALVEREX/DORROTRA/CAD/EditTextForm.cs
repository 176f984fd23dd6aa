namespace DALVEREX.DORROTRA.CAD
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using DALVEREX.Genamo;

    /// <summary>
    /// The text and height of the selected texts, changed together (undoable).
    /// </summary>
    public class EditTextForm : CadInputForm
    {
        readonly TextBox text = new TextBox { Multiline = true, Height = 80, AcceptsReturn = true };
        readonly TextBox height = new TextBox();

        public EditTextForm() : base(LTF.Text)
        {
            AddRow(LTF.Text, text);
            AddRow(LTF.Height, height);
        }

        public void ShowEditText(List<LinkListNode<Entity>> texts)
        {
            if (texts.Count == 0)
                return;
            EntityText first = (EntityText)texts[0].Data;
            text.Text = first.Text.Replace("\n", Environment.NewLine);
            height.Text = CadInputForm.WriteDouble(first.Height);
            if (ShowDialog(Program.MainForm) != DialogResult.OK)
                return;
            double h;
            bool newheight = CadInputForm.ReadDouble(height, out h) && h > 0;
            Drawing drw = CoreAPI.GetDrawingOrExcept();
            foreach (LinkListNode<Entity> e in texts)
            {
                EntityText et = (EntityText)e.Data.Copy();
                et.Text = text.Text.Replace("\r\n", "\n");
                if (newheight)
                    et.Height = h;
                CoreAPI.ReplaceEntity(drw, e, et);
            }
            CoreAPI.Redraw();
        }
    }
}
