/*
 * Rotates a set of selected entities around a base point and can keep the originals. The combined
 * extents of the selection give the default base point, and InputRotate supplies the angle. Every
 * selected entity is converted through the rotation matrix into new entities, which are added to
 * the drawing. The user is then asked whether to keep the originals, and answering No erases them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{

	class CommandRotate: IUserCommand
	{

      public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
      {
         name = LTF.Rotate;
         unique_id = cadtext.yla();
      }
      

      public void Execute()
      {
         Drawing drw = CoreAPI.GetDrawingOrExcept();

         RotateSelect rselect = new RotateSelect();
         // Tells the selection input not to deselect the objects afterwards. The selection is
         // cleared by UnselectAll at the end of Execute.
         rselect.DeselectObjectAfter = false;

         if (rselect.Activate() == InputResult.OK)
         {
            // An empty confirmed selection returns here and skips the UnselectAll at the end.
            if (rselect.SelectedEntites.Count <= 0)
            {
               return;
            }

            // определить экстенты совокупности объектов
            Extents2d ext = new Extents2d();
            foreach (LinkListNode<Entity> l in rselect.SelectedEntites)
            {
               ext.Append(l.Data.Extents); 
            }
            
            // центр этих объетов
            Point2d centre = ext.Center;

            // задать базовую точку
            Point2d runPoint;
            InputResult res = CoreAPI.GetPoint(out runPoint, centre, LTF.SpecifyBasePoint);
            // Default is accepted as well as OK, so the default answer also goes on to the angle
            // prompt.
            if (res == InputResult.OK || res == InputResult.Default)
            {

               // запустить интерактивный ввод угла поворота
               InputRotate inpRotate = new InputRotate(LTF.SpecifyAngle, runPoint, rselect.SelectedEntites, null);
               
               if (inpRotate.Activate() == InputResult.OK)
               {
                  // Матрица поворота
                  Matrix2d m = Matrix2d.CreateRotation(inpRotate.SelectedAngle, runPoint);

                  // Вспомогательный список
                  List<Entity> newEntities = new List<Entity>();
                  // TransformConvert appends converted entities to newEntities. The originals are
                  // left in place until the question below.
                  foreach (LinkListNode<Entity> l in rselect.SelectedEntites)
                  {
                     l.Data.TransformConvert(m, newEntities);
                  }
                  
                  List<LinkListNode<Entity>> llnodes = new List<LinkListNode<Entity>>();
                  foreach (Entity e in newEntities)
                  {
                     llnodes.Add(CoreAPI.AddEntity(drw, e));
                  }
                  CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);

                  // Запрашиваем, удалять ли исходные объекты                  
                  if (MessageBox.Show(LTF.KeepOriginal, LTF.Rotate, MessageBoxButtons.YesNo) == DialogResult.No)
                  {
                     drw.EraseEntities(rselect.SelectedEntites);
                  }

                  CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
               }
            }

         }

         CoreAPI.UnselectAll();
      }
	}


   /// <summary>
   /// Adds nothing to InputSelect; both overrides only forward to the base class.
   /// </summary>
   class RotateSelect: InputSelect
      {
      public RotateSelect(): base (LTF.SelectObjects, null, InputSelectStyle.UseExisting)
      {
      }

      public override void GetCmdOptions(List<CmdOption> res)
      {
      base.GetCmdOptions(res);
   }

      public override void OnCmdOption(CmdOption opt)
      {
         base.OnCmdOption(opt);
      }

   }

}
