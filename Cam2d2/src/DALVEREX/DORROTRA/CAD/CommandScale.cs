/*
 * Scales the selected entities about a user-chosen base point, with separate X and Y factors taken
 * from an interactive scale input. Converted copies are added to the drawing before the originals
 * are erased.
 */
using DALVEREX.Genamo;
using System.Collections.Generic;
using System.Linq;
namespace DALVEREX.DORROTRA.CAD
{
    class CommandScale : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.Scale;
            unique_id = "COMMAND_SCALE";
        }
        public void Execute()
        {
            Drawing drw = CoreAPI.GetDrawingOrExcept();
            InputSelect smpl = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
            if (smpl.Activate() == InputResult.OK)
            {
                // no entities yet
                if (smpl.SelectedEntites.Count <= 0)
                {
                    return;
                }
                // specify base point
                Point2d basept;
                Extents2d xx = new Extents2d();
                foreach (LinkListNode<Entity> item in smpl.SelectedEntites)
                {
                    xx.Append(item.Data.Extents);
                }

                // The center of all selected extents is offered as the default base point.
                Point2d cp = xx.Center;
                InputResult ok = CoreAPI.GetPoint(out basept, cp, LTF.SpecifyBasePoint, null, null, GetPointFlags.SetLastPoint);
                // Both OK and Default continue, and the chosen point is stored as the drawing's
                // last point before the scale prompt starts.
                if (ok == InputResult.OK || ok == InputResult.Default)
                {
                    CoreAPI.CurrentDrawing.Variables.LastPoint = basept;
                    // InputScale receives the base point and the selection, and its XScale and
                    // YScale are used only after it returns OK.
                    InputScale insc = new InputScale(basept, smpl.SelectedEntites, null);
                    if (insc.Activate() == InputResult.OK)
                    {
                        // Example: XScale 2 and YScale 0.5 about (10, 0) move (12, 4) to (14, 2).
                        Matrix2d m = Matrix2d.CreateScaling(insc.XScale, insc.YScale, basept);
                        List<Entity> conv_entites = new List<Entity>();
                        foreach (LinkListNode<Entity> item in smpl.SelectedEntites)
                        {
                            item.Data.TransformConvert(m, conv_entites);
                        }
                        foreach (Entity item in conv_entites)
                        {
                            CoreAPI.AddEntity(drw, item);
                        }
                        // The originals are erased only after all conversions, because
                        // TransformConvert reads them.
                        drw.EraseEntities(smpl.SelectedEntites);
                    }
                }
            }
        }
    }
}
