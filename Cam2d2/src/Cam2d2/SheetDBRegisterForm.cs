using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// Registers the sheets selected in the sheet database, each with the parts on it, in the
	/// quantity asked for.
	/// </summary>
	internal static class SheetDBRegisterForm
	{
		public static void Apply(List<LinkListNode<Entity>> sheets)
		{
			int qty;
			using (ValueForm f = new ValueForm(LTF.RegisterSheet))
			{
				NumericUpDown q = f.AddNumber(LTF.Quantity, 1, 1, 9999);
				if (f.ShowDialog() != DialogResult.OK)
					return;
				qty = (int)q.Value;
			}
			foreach (LinkListNode<Entity> node in sheets)
			{
				EntitySheet sht = node.Data as EntitySheet;
				if (sht == null)
					continue;
				SheetDB db = new SheetDB();
				CamAPI.GetMatMacOrDefault(out db.mat2, out db.mac);
				db.InsertOrUpdate2(sht, CamAPI.FindAllEntityPartsAndCutordersOnSheet(sht), qty);
			}
		}
	}
}
