/*
 * Shows the part browser as a non-modal form placed at the right, with the show-all flag read from
 * user configuration. A GeometryVisualizer is hooked to OnRedrawWorld so that regions handed to it
 * by the form are drawn over the view. Execute loops while the dialog returns OK: a QuickNest
 * action bumps the chosen part into the drawing, and Done ends the loop.
 */
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using System.Collections.Generic;

namespace Cam2d2 {
	public class CommandPartBrowser : IUserCommand{
		public void GetCommandInfo(out string name,out string unique_id,ref ShortCutEx shortkey) {
			name=LTF.PartBrowser;
			unique_id=ad.ajm.fnr(); }
		public void Execute() {
			bool showall=false;
			using(UserConfig config=new UserConfig(ad.ajm.irt(), false, false))
				showall=config.Bool(ad.ajm.iru(), false);
			GeometryVisualizer gsr=new GeometryVisualizer();
			SystemEvents.OnRedrawWorld+=gsr.SystemEvents_OnRedrawWorld;
			PartBrowserForm form=BrowserForm(gsr, showall);
			InputNonModalDialog input=new InputNonModalDialog(form);
			while(input.Activate()==InputResult.OK) {
				if(form.Action==PartBrowserForm.WhatToDo.QuickNest) {
					List<LinkListNode<Entity>> parts=new List<LinkListNode<Entity>>();
					parts.Add(new LinkListNode<Entity>(){Data=form.QuickNestPart});
					// The selection flag passed to CommandBump is the negation of this CoreAPI.clu
					// call.
					bool selectpar=!CoreAPI.clu(ad.ajm.fnv(),true,false,true);
					CommandBump.Apply(parts, selectpar);
				}
				if(form.Action==PartBrowserForm.WhatToDo.Done) break;
			}
		}
		static PartBrowserForm BrowserForm(IGeometryVisualizer visualizer, bool showall) {
			PartBrowserForm form=new PartBrowserForm(visualizer,showall);
			Program.PlaceFormAtRight(form);
			return form;
		}

		public interface IGeometryVisualizer {
			void Show(IEnumerable<Region2d> regions);
		}

		/// <summary>
		/// Show stores the regions and forces a redraw; the redraw handler then draws every poly of
		/// every stored region with a yellow XOR pen three units wide.
		/// </summary>
		public class GeometryVisualizer : IGeometryVisualizer {
			/// <summary>
			/// Starts empty, so redraws before the first Show draw nothing.
			/// </summary>
			IEnumerable<Region2d> whatToShow=new List<Region2d>();
			public void Show(IEnumerable<Region2d> regions) {
				whatToShow=regions;
				CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
			}
			public void SystemEvents_OnRedrawWorld(object sender, DALVEREX.DORROTRA.RedrawEventArgs e) {
				XORDrawer xd=new XORDrawer(e.painter);
				xd.SetPen(false, 3, ColorUtil.DORROTRAIntToRGB(CadColor.Yellow), false);
				foreach(Region2d region in whatToShow) {
					foreach(Poly2d poly in region) {
						xd.DrawWorldPoly(poly);
					}
				}
			}
		}
	}

}
