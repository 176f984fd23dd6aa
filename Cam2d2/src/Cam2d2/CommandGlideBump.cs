/*
 * Runs an interactive InputBump2 session on the selected parts, also passing it all parts and all
 * sheets, and afterwards selects surplus copies lying on sheets. A help tooltip stays up for the
 * whole session. The session loop ends when Activate returns anything but OK. Per-part counts on
 * sheets are then compared with each part's required quantity.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using ad;
using System;
using System.Collections.Generic;
using System.Linq;
using DALVEREX.DORROTRA.CAD;
using System.Windows.Forms;

namespace Cam2d2
{
	public class CommandGlideBump : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.Glide;
			unique_id = ajm.scc();
		}

		public void Execute()
		{
			OverlapCollide();
		}

		private void OverlapCollide()
		{
			if (!CoreAPI.SelectCAD(ajm.fnv())) return;
			Machine2 m1; Material2 m2; if (!CamAPI.GetMatMac(out m2, out m1)) return;


			double partsdist = m2.PartDistance;
			// The material's part distance is only the default, which the user may replace.
			CoreAPI.GetDist(out partsdist, null, LTF.PartDistance, partsdist);


			List<LinkListNode<Entity>> sel = CamAPI.SelectParts();
			List<LinkListNode<Entity>> staticzz = CamAPI.FindAllParts(false);
			List<EntitySheet> sheets = CamAPI.FindAllSheets();

			// Above 300 parts, a message is shown and the second set is cut down to the selection.
			if (staticzz.Count > 300)
			{
				MessageBox.Show(ajm.scd());
				staticzz = CamAPI.SelectParts();
			}



			bool foundMultiToolParts = false;
			foreach (var ient in sel)
				if ((ient.Data as EntityPart).Tools.Count > 1)
					foundMultiToolParts = true;

			System.Windows.Forms.ToolTip tt = new System.Windows.Forms.ToolTip();
			string str = ajm.dkb();
			// Rotate and mirror hints are added only when no selected part has more than one tool.
			if (!foundMultiToolParts)
			{
				str += ajm.sce();
				str += ajm.scf() + LTF.Rotate + ajm.scg();
				str += ajm.sch() + LTF.Rotate + ajm.sci();
				str += ajm.scj() + LTF.Rotate + ajm.sck();
				str += ajm.scl() + LTF.RotateSmooth + ajm.scm();
				str += ajm.scn() + LTF.RotateSmooth + ajm.sco();
				str += ajm.scp();
				str += ajm.scq() + LTF.Mirror + ajm.gcn();
			}
			else str += ajm.fnw() + LTF.Tools + ajm.scr();

			str += ajm.scs() + LTF.Undo + ajm.gcn();
			str += ajm.sct();
			str += ajm.scu();
			// An Int32.MaxValue duration keeps the tooltip up until it is hidden after the loop.
			tt.Show(str, Program.MainForm, Program.MainForm.MainPanel.PointToScreen(new System.Drawing.Point(10, 10)), Int32.MaxValue);


			InputBump2 bmp = new InputBump2(sel, staticzz, sheets, partsdist);
			while (bmp.Activate() == InputResult.OK) ;

			tt.Hide(Program.MainForm);

			List<Pair<EntitySheet, Extents2d>> sheetsE = new List<Pair<EntitySheet, Extents2d>>();
			foreach (var sh in CamAPI.FindAllSheets())
				sheetsE.Add(new Pair<EntitySheet, Extents2d>(sh, sh.Geometry.Extents));

			Dictionary<Guid, int> partsOnSheet = CamAPI.CountPartsOnSheets();

			var nested = bmp.Nested;

			// The list is reversed so the entries last in Nested are examined first and are the
			// ones marked: with quantity 2 and 3 copies on sheets, only the last one is selected.
			nested.Reverse();

			foreach (var o in nested)
			{
				if (o.Data is EntityPart)
				{
					EntityPart ep = o.Data as EntityPart;
					if (CamAPI.IsPartInsideSheets(ep, sheetsE))
					{
						int required = ep.Part.Part.Quantity;
						if (partsOnSheet.ContainsKey(ep.Part.Part.guid) && partsOnSheet[ep.Part.Part.guid] > required)
						{
							partsOnSheet[ep.Part.Part.guid]--;
							o.Data.Selected = true;
						}
					}

				}
			}


		}
	}
}
