/*
 * Collects points interactively to extend an EntityPoly, one segment per click, in line or arc
 * mode. Each click builds a segment from the current polyline end to the clicked point and appends
 * it. It also moves the base point and the drawing's last point there, and stores the new end
 * tangent in tandir so the next arc starts from it. Options switch the mode, set the arc start
 * direction, undo the last segment or close the polyline; closing ends the input with OK. Edits
 * are followed by clearing the entity's cache and a redraw.
 */
using System;
using System.Collections.Generic;

using DALVEREX.Genamo;
using Turtle;

namespace DALVEREX.DORROTRA.CAD
{
   /// <summary>
   /// Владей свойствами InputPoint, но со своими особенностями
   /// </summary>
   class InputPolyline: InputPoint
   {
      public bool arcmode;	

      EntityPoly pl;

      Drawing drw;

      bool dir; // true, когда ждем направления

      double tandir; // Запоминается угол предыдущей дуги для кривой Безье

      /// <summary>
      /// The base point starts at the current end of pl, so tracking begins where the polyline
      /// ends.
      /// </summary>
      public InputPolyline(Drawing drw, EntityPoly pl) : base(pl.Poly.End, GetPointFlags.SetLastPoint, null)
      {
         this.pl = pl;
         this.drw = drw;
      }

      public override void OnActivate(bool active)
      {
         if (active)
         {
            CoreAPI.Echo(MakePrompt(LTF.SpecifyNextPoint, null));
         }
         base.OnActivate(active);            
      }

      public override void GetCmdOptions(List<CmdOption> res)
      {
         if (arcmode)
         {
            res.Add(new CmdOption(cadtext.zln(), LTF.Line, null, 
               CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.CommandPolylineLine)));
         }
         else
         {
            res.Add(new CmdOption(cadtext.zlo(), LTF.Arc, null, 
               CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.CommandPolylineArc)));
         }

         // Close and Undo are offered only once at least one edge exists. Direction is offered
         // only in arc mode.
         if (pl.Poly.EdgeCount > 0)
         {
            res.Add(new CmdOption(cadtext.zlp(), LTF.Close, null, 
               CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.CommandPolylineClose)));
         }

         if (arcmode)
         {
            res.Add(new CmdOption(cadtext.zlq(), LTF.Direction, null, 
               CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.CommandPolylineDirection)));
         }

         if (pl.Poly.EdgeCount > 0)
         {
            res.Add(new CmdOption(cadtext.zlr(), LTF.Undo, GlyphsCAD.Undo, 
               CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.CommandPolylineUndo)));
         }

         res.Add(null);

         base.GetCmdOptions(res);
      }

      public override void OnCmdOption(CmdOption opt)
      {
         if (opt.ID == cadtext.zlo() || opt.ID == cadtext.zln())
         {
            arcmode = !arcmode;
            CoreAPI.EchoLine(CoreAPI.NotifyString(arcmode ? LTF.Arc : LTF.Line));
            
            UpdatePoly();
         } else if (opt.ID == cadtext.zlp())
         {
            // замкнуть

            Genamo.Arc2d arc = CreateSegment(pl.Poly.Start);

            // The closing segment is built in the current mode, and only its bulge is kept,
            // written to the last node. Then Closed is set.
            pl.Poly.Last.Bulge = arc.Bulge;
            pl.Poly.Closed = true;
            BasePoint = new Point2d(arc.End);
            drw.Variables.LastPoint = new Point2d(BasePoint);

            CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Close));
            
            UpdatePoly();

            // Closing finishes the input. The return skips the overlay refresh and prompt at the
            // end of this method.
            InputResult = InputResult.OK;

            return;
         } else if (opt.ID == cadtext.zlq())
         {
            // Ждать направления
            dir = true;
            CoreAPI.EchoLine(CoreAPI.NotifyString(LTF.Direction));

            double td;
            if (CoreAPI.GetAngle(out td, BasePoint, 
               LTF.SpecifyDirection) == InputResult.OK)
            {
               tandir = td;
            }
            

            dir = false;
         } else if (opt.ID == cadtext.zlr())
         {
            // UNDO

            if (pl.Poly.EdgeCount > 0)
            {

               pl.Poly.Pop();
               // After the last edge is removed, mode, tangent and base point are restored from
               // the new last edge. With no edges left, only line mode is restored and BasePoint
               // stays as it was.
               if (pl.Poly.EdgeCount < 1)
               {
                  arcmode = false; 
               }
               else
               {
                  Genamo.Arc2d seg = pl.Poly.Arc(pl.Poly.EdgeCount-1);
                  tandir = PolyEndTangent;
                  BasePoint = PolyEndPoint;
                  arcmode = !seg.Linear;
               }
               UpdatePoly();

               drw.Variables.LastPoint = pl.Poly.End;
               CoreAPI.EchoLine("");

            }
         }
         else
         {
            base.OnCmdOption(opt);
         }

         CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);

         CoreAPI.Echo(MakePrompt(LTF.SpecifyNextPoint, null));            
      }
      void UpdatePoly()
      {
         pl.Uncache();
         CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
      }

      Genamo.Point2d PolyEndPoint
      {
         get
         {
            Poly2d pp = pl.Poly;
            // Returns Origo for a missing or empty poly, so segment building still has a start
            // point.
            if (pp == null || pp.NodeCount == 0)
            {
               return Point2d.Origo;
            }
            return pp.End;
         }
      }
      double PolyEndTangent
      {
         get
         {
            Poly2d pp = pl.Poly;
            // Returns 0 when there are no edges; otherwise it returns the end tangent of the last
            // edge.
            if (pp == null || pp.EdgeCount <= 0)
            {
               return 0;
            }
            return pp.Arc(pp.EdgeCount-1).EndTangent;
         }
      }

      Genamo.Arc2d CreateSegment(Genamo.Point2d pos)
      {
         Genamo.Arc2d res;

         // In arc mode, Arc2d.CreateSED gets the polyline end, pos and tandir. In line mode, bulge
         // 0 gives a straight segment from the end to pos.
         if (arcmode)
         {
            res = Genamo.Arc2d.CreateSED(PolyEndPoint, pos, tandir);
         } else
         {
            res = new Arc2d(PolyEndPoint, pos, 0);
         }
         return res;
      }


      protected override void OnPaintTempGraphics(XORDrawer s)
      {
         // While a direction is being picked, only the base graphics are drawn and the segment
         // preview is skipped.
         if (dir)
         {
            base.OnPaintTempGraphics(s);
            return;
         }
         
         using (EntityArc tmparc = new EntityArc(CreateSegment(s.TrackingPoint)))
         {
            // In arc mode the chord from start to end is drawn along with the arc preview.
            if (arcmode)
            {
               s.DrawWorldLine(tmparc.Arc.Start, tmparc.Arc.End);
            }
            tmparc.DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
         }

         base.OnPaintTempGraphics(s);
      }

      protected override void OnMouseDown(Genamo.Point2d pos)
      {
         // The segment is built before Add, because CreateSegment starts from the current end of
         // the polyline.
         Genamo.Arc2d arc = CreateSegment(pos);
         
         BasePoint = new Point2d(pos);
         drw.Variables.LastPoint = new Point2d(pos);

         pl.Poly.Add(arc);
         // This is read after Add, so tandir becomes the new segment's end tangent, which is the
         // start direction for the next arc.
         tandir = PolyEndTangent;
         
         UpdatePoly();
         
         CoreAPI.EchoLine(Format.PointToString(drw, pos, false));
         CoreAPI.Echo(MakePrompt(LTF.SpecifyNextPoint, null));
      }
   }
}
