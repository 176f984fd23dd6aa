/*
 * Builds new swelled polylines around every contour of the selected entities, with the radius the
 * user gives. Each entity is flattened to a region, and each contour is swelled and added with the
 * current color. The radius that was used becomes the default for the next run.
 */
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	public class CommandSwell : IUserCommand
	{
		public void GetCommandInfo( out string name, out string unique_id, ref ShortCutEx shortkey )
		{
			name=LTF.Swell;
			unique_id="SWELL";
		}

		public void Execute()
		{
			Drawing drw=CoreAPI.GetDrawingOrExcept();

			CoreAPI.UnselectAll();
			InputSelect sel=new InputSelect( LTF.SelectObjects, null, InputSelectStyle.UseExisting );
			if( sel.Activate() == InputResult.OK ) {
				double radius;

				// Any result except Cancel goes on, so a default answer still gives a radius.
				if( CoreAPI.GetDist( out radius, null, LTF.SpecifyRadius, CadAPI.Variables.SwellRadius, null ) != InputResult.Cancel ) {
                    foreach ( LinkListNode<Entity> ent in sel.SelectedEntites ) {
						Region2d reg=ent.Data.ToRegion(CoreAPI.SystemVariables.FlattenAccuracy);

						for( int i=0;i < reg.Count;i++ ) {
							// A closed contour is reopened and its last edge is appended again
							// before it is swelled.
							if( reg[i].Closed ) {
								Arc2d end=reg[i].LastEdge;
								reg[i].Closed=false;
								reg[i].Add( end );
							}
							CadAPI.AddPoly( reg[i].Swell( radius ), CadColor.CurrentColor );
						}
					}
					CadAPI.Variables.SwellRadius=radius;
				}
			}
		}

	}
}
