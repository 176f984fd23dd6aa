/*
 * Builds a named block definition from chosen entities through a dialog that stays open while the
 * user picks objects or a base point. Each pick feeds the form, which then reopens. A create
 * action copies the entities into the definition, shifted so the base point sits at the origin,
 * and may erase the originals or replace them with an insert of the new block.
 */
using System;
using System.Windows.Forms;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    public class CommandBlock : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.CreateBlock;
            unique_id = ad.ajm.xge();
        }
        public void Execute()
        {
            Drawing dwg = CoreAPI.GetDrawingOrExcept();
            CoreAPI.UnselectAll();
            CreateBlockForm form = new CreateBlockForm();
            // Closing the dialog with anything but OK ends the command without creating anything.
            while (form.ShowDialog() == DialogResult.OK)
            {
                if (form.Action == CreateBlockFormAction.PickObjects)
                {
                    InputSelect select = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.Reselect);
                    if (select.Activate() == InputResult.OK && select.SelectedEntites.Count > 0)
                    {
                        form.Entities = select.SelectedEntites;
                        form.CreateImage = true;
                    }
                }
                else if (form.Action == CreateBlockFormAction.SelectBasePoint)
                {
                    Point2d p;
                    if (CoreAPI.GetPoint(out p, null, LTF.SpecifyBasePoint, null, null, GetPointFlags.SetLastPoint) == InputResult.OK)
                    {
                        form.Basepoint = p;
                    }
                }
                else if (form.Action == CreateBlockFormAction.CreateBlockConvert || form.Action == CreateBlockFormAction.CreateBlockDelete || form.Action == CreateBlockFormAction.CreateBlockRetain)
                {
                    BlockDefinition bkdef = new BlockDefinition(form.BlockName);
                    bool exists = false;
                    LinkListNode<BlockDefinition> node = dwg.BlockByName(form.BlockName);

                    // An existing block with the same name is replaced in place rather than
                    // duplicated, and exists records this for the exit below.
                    if (node == null)
                        node = dwg.AddBlock(bkdef);
                    else
                    {
                        exists = true;
                        dwg.ReplaceBlock(node, bkdef);
                    }
                    // Translating by the negated base point makes it the block's origin; with a
                    // base point of (5, 3), an entity at (5, 3) moves to (0, 0).
                    Matrix2d mat = Matrix2d.CreateTranslation(-form.Basepoint.x, -form.Basepoint.y);
                    foreach (LinkListNode<Entity> n in form.Entities)
                    {
                        // Copies are transformed and added, so the source entities stay as they
                        // were for the erase-or-keep step that follows.
                        Entity et = n.Data.Copy();
                        et.Transform(mat);
                        dwg.AddEntity(node, et);
                    }
                    if (form.Action == CreateBlockFormAction.CreateBlockConvert || form.Action == CreateBlockFormAction.CreateBlockDelete)
                    {
                        dwg.EraseEntities(form.Entities);
                        CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
                    }
                    // Only Convert places an insert, at the original base point, so the drawing
                    // looks the same but now refers to the block.
                    if (form.Action == CreateBlockFormAction.CreateBlockConvert)
                    {
                        EntityInsert eins = new EntityInsert(node, form.Basepoint, 0, 1, 1);
                        CoreAPI.AddEntity(dwg, eins);
                    }
                    // Both branches end the command; only a replaced block gets the extra redraw.
                    if (!exists)
                        break;
                    CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
                    return;
                }
                else throw new System.Exception(ad.ajm.xgf());
            }
        }

    }//end cls
}
