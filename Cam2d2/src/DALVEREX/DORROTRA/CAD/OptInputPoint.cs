/*
 * A point prompt that also accepts a caller-supplied set of command options. GetPoint builds the
 * input, echoes the prompt, runs it, and reports either the picked point or the ID of the chosen
 * option. Each tuple supplies the ID, display text and shortcut used by GetCmdOptions. OnCmdOption
 * records the matching ID and finishes the input with OK.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace DALVEREX.DORROTRA.CAD {
    public class OptInputPoint:InputPoint {
        Tuple <string,string,ShortCutEx>[] options;
        string selectedOption;
         public OptInputPoint(Point2d basept, GetPointFlags flags) :
            base(basept, flags, null) {
         }
        
        /// <summary>
        /// Returns false and nulls on any non-OK result. When an option ends the input, selopt
        /// holds its ID; when a point is picked, selopt stays null.
        /// </summary>
        public static bool GetPoint(string prompt, out Point2d pt, out string selopt,   PaintDelegate paintcb, params Tuple<string, string, ShortCutEx>[] options) {
            OptInputPoint inputp = new OptInputPoint(null, GetPointFlags.SetLastPoint);
            inputp.options = options;
            inputp.PaintTempGraphicsDelegate = paintcb;
            CoreAPI.EchoLine(inputp.MakePrompt(prompt, null));
            pt = null;
            selopt = null;
            if (inputp.Activate() != InputResult.OK) {
                pt = null;
                selopt = null;
                return false;
            }
            pt = inputp.SelectedPoint;
            selopt = inputp.selectedOption;
            return true;
        }

		
        public override void GetCmdOptions(List<CmdOption> res) {
			// Caller options are listed before the base options.
			if (options != null) {
				foreach (var item in options) {
					res.Add(new CmdOption(item.Item1, item.Item2, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, item.Item3));
				}
			}
            base.GetCmdOptions(res);
        }

 		
		/// <summary>
		/// IDs that are not in the tuple list fall through to the base handler, so the base options
		/// keep working.
		/// </summary>
		public override void OnCmdOption(CmdOption opt) {
			if (options != null) {
				foreach (var item in options) {
					if (opt.ID == item.Item1) {
						selectedOption = opt.ID;
						InputResult = InputResult.OK;
						return;
					}
				}
			}
			base.OnCmdOption(opt);
		}
    }
}
