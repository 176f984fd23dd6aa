/*
 * Creates a rectangular sheet from a rectangle the user draws. A rectangle drawn in box mode is
 * grown by a margin on each side: with clamps on, each side uses the larger of its clamp margin
 * and the material's collar width; otherwise the collar width is used everywhere. The sheet then
 * gets system defaults, and its name is numbered from a counter file kept in the shared path.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using System;
using System.IO;

namespace Cam2d2
{
	internal class CommandCreateRectSheet : IUserCommand
	{
		public void Execute()
		{
			Material2 mat;
			Machine2 machine;
			if (!CamAPI.GetMatMac(out mat, out machine)) return;
			InputRectangle ir = new InputRectangle(CoreAPI.CurrentDrawing);
			if  (ir.Activate() == InputResult.OK)
			{
				if (ir.boxmode)
				{
					var ext = ir.respoly.Extents;
                    if (machine.UseClamps)
					{
						// For example, with ClampLeft 20 and CollarWidth 10, the left edge moves
						// out by 20.
						ext.Left -= Math.Max(machine.ClampLeft, mat.CollarWidth);
						ext.Right += Math.Max(machine.ClampRight, mat.CollarWidth);
						ext.Bottom -= Math.Max(machine.ClampBottom, mat.CollarWidth);
						ext.Top += Math.Max(machine.ClampTop, mat.CollarWidth);
					}
					else ext.Offset(mat.CollarWidth);
                    ir.respoly = ext.ToPoly();
				}
				var entsheet = CamAPI.CreateSheet(ir.respoly, mat.CollarWidth, CamAPI.SystemVariables.DefaultSheetName);
                if (entsheet != null)
				{
                    EntitySheet sheet = entsheet.Data as EntitySheet;
                    sheet.Name = GetSheetName(sheet.Name);
                    sheet.Quantity = 1;
                    sheet.ShowText = CamAPI.SystemVariables.DefaultSheetUseText;
                    sheet.TextHeight = CamAPI.SystemVariables.DefaultSheetTextHeight;
                    sheet.UseClampZones = machine.UseClamps;
                    sheet.Uncache();
                }
			}
		}

        /// <summary>
        /// Reads the last number from SheetNum.txt, falling back to 1 if the file is missing or
        /// unreadable as an integer. The number replaces "{NUM}" and is then incremented, and the
        /// counter is written back even when there is no placeholder. For example, a file holding 7
        /// turns "S{NUM}" into "S7" and then holds 8.
        /// </summary>
        private string GetSheetName(string shn)
        {
            int lastnum = 1;
            string fname = CoreAPI.PathShared+"SheetNum.txt";

            if (File.Exists(fname) && !int.TryParse(File.ReadAllText(fname), out lastnum))
                lastnum = 1;

            if(shn.IndexOf("{NUM}") >= 0)
            {
                shn = shn.Replace("{NUM}", (lastnum++).ToString());
			}


            File.WriteAllText(fname, lastnum.ToString());
            return shn;
        }

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.Create;
			unique_id = "{E9C04F4B-2200-4975-913F-881C70FDE59E}";
		}
	}
}
