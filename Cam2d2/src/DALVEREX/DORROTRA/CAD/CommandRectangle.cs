/*
 * Draws a rectangle and adds it as a polyline in the current colour. InputRectangle works as a
 * point-input state machine: the first click or the default key fixes one corner, and the second
 * click fixes the opposite corner and builds respoly. Meanwhile a rubber-band outline and the
 * width and height follow the cursor. Before the first corner it also offers two other modes, a
 * box around selected objects and a rectangle from centre, side lengths and angle.
 * CommandRectangleBB and CommandRectangleXYC call these modes directly. Each path sets respoly
 * before returning OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using DALVEREX.Genamo;
using Turtle;

namespace DALVEREX.DORROTRA.CAD
{
   class CommandRectangle: IUserCommand 
   {
	   public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortcut)
	   {
		   name = LTF.Rectangle;
		   unique_id = cadtext.ykx();
	   }

      public void Execute()
      {
		   Drawing drw = CoreAPI.GetDrawingOrExcept();

         // The selection is cleared before input starts. RectangleBB below does not do this, so a
         // prior selection is still there when its InputSelect is created.
         CoreAPI.UnselectAll();			

         InputRectangle inprec = new InputRectangle(drw);
         
         // respoly is read only on OK, so a cancel at any step adds nothing.
         if (inprec.Activate() == InputResult.OK)
         {
			   CadAPI.AddPoly(inprec.respoly, CadColor.CurrentColor);
         }
	   }

      /// <summary>
      /// Прямоугольная область
      /// </summary>
      internal static void RectangleBB()
      {
         Drawing drw = CoreAPI.GetDrawingOrExcept();
         InputRectangle inprec = new InputRectangle(drw);

         // Calls the box routine directly, without the two-corner input loop.
         if (inprec.RectangleBox() == InputResult.OK)
         {
            CadAPI.AddPoly(inprec.respoly, CadColor.CurrentColor);
         }
      }

      /// <summary>
      /// Прямоугольник по центру и длинам сторон
      /// </summary>
      internal static void RectangleXYC()
      {
         Drawing drw = CoreAPI.GetDrawingOrExcept();
         InputRectangle inprec = new InputRectangle(drw);

         
         if (inprec.RectangleXYC() == InputResult.OK)
         {
            CadAPI.AddPoly(inprec.respoly, CadColor.CurrentColor);
         }	   
      }
   }

   class InputRectangle: InputPoint
   {

      /// <summary>
      /// Set to true only when the box option is chosen from the option list. The direct
      /// RectangleBB path leaves it false.
      /// </summary>
      public bool boxmode;      

      Point2d corner1, corner2; // две точки по диагонали прямоугольника

      /// <summary>
      /// Counts clicks: 0 before the first corner, 1 while waiting for the opposite one. The second
      /// click completes the input.
      /// </summary>
      int state; // 0 - ждем первую точку

      Drawing drw;
      
      /// <summary>
      /// Отдает прямоугольный полигон из класса
      /// </summary>
      public Poly2d respoly;

      internal InputRectangle(Drawing drw):base(null, GetPointFlags.SetLastPoint, null)
      {
         this.drw = drw;
      }

      public override void GetCmdOptions(List<CmdOption> res)
      {
         // The two alternative modes are offered only before the first corner is picked.
         if (state == 0)
         {
            res.Add(new CmdOption(cadtext.zls(), LTF.RectangleXYC, GlyphsCAD.rectanglexyc, 
               CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.CommandRectangleXYC)));
            res.Add(new CmdOption(cadtext.zlt(), LTF.BoundingBox, GlyphsCAD.rectanglebb, 
               CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.CommandRectangleBox)));
            res.Add(null);
         }

         base.GetCmdOptions(res);
      }

      public override void OnCmdOption(CmdOption opt)
      {
         // Each option runs its own nested prompts and stores their outcome as this input's
         // result, so a cancel inside it cancels the rectangle too.
         if (opt.ID == cadtext.zls())
         {
            InputResult = RectangleXYC();
          } else if (opt.ID == cadtext.zlt())
         {
            boxmode = true;
            InputResult = RectangleBox();
         } else
         {
            base.OnCmdOption(opt);
         }
      }

      public InputResult RectangleBox()
      {
         CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.BoundingBox));
         InputSelect inpSelect = new InputSelect(LTF.SelectObjects, null, InputSelectStyle.UseExisting);
         if (inpSelect.Activate() == InputResult.OK)
         {
            // The extents of all picked entities are merged. If the result is not Valid, the
            // routine cancels even though the selection was confirmed.
            Extents2d ext = new Extents2d();
            foreach (LinkListNode<Entity> node in inpSelect.SelectedEntites)
            {
               ext.Append(node.Data.Extents);
            }
            if (ext.Valid)
            {
               corner1 = ext.BottomLeft;
               corner2 = ext.TopRight;
               // The first region of the merged box is taken. Its corners are bottom-left and
               // top-right, so this rectangle is always axis-aligned.
               respoly = new Poly2d(new Extents2d(corner1, corner2).ToRegion(0)[0]);
               return InputResult.OK;
            }
         }
         return InputResult.Cancel;
      }

      public InputResult RectangleXYC()
      {
         CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.RectangleXYC));
         double Xwidth;
         if (CoreAPI.GetDist(out Xwidth, null, LTF.SpecifyXLength) != InputResult.OK)
         {
            return InputResult.Cancel;
         }
         double Yheight;
         if (CoreAPI.GetDist(out Yheight, null, LTF.SpecifyYLength) != InputResult.OK)
         {
            return InputResult.Cancel;
         }
         // This template is centred on the origin and used only for the preview that follows the
         // cursor while the centre is chosen.
         Poly2d tmppoly = 
            new Extents2d(new Point2d(-Xwidth / 2, -Yheight / 2), new Point2d(Xwidth / 2, Yheight / 2)).ToRegion(0)[0];

         Point2d center;
         if (CoreAPI.GetPoint(out center, null, LTF.SpecifyCenter, delegate(XORDrawer s)
         {
            EntityPoly ppoly = new EntityPoly(tmppoly);
            ppoly.Transform(Matrix2d.CreateTranslation(s.TrackingPoint.X, s.TrackingPoint.Y));
            ppoly.DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), 
                                            DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
         }) == InputResult.OK)
         {
            // The corners are the centre minus and plus half the sizes. For X 40, Y 20 and centre
            // (100,50) they are (80,40) and (120,60).
            corner1 = new Point2d(center.X - Xwidth / 2, center.Y - Yheight / 2);
            corner2 = new Point2d(center.X + Xwidth / 2, center.Y + Yheight / 2);
            respoly = new Poly2d(new Extents2d(corner1, corner2).ToRegion(0)[0]);
            double angle;
            double initangle = 0;
            // The preview rotates by the angle from the centre to the cursor, starting from 0.
            // Only Cancel aborts; any other result rotates respoly by the returned angle around
            // the centre.
            if (CoreAPI.GetAngle(out angle, center, LTF.SpecifyAngle, initangle, delegate(XORDrawer s)
            {
               EntityPoly ppoly = new EntityPoly(respoly);
               ppoly.Transform(Matrix2d.CreateRotation(center.Angle(s.TrackingPoint), center));
               ppoly.DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), 
                                                DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
            })== InputResult.Cancel)
            {
               return InputResult.Cancel;
            }
            respoly.Rotate(angle, center);
            return InputResult.OK;
         }
         else
         {
            return InputResult.Cancel;
         }
      }
      
      protected override void OnMouseDown(Point2d pos)
      {     
         CoreAPI.EchoLine(Format.PointToString(drw, pos, false));
         // The first click stores corner1 and asks for the opposite corner. Any later click stores
         // corner2, builds respoly and ends the input with OK.
         state++;
         if (state == 1)
         {
            corner1 = pos;
            CoreAPI.Echo(MakePrompt(LTF.SpecifyOppositeCorner, null));
         } else if (state > 1)
         {
            corner2 = pos;
            respoly = new Poly2d(new Extents2d(corner1, corner2).ToRegion(0)[0]);
            InputResult = InputResult.OK;
         } 
      }
		
      public override void OnKeyDown(KeyEventArgs ke)
      {
         // Before any click, the default key takes the origin as the first corner, which is the
         // value shown in the first prompt. It also records that corner as the drawing's last
         // point.
         if (CoreAPI.IsDefaultKey(ke) && state == 0)
         {
            corner1 = Point2d.Origo;
            CoreAPI.CurrentDrawing.Variables.LastPoint = corner1;
            state = 1;
            CoreAPI.EchoLine(Format.PointToString(drw, corner1, false));
            CoreAPI.Echo(MakePrompt(LTF.SpecifyOppositeCorner, null));
            // The overlay is refreshed so the state 1 outline is drawn from the new corner.
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
         } else
         {
            base.OnKeyDown(ke);
         }
      }

      protected override void OnPaintTempGraphics(XORDrawer s)
      {
         // In state 1 the outline runs through corner1, (cursor X, corner1 Y), the cursor and
         // (corner1 X, cursor Y), then back to corner1.
         if (state == 1)
         {
            Point2d p1 = new Point2d(s.TrackingPoint.X, corner1.Y);
            Point2d p2 = new Point2d(corner1.X , s.TrackingPoint.Y);

            s.DrawWorldLine(corner1, p1);
            s.DrawWorldLine(p1, s.TrackingPoint);
            s.DrawWorldLine(s.TrackingPoint, p2);

            s.DrawWorldLine(p2, corner1);
         }
         base.OnPaintTempGraphics (s);
      }

      public override string GetRunningText(Point2d cursorpos)
      {
         if (state < 1)
         {
            return base.GetRunningText(cursorpos);
         }
         // Shows unsigned side lengths. Corner1 (10,5) and cursor (4,9) give 6 and 4.
         double wx = Math.Abs(cursorpos.x - corner1.x);
         double wy = Math.Abs(cursorpos.y - corner1.y);
         return Format.DistToString(CoreAPI.CurrentDrawing, wx, true, false) + cadtext.iym() + Format.DistToString(CoreAPI.CurrentDrawing, wy, true, false);

      }

      public override void OnActivate(bool active)
      {
         if (active)
         {
            // The first prompt shows the origin, which OnKeyDown uses as the default first corner.
            CoreAPI.Echo(MakePrompt(LTF.SpecifyFirstCorner,
               Format.PointToString(drw, Point2d.Origo, false)));
         }
         base.OnActivate(active);
      }
   }

   public class CommandRectangleBB: IUserCommand
   {
      public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
      {
         name = LTF.Rectangle;
         unique_id = cadtext.yky();
      }

      public void Execute()
      {
         CommandRectangle.RectangleBB();
      }
   }

   public class CommandRectangleXYC: IUserCommand
   {
      public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
      {
         name = LTF.Rectangle;
         unique_id = cadtext.ykz();
      }

      public void Execute()
      {
         CommandRectangle.RectangleXYC();
      }
   }

}
