/*
 * Provides the point input used while building a smart dimension. Its options set a shared linear
 * angle mode and request a soft overlay refresh so the preview redraws in the new mode. An undo
 * option erases the dimension the smart dimension command added last. The angle mode is static, so
 * it carries across successive inputs until the command resets it at the start of each dimension.
 */
using System.Collections.Generic;
using DALVEREX.Genamo;
using Turtle;

namespace DALVEREX.DORROTRA.CAD
{
	class BasicDimensionGetPoint:InputPoint
	{
		public static DimAngleMode LinearAngleMode;
		public object prevobj;

		/// <summary>
		/// Passing null as the base point gives the input no anchor, and prevobj only controls
		/// whether the undo option is offered.
		/// </summary>
		public BasicDimensionGetPoint(Point2d basept, object prevobj):base(basept, GetPointFlags.SetLastPoint, null)
		{
			this.prevobj = prevobj;
		}

		public override void OnCmdOption(CmdOption opt)
		{
			if (opt.ID == G.auto_alignment)
			{
				LinearAngleMode = DimAngleMode.Horizontal;

				CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
			}
			else if (opt.ID == G.vertical_alignment)
			{
				LinearAngleMode = DimAngleMode.Vertical;

				CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
			}
			else if (opt.ID == G.aligned)
			{
				LinearAngleMode = DimAngleMode.Aligned;

				CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
			}
			else if (opt.ID == G.undo)
			{
				// Undo removes the last node from the command's list and erases that entity, so
				// repeated undos walk back through this run's dimensions; with an empty list
				// nothing happens.
				int cnt = CommandSmartDimension.addedDimensions.Count;

				if (cnt > 0)
				{
					CoreAPI.CurrentDrawing.EraseEntity(CommandSmartDimension.addedDimensions[cnt - 1]);

					CommandSmartDimension.addedDimensions.RemoveAt(cnt - 1);

					CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
				}
			}
			else
			{
				base.OnCmdOption(opt);
			}
		}

		public override void GetCmdOptions(List<CmdOption> res)
		{
			
			res.Add(new CmdOption(G.auto_alignment, LTF.Horizontal, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.CommandDimHorizontal)));
			res.Add(new CmdOption(G.vertical_alignment, LTF.Vertical, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.CommandDimVertical)));
            res.Add(new CmdOption(G.aligned, LTF.Aligned, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.CommandDimAligned)));
			
			// Undo is listed only when something was added and no earlier object was passed in,
			// which hides it on the second pick and while a started dimension is being placed.
			if(CommandSmartDimension.addedDimensions.Count > 0 && prevobj == null)
			{
				res.Add(new CmdOption(G.undo, LTF.Undo, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(ShortKeys.CommandPolylineUndo)));
			}

			base.GetCmdOptions(res);
		}
	}
}
