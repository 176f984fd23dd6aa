/*
 * Runs the curved-text command. It checks the license and clears the selection, then has
 * ObjectCursorPicker pick an entity and a point on it. TextHeightAndSide then asks for the text
 * height and side, and the polyline is reversed for the outside side. The polyline, point and
 * height go to CurvedTextInteraction, which takes the typing. Any input step that does not return
 * OK ends the command before anything is written.
 */
using System;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.DORROTRA.SignMaker.FontTracer;

namespace DALVEREX.DORROTRA.SignMaker.CurvedText
{
	public class CommandCurvedText : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.CurvedText;
			unique_id = UID.CurvedText;
		}
		
		public void Execute()
		{
			if (!CoreAPI.CheckLicense(UID.CurvedText))
				return;

			Drawing drw = CoreAPI.GetDrawingOrExcept();
			CoreAPI.UnselectAll();
			
			// 対象オブジェクト(2次元エンティティ)とカーソル位置を入力
			ObjectCursorPicker pick = new ObjectCursorPicker();
			if (pick.Activate() != InputResult.OK)
				return;
			
			Point2d cursorpoint = pick.GetCursorPoint();

			Poly2d basePoly = pick.GetPoly();

			// 文字高さと、ポリラインの法線方向を指定
			TextHeightAndSide heightSideInput = new TextHeightAndSide(cursorpoint, basePoly);
			if (heightSideInput.Activate() != InputResult.OK)
				return;
			
			// 外側に文字を書くならば、ポリラインを反転させる
			if (heightSideInput.TextSide == Side.Outside) {
				// The reversal must happen here, because CurvedTextInteraction gets the polyline
				// as it stands when it is built.
				basePoly.Reverse();
			}

			CurvedTextInteraction textinteraction =
				new CurvedTextInteraction(drw,
				                          basePoly,
				                          cursorpoint, heightSideInput.TextHeight);
			textinteraction.Activate();
		}
		
		class MarkerLineDrawer
		{
			public MarkerLineDrawer(Drawing drawing)
			{
				// Adds one region per model-space entity, in list order, so the painted line goes
				// to the nearest of all of them.
				closest = new Closest2d<Region2d>();
				for (LinkListNode<Entity> entity = drawing.ModelSpace.Data.Entities.First; entity != null; entity = entity.Next) {
					closest.Add(entity.Data.ToRegion());
				}
			}
			
			public void Paint(XORDrawer drawer)
			{
				Point2d tkpos = drawer.TrackingPoint;
				// FromPoint picks the region nearest the tracking point, and ClosestPoint then
				// gives the foot on that region.
				Point2d vpos = closest.FromPoint(tkpos).ClosestPoint(tkpos);
				drawer.DrawWorldLine(drawer.TrackingPoint, vpos);
			}
			
			Closest2d<Region2d> closest;
		}
	}
}
