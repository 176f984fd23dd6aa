/*
 * Scales the selected entities uniformly about the center of their combined extents. The factor is
 * the ratio of a new distance to a reference distance, both entered by the user. Scaled copies are
 * made and added to the drawing first, and only then are the originals erased.
 */
using DALVEREX.Genamo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALVEREX.DORROTRA.CAD
{
    class CommandQuickScale : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.QuickScale;
            unique_id = "COMMAND_QUICK_SCALE";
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

                // calc center point
                Extents2d xx = new Extents2d();
                foreach (LinkListNode<Entity> item in smpl.SelectedEntites)
                {
                    xx.Append(item.Data.Extents);
                }
                Point2d basePoint = xx.Center;

                // specify distance
                double oldDist;
                if (CoreAPI.GetDist(out oldDist, null, LTF.SpecifyDistance, null, null) != InputResult.OK)
                    return;

                // specify new distance
                double newDist = oldDist;
                // newDist starts as oldDist, so accepting the offered value gives a factor of 1.
                if (CoreAPI.GetDoubleDist(ref newDist, LTF.SpecifyNewDistance, 0, null, LTF.FORMAT_DOUBLEDIST) != InputResult.OK)
                    return;

                // do quickscale
                if (oldDist <= 0)
                    return;
                // Example: a reference of 10 and a new distance of 25 give a factor of 2.5 about
                // the center.
                Matrix2d m = Matrix2d.CreateScaling(newDist / oldDist, basePoint);
                List<Entity> conv_entites = new List<Entity>();
                foreach (LinkListNode<Entity> item in smpl.SelectedEntites)
                {
                    item.Data.TransformConvert(m, conv_entites);
                }
                foreach (Entity item in conv_entites)
                {
                    CoreAPI.AddEntity(drw, item);
                }
                // Erasing comes last because the conversions above read the original entities.
                drw.EraseEntities(smpl.SelectedEntites);
            }
        }
    }
}
