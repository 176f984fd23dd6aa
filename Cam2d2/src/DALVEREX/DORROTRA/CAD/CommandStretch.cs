/*
 * Implements a stretch command in which only the grip points enclosed by the selection shape are
 * moved. Execute collects, for each selected entity, the grips that lie inside the selection
 * polygon, keeping that list of lists in the same order as the selected entities. It then asks for
 * a base point and runs InputStretch, which shares those parallel lists to preview the result.
 * When the destination is confirmed, each entity with enclosed grips is copied, stretched by the
 * offset and put back into the drawing in place of the original.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	internal class CommandStretch : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name=LTF.Stretch;
			unique_id="STRETCH";

		}

		public void Execute()
		{
			Drawing drw=CoreAPI.GetDrawingOrExcept();
			CoreAPI.UnselectAll();

			InputSelect sel=new InputSelect( LTF.SelectObjects, null, InputSelectStyle.Reselect );
			sel.DeselectObjectAfter=false;

			if( sel.Activate() == InputResult.OK ) {
				Poly2d selectionpoly=new Poly2d( sel.LastGeometry );
				// The last selection geometry is forced into a closed polygon for the containment
				// test; with fewer than two edges it encloses nothing, so the command ends.
				selectionpoly.Closed=true; // force polygon
				if( selectionpoly.EdgeCount < 2 )
					return; // no stretch possible

				List<List<Grip>> selectedgrips=new List<List<Grip>>();
				
				foreach( LinkListNode<Entity> ent in sel.SelectedEntites ) {
					List<Grip> allgrips=new List<Grip>();
					ent.Data.GetGripPoints( allgrips );
					List<Grip> selgrips=new List<Grip>();

					foreach( Grip g in allgrips ) {
						if( selectionpoly.Contains( g ) )
							selgrips.Add( g );
					}
					// An empty list is still added, so that index i here always matches index i in
					// SelectedEntites, both below and in InputStretch.
					selectedgrips.Add( selgrips );
				}
				Point2d basepoint;

				if( CoreAPI.GetPoint( out basepoint, null, LTF.SpecifyBasePoint, null, null, GetPointFlags.SetLastPoint ) == InputResult.OK ) {

					drw.Variables.LastPoint=basepoint;

					//preview
					InputStretch ip=new InputStretch( sel.SelectedEntites, selectedgrips, basepoint );
					if( ip.Activate() == InputResult.OK ) {
						// Example: a base point of (0,0) and a picked point of (10,5) give a delta
						// of (10,5), which is passed to Stretch together with that entity's
						// enclosed grips only.
						Vector2d delta=ip.SelectedPoint - basepoint;

						for( int i=0;i < sel.SelectedEntites.Count;i++ ) {
							// Entities with no enclosed grips are left untouched; no copy is made
							// for them.
							if( selectedgrips[i].Count > 0 ) {
								Entity copy=sel.SelectedEntites[i].Data.Copy();
								copy.Stretch( selectedgrips[i], delta );
								CoreAPI.ReplaceEntity( drw, sel.SelectedEntites[i], copy );
							}
						}
					}
				}
			}
		}
	}

	class InputStretch : InputPoint
	{
		List<LinkListNode<Entity>> ents;
		List<List<Grip>> grips;
		Point2d bp;

		public InputStretch( List<LinkListNode<Entity>> ents, List<List<Grip>> grips, Point2d bp ) : base( bp, GetPointFlags.None, null )
		{
			this.ents=ents;
			this.grips=grips;
			this.bp=bp;
		}

		/// <summary>
		/// Draws a rubber line from the base point and sketches every entity that has enclosed
		/// grips, stretched by the current cursor offset, using the same delta rule as Execute.
		/// </summary>
		protected override void OnPaintTempGraphics( XORDrawer s )
		{
			s.SetPen( false, 0, ColorUtil.CurrentPalette[7], false );
			s.DrawWorldLine( bp, s.TrackingPoint );
			Vector2d delta=s.TrackingPoint - bp;
			for( int i=0;i < ents.Count;i++ ) {
				if( grips[i].Count > 0 )
					ents[i].Data.SketchStretched( s, grips[i], delta );
			}
			base.OnPaintTempGraphics( s );
		}

		public override string GetRunningText( Point2d cursorpos )
		{
			if( bp == null )
				return base.GetRunningText( cursorpos );
			return CalcRunningTextAngleDist( bp, cursorpos );
		}

	}

}
