using System.Collections.Generic;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// Edits the organizer's row of a part: its name, quantity and customer. The row is read as
	/// the part's properties read it and written back to the parts table on OK.
	/// </summary>
	internal class PartForm : ValueForm
	{
		public PartForm(int id) : base(LTF.Part)
		{
			DALVEREX.DORROTRA.DB.DBSQLite3 db = DALVEREX.DORROTRA.DB.DBSQLite3.Create(CoreAPI.PathShared + ad.ajm.gja());
			List<DALVEREX.DORROTRA.DB.Row> rows = db.Select(ad.ajm.isd() + id.ToString());
			if (rows.Count != 1)
				return;
			DALVEREX.DORROTRA.DB.Row row = rows[0];
			System.Windows.Forms.TextBox name = AddText(LTF.Name, row.AsString(ad.ajm.gea()));
			System.Windows.Forms.NumericUpDown quantity = AddNumber(LTF.Quantity, row.AsInt(ad.ajm.gjd()), 0, 1000000);
			System.Windows.Forms.TextBox customer = AddText(LTF.Customer, row.AsString(ad.ajm.gje()));
			FormClosed += delegate
			{
				if (DialogResult != System.Windows.Forms.DialogResult.OK)
					return;
				DALVEREX.DORROTRA.DB.Row changed = new DALVEREX.DORROTRA.DB.Row();
				changed[ad.ajm.gea()] = name.Text;
				changed[ad.ajm.gjd()] = (int)quantity.Value;
				changed[ad.ajm.gje()] = customer.Text;
				db.Update(ad.ajm.cbt(), ad.ajm.cbw() + id.ToString(), changed);
			};
		}
	}
}
