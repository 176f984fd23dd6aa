/*
 * Opens a polyline editor dialog for one polyline. Execute checks the current selection, and if it
 * is not a single polyline, it clears the selection and asks the user to pick one. Apply then
 * shows the editor form through a non-modal input whose world redraw also paints the form's edge
 * highlight. It redraws the view once the form is closed and disposed.
 */
using System.Windows.Forms;
using DALVEREX.Genamo;
using Turtle;

namespace DALVEREX.DORROTRA.CAD
{
   public class CommandPolylineEditor: IUserCommand
   {
      public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
      {
         name = LTF.PolylineEditor;
         unique_id = cadtext.ykv();
      }

      /// <summary>
      /// Проверяем, что выбран ровно один объект; если это полилиния,
      /// возвращаем её узел.
      /// </summary>
      bool GetAlreadySelectedPline(Drawing drw, out LinkListNode<Entity> res)
      {
         int count = 0; // Количество выбранных Entity
         res = null;             

         // Scans every entity in model space and counts the selected ones, remembering the node of
         // a selected EntityPoly.
         for (LinkListNode<Entity> node = drw.ModelSpace.Data.Entities.First; node != null; node = node.Next)
         {
            Entity obj = node.Data;                    

            if (obj.Selected)
            {
               count++;
               
               // With two or more selected entities there is no single target, so res is reset
               // even if an earlier one was a polyline.
               if (count > 1)
               {
                  res = null;
                  return false;
               }

               if (obj is EntityPoly)
               {
                  res = node;
               }
            }
         }

         // No selection returns false. Exactly one selected entity returns true even when it is
         // not a polyline, and in that case res stays null.
         if (count == 0)
         {
            return false;
         }

         return true;
         
      }

      //- IUserCommand override
      public void Execute()
      {
         Drawing drw = CoreAPI.GetDrawingOrExcept();

         LinkListNode<Entity> node;
         
         // The return value is ignored and only node is used, so a single non-polyline selection
         // also falls through to the prompt below.
         GetAlreadySelectedPline(drw, out node);

         // The selection is cleared on both paths, so the pick prompt starts from an empty
         // selection.
         CoreAPI.UnselectAll();

         if (node == null)
         {
            //++ Ждем выделения PolyLine...
            if (CoreAPI.SelectEntity(out node, LTF.SelectPolyline, null, delegate(Entity e)
                                                                         {
                                                                            return e is EntityPoly;
                                                                         }) != InputResult.OK)
            {
               return;
            }
         }
         
         // Редактируем
         Apply(node);
      }

      public static void Apply(LinkListNode<Entity> pl)
      {
         using (PolylineEditorForm frm = new PolylineEditorForm(pl))
         {
            InputPEdit inp = new InputPEdit(frm);
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
            
            inp.Activate();
         }
         // A full redraw after the form is disposed, so the view no longer comes from the edit
         // input's redraw.
         CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
      }

      internal class InputPEdit: InputNonModalDialog
      {
         public InputPEdit (Form frm): base(frm)
         {
         }

         public override void OnRedrawWorld(Painter p)
         {
            // The normal world is drawn first, then the form's highlighted edge is drawn over it.
            base.OnRedrawWorld (p);
            ((PolylineEditorForm)frm).HighlightEdge(p);
         }
      }
   }
}
