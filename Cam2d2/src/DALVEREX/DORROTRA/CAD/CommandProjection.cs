/*
 * Stretches one selected entity as an oblique projection. The user picks the entity, a base point,
 * a direction and a tilt angle. The entity is then replaced by the converted copies that
 * TransformConvert produces under a matrix built from those inputs. The last direction and tilt
 * are kept in static fields and offered as defaults next time.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
   class CommandProjection: IUserCommand
	{
      public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
         name = LTF.Projection;
         unique_id = cadtext.ykw();
		}

      /// <summary>
      /// These are shared by all runs of the command. They start at a 45 degree tilt and 0
      /// direction, and afterwards keep the last values entered.
      /// </summary>
      static double tiltangle = Math.PI/4;
      static double rotation = 0;

      public void Execute()
      {
         // выделяем объект
         LinkListNode<Entity> ll;
         if (CoreAPI.SelectEntity(out ll, LTF.SelectObject) != InputResult.OK)
         {
            return;
         }

         // Выбираем центр переноса
         Genamo.Point2d pt;

         if (CoreAPI.GetPoint(out pt, ll.Data.Extents.Center, LTF.SpecifyBasePoint, null, null) == InputResult.Cancel)
         {
            return;
         }

         // Получаем направление

         if (CoreAPI.GetAngle(out rotation, pt, LTF.SpecifyDirection, rotation) == InputResult.Cancel)
         {
            return;
         }
         if (CoreAPI.GetAngle(out tiltangle, pt, LTF.SpecifyAngle, tiltangle) == InputResult.Cancel)
         {
            return;
         } 
         // Tilts above 89 degrees are rejected, because the stretch factor 1/cos(tilt) grows
         // without bound as the tilt approaches 90.
         if (tiltangle*180/Math.PI > 89)
         {
            System.Windows.Forms.MessageBox.Show(LTF.InvalidValue);  
            return;
         }
         
         // Строим матрицу преобразования

         Matrix2d m = Matrix2d.CreateTranslation(-pt.x, -pt.y);
         // The factors are multiplied in this order: move pt to the origin, rotate by -rotation,
         // stretch, rotate back, move back.
         m = m* Matrix2d.CreateRotation(-rotation);
         // The stretch along the chosen direction is 1/cos(tilt). For a tilt of 60 degrees cos is
         // 0.5, so lengths double, while the other axis keeps scale 1.
         m = m* Matrix2d.CreateScaling(1/Math.Cos(tiltangle), 1);
         m = m* Matrix2d.CreateRotation(rotation);
         m = m* Matrix2d.CreateTranslation(pt.x, pt.y);

         // трансформируем объект по матрице

         List<Entity> lenties = new List<Entity>();

         // Converted results are appended to lenties and added to the drawing. The original is
         // erased only after that.
         ll.Data.TransformConvert(m, lenties);

         // Добавляем преобразованные объекты в текущий чертеж

         foreach (Entity e in lenties)
         {
            CoreAPI.AddEntity(CoreAPI.CurrentDrawing, e);
         }

         // удаляем исходный объект
         
         CoreAPI.CurrentDrawing.EraseEntity(ll);

      }

	}
}
