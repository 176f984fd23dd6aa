/*
 * Offsets single curves one at a time. A positive distance is taken and stored as the next
 * default. The loop then keeps asking for an IOffsettable entity and a side point, and adds every
 * entity that the entity's Offset writes into a fresh list. The processed originals are reselected
 * when the loop ends.
 */
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
    internal class CommandOffset : IUserCommand
    {
        internal static OffsetGapMode gapmode;

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortcut)
        {
            name = LTF.Offset;
            unique_id = "1158";
        }

        public void Execute()
        {
            Drawing drawingOrExcept = CoreAPI.GetDrawingOrExcept();
            CoreAPI.UnselectAll();
            // Reset before OffsetDistance is shown, because its Chamfer and Arc options overwrite
            // this field.
            CommandOffset.gapmode = OffsetGapMode.Extend;
            OffsetDistance offsetDistance = new OffsetDistance(LTF.SpecifyDistance, CadAPI.Variables.DefaultOffsetDistance);
            if (offsetDistance.Activate() == InputResult.Cancel)
                return;
            Program.MainForm.ClearOptions();
            double selectedDistance = offsetDistance.SelectedDistance;
            // Zero or negative distances are rejected with a message, and nothing else happens.
            if (selectedDistance <= 0.0)
            {
                CoreAPI.WriteLine(LTF.InvalidValue);
            }
            else
            {
                CadAPI.Variables.DefaultOffsetDistance = selectedDistance;
                List<Entity> entityList1 = new List<Entity>();
                while (true)
                {
                    CoreAPI.Echo(LTF.SelectObject + Translation.CurveInputMode);
                    InputEntity inputEntity = new InputEntity();
                    inputEntity.Filter += e => e is IOffsettable;
                    if (inputEntity.Activate() != InputResult.OK)
                        break;
                    // Highlights the pick while the side point is asked for; it is cleared again
                    // after offsetting.
                    inputEntity.SelectedEntity.Data.Selected = true;
                    Point2d cursorPoint;
                    if (CoreAPI.GetPoint(out cursorPoint, null, LTF.SpecifySide, null, null, GetPointFlags.SetLastPoint) != InputResult.OK)
                    {
                        // If the side point is not given, earlier originals are reselected and the
                        // current pick also stays selected.
                        foreach (Entity entity in entityList1)
                            entity.Selected = true;
                        return;
                    }
                    // The picked point and the side point both go to Offset, which fills this list
                    // with the new entities.
                    List<Entity> entityList2 = new List<Entity>();
                    ((IOffsettable)inputEntity.SelectedEntity.Data).Offset(entityList2, selectedDistance, CommandOffset.gapmode, inputEntity.PickedPoint, cursorPoint);
                    foreach (Entity ent in entityList2)
                        CoreAPI.AddEntity(drawingOrExcept, ent);
                    inputEntity.SelectedEntity.Data.Selected = false;
                    entityList1.Add(inputEntity.SelectedEntity.Data);
                }
                foreach (Entity entity in entityList1)
                    entity.Selected = true;
            }
        }
    }
}
