/*
 * Lets the user pick drawing entities and push them around interactively through InputBump, with a
 * tooltip listing the key bindings. Execute checks the CAM licence, the material and machine, a
 * drawing and a selection; Apply can also be called directly with entities and a collision-check
 * flag. The part-distance mode and custom distance survive between runs through static fields and
 * the drawing's CustomBumpDist variable. After the bump loop ends, parts placed on sheets beyond
 * their required quantity are left selected.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
    public class CommandBump : IUserCommand
    {
        /// <summary>
        /// Kept across invocations so the next bump starts in the part-distance mode last chosen.
        /// </summary>
        static int partdist = 0;
        /// <summary>
        /// Used only when the drawing has no stored custom distance; starts at 0.
        /// </summary>
        static double dist3;

        #region IUserCommand Members
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Bump;
            unique_id = "D2F96C13-372D-4041-86C9-6EB8E99961F0";
        }

        public void Execute()
        {
            // Without the CAM module feature, or without a material and machine, the command does
            // nothing.
            if (!CoreAPI.CheckDorrotraFeatures(licenseFeature.CamModule))
                return;

            Machine2 mac; Material2 mat;
            if (!CamAPI.GetMatMac(out mat, out mac))
                return;

            CoreAPI.GetDrawingOrExcept();

            InputSelect inSel = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
            // Sheets and points are excluded from the selection.
            inSel.Filter += (e) => { return (!(e is EntitySheet) && !(e is EntityPoint)); };
            if (inSel.Activate() == InputResult.Cancel)
                return;

            Apply(inSel.SelectedEntites, false);
        }

        public static void Apply(List<LinkListNode<Entity>> ents, bool nocollisioncheck)
        {
            ToolTip tt = new ToolTip();
            string hint = "";
            hint += "<b>Left/Right :</b> " + LTF.Rotate + " 15°<br/>";
            hint += "<b>Up/Down :</b> " + LTF.Rotate + " 90°<br/>";
            hint += "<b>Shift Left/Right :</b> " + LTF.Rotate + " 1°<br/>";
            hint += "<b>Ctrl Left/Right :</b> " + LTF.RotateSmooth + " 0.1°<br/>";
            hint += "<b>Shift+Ctrl Left/Right:</b> " + LTF.RotateSmooth + " 0.01°<br/>";
            hint += "<b>V :</b> " + LTF.Mirror + " " + LTF.Vertical + " 0.01°<br/>";
            hint += "<b>H :</b> " + LTF.Mirror + " " + LTF.Horizontal + " 0.01°<br/>";
            hint += "<b>R :</b> " + LTF.Reset + "<br/>";
            hint += "<b>M :</b> " + LTF.ToggleMoveCopy + "<br/>";
            hint += "<b>Z :</b> " + LTF.Undo + "<br/>";
            hint += "<b>L :</b> " + LTF.Align + "<br/>";
            hint += "<b>F1 :</b> " + LTF.ToggleAccuracy + "<br/>";
            hint += "<b>F2 :</b> " + LTF.TogglePartDistance + "<br/>";
            hint += "<b>F3 :</b> " + LTF.CustomDistance + "<br/>";
            hint += "<b>F4 :</b> " + LTF.ToggleColor + "<br/>";
            // A duration of int.MaxValue keeps the help visible until it is hidden explicitly
            // after the loop.
            tt.Show(hint, Program.MainForm, Program.MainForm.MainPanel.PointToScreen(new System.Drawing.Point(10, 10)), int.MaxValue);

            var drawing = CoreAPI.CurrentDrawing;
            // A negative stored value, for example -1, means none is stored, so the static dist3
            // is kept.
            if (drawing.Variables.CustomBumpDist >= 0)
                dist3 = drawing.Variables.CustomBumpDist;
            InputBump inp = new InputBump(drawing, ents, nocollisioncheck, partdist, dist3);
            while (inp.Activate() == InputResult.OK) ;
            partdist = inp.partdist;
            dist3 = inp.dist3;
            // Storing the distance in the drawing lets a later run on this drawing start from it.
            drawing.Variables.CustomBumpDist = inp.dist3;
            tt.Hide(Program.MainForm);


            var counts = CamAPI.CountPartsOnSheets();
            var l = inp.Nested;
            // Reversing means the most recently nested entities are checked first. Example:
            // quantity 2 with 3 on sheets; the first part visited has 3 > 2, so its count drops to
            // 2 and it is selected; the next has 2 > 2 false and stays unselected.
            l.Reverse();
            foreach (var ent in l)
            {
                if (ent.Data is EntityPart)
                {
                    var part = ent.Data as EntityPart;
                    int count = part.Part.Part.Quantity;
                    // Parts missing from the sheet counts are never selected.
                    if (counts.ContainsKey(part.Part.Part.guid) && counts[part.Part.Part.guid] > count)
                    {
                        counts[part.Part.Part.guid]--;
                        ent.Data.Selected = true;
                    }
                }
            };
        }
        #endregion
    }
}
