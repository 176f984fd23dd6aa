/*
 * Replaces each selected target entity with a copy of a chosen source entity. Each copy is moved
 * so the centre of the source's extents lands on the centre of the target's. The source is picked
 * first, and cancelling either prompt leaves the drawing unchanged.
 */
using ad;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
namespace DORROTRA.CAMTools
{
    public class CommandReplace : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.ObjectReplace;
            unique_id = ajm.rus();
        }
        public void Execute()
        {
            if (!CoreAPI.GetLicInfo(ajm.jya()))
                return;

            Drawing drw = CoreAPI.GetDrawingOrExcept();

            LinkListNode<Entity> start;

            if (CoreAPI.SelectEntity(out start, LTF.SpecifySourceObject, null) == InputResult.OK)
            {
                CoreAPI.EchoLine(ajm.dkb());

                InputSelect insel = new InputSelect(LTF.SpecifyTargetObjects, null, InputSelectStyle.Reselect);
                Point2d spos = start.Data.Extents.Center;
                
                if (insel.Activate() == InputResult.OK)
                {
                    foreach (LinkListNode<Entity> cur in insel.SelectedEntites)
                    {
                        Point2d cpos = cur.Data.Extents.Center;
                        // Example: a source centre of (10, 5) and a target centre of (40, 20) give
                        // a move of (30, 15). Every copy is taken from the unmoved source.
                        Matrix2d mat = Matrix2d.CreateTranslation(cpos.x - spos.x, cpos.y - spos.y);
                        Entity copy = start.Data.Copy();
                        copy.Transform(mat);
                        CoreAPI.ReplaceEntity(drw, cur, copy);
                    }
                }
            }
        }
    }
}
