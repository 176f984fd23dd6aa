/*
 * Implements an interactive move loop: the user hovers to highlight the entity nearest the cursor,
 * clicks it, and then picks where to move it. Execute first gathers every eligible model-space
 * entity and caches its region, and both the hover highlight and the click use FindEntity over
 * that cache. InputSuperMovePoint previews the picked entities translated by the cursor offset.
 * After each move the cached region is refreshed, so later picks see the new geometry, and the
 * loop runs until a point prompt returns something other than OK.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	public class InputSuperMovePoint : InputPoint
	{
		List<LinkListNode<Entity>> ents;

		public InputSuperMovePoint( Point2d basept, List<LinkListNode<Entity>> ents )
			: base( basept, GetPointFlags.SetLastPoint, null )
		{
			this.ents=ents;
		}

		protected override void OnPaintTempGraphics( XORDrawer s )
		{
			s.DrawWorldLine( base.BasePoint, s.TrackingPoint );

			Point2d m=s.TrackingPoint;
			// The offset from the base point to the cursor becomes a translation matrix, so the
			// entities are drawn moved without changing them.
			double dx=m.x - base.BasePoint.x;
			double dy=m.y - base.BasePoint.y;
			Matrix2d trans=Matrix2d.CreateTranslation( dx, dy );

			Turtle.Painter p=s.GetPainter();
			// Entities are drawn through the painter under this translation for as long as the
			// using block is open.
			using( new DirectSketch( p, trans ) ) {
				foreach( var n in ents ) {
					// draw in direct mode
					n.Data.DirectDraw( p, CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing );
				}
			}
			base.OnPaintTempGraphics( s );
		}

	}

	public class CommandSuperMove : IUserCommand
	{

		public void GetCommandInfo( out string name, out string unique_id, ref ShortCutEx shortcut ) { name=LTF.SuperMove; unique_id="SUPERMOVE"; }

		Dictionary<LinkListNode<Entity>, Region2d> allregs;

		public void Execute()
		{
			List<LinkListNode<Entity>> allents=new List<LinkListNode<Entity>>();
			allregs=new Dictionary<LinkListNode<Entity>, Region2d>();
			CoreAPI.TraverseEntities( CoreAPI.CurrentDrawing.ModelSpace.Data, delegate ( LinkListNode<Entity> ent ) {
				// Skips entities whose runtime type name contains "EXTERNAL" in any letter case.
				if( !ent.Data.GetType().UnderlyingSystemType.ToString().ToUpper().Contains( "EXTERNAL" ) ) {
					LinkListNode<Layer> l=ent.Data.Layer;
					// An entity without a layer is always taken; one with a layer is taken only if
					// that layer is visible and not locked.
					if( l == null || l.Data.Visible && !l.Data.Locked ) {
						allents.Add( ent );
						allregs[ent]=ent.Data.ToRegion();
					}
				}
			} );

			while( true ) {
				Point2d bp;
				// The callback runs while the cursor moves and outlines, in red, the region of the
				// entity nearest the cursor.
				if( CoreAPI.GetPoint( out bp, null, LTF.SelectObject, delegate ( XORDrawer s ) {
					LinkListNode<Entity> sel=FindEntity( allents, allregs, s.TrackingPoint );
					if( sel != null ) {
						using( System.Drawing.Pen pen=new System.Drawing.Pen( System.Drawing.Color.Red, 4.0f ) ) {
							s.SetPen( false, 4, 0xFF0000, true );
							s.DrawWorldRegion( allregs[sel] );
						}
					}
				}, null, GetPointFlags.SetLastPoint ) != InputResult.OK )
					break;

				List<LinkListNode<Entity>> selents=new List<LinkListNode<Entity>>();
				// The entity clicked is the one nearest the clicked point, which is the same one
				// that was just highlighted.
				LinkListNode<Entity> sel=FindEntity( allents, allregs, bp );
				if( sel != null ) {
					selents.Add( sel );

					//preview
					InputSuperMovePoint ip=new InputSuperMovePoint( bp, selents );
					CoreAPI.Echo( LTF.SpecifyPoint + CadAPI.Str_BasePoint );
					if( ip.Activate() == InputResult.OK ) {
						CoreAPI.EchoLine( Format.PointToString( CoreAPI.CurrentDrawing, ip.SelectedPoint, false ) );

						foreach( var ent in selents ) {
							Entity copy=ent.Data.Copy();
							// Example: clicking at (2,3) and placing at (7,3) translates the copy
							// by (5,0).
							copy.Transform( Matrix2d.CreateTranslation( ip.SelectedPoint.x - bp.x, ip.SelectedPoint.y - bp.y ) );
							ent.Data.Drawing.ModelSpace.Data.ReplaceEntity( ent, copy );
							// The cached region is replaced under the same node key, so later
							// hovering and picking use the moved geometry.
							allregs[ent]=copy.ToRegion();
							CoreAPI.UpdateGFX( UpdateGFXMode.SoftRedraw );
						}
					}
				}
			}
			CoreAPI.UnselectAll();
		}

		/// <summary>
		/// Returns the entity whose cached region is nearest the point. On equal distances the
		/// first one found is kept, and an empty list returns null.
		/// </summary>
		LinkListNode<Entity> FindEntity( List<LinkListNode<Entity>> allents, Dictionary<LinkListNode<Entity>, Region2d> allregs, Point2d bp )
		{
			LinkListNode<Entity> closestent=null;
			double closestdist=0;
			foreach( LinkListNode<Entity> i in allents ) {
				double d=allregs[i].Distance( bp );
				if( closestent == null || d < closestdist ) {
					closestdist=d;
					closestent=i;
				}
			}

			return closestent;
		}
	}
}
