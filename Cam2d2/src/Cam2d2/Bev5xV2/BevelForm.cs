using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2.Bev5xV2
{
	/// <summary>
	/// Edits the bevel of a bevel surface: its edge (or, without an edge index, its whole poly, or
	/// without a poly index every poly) gets the chosen bevel type and angles. Polys holds the
	/// part's polys after the form closes, edited on OK and Cut, unchanged on Cancel; bevcut tells
	/// that Cut was pressed.
	/// </summary>
	public class BevelForm : Form
	{
		public List<PartPoly> Polys;
		public bool bevcut;

		private readonly BevelSurface surface;
		private ComboBox cbType;
		private UniEdit ueTop, ueBottom;

		public BevelForm(BevelSurface s, bool showcutbtn)
		{
			surface = s;
			Polys = Copy(s == null ? null : s.Polys);
			Text = "Edit bevel" + (s == null || string.IsNullOrEmpty(s.Name) ? "" : " - " + s.Name);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;

			int y = 8;
			cbType = new ComboBox() { Left = 116, Top = y, Width = 160, DropDownStyle = ComboBoxStyle.DropDownList };
			foreach (BevelEnum b in Enum.GetValues(typeof(BevelEnum)))
				cbType.Items.Add(b);
			cbType.SelectedItem = s == null ? BevelEnum.None : s.Bev;
			AddRow("Bevel", cbType, ref y);
			ChamferInfo cur = CurrentChamfer();
			ueTop = new UniEdit() { Left = 116, Top = y, Width = 160, Value = cur == null ? 0 : cur.AngleTop * 180 / Math.PI };
			AddRow("Top angle", ueTop, ref y);
			ueBottom = new UniEdit() { Left = 116, Top = y, Width = 160, Value = cur == null ? 0 : cur.AngleBottom * 180 / Math.PI };
			AddRow("Bottom angle", ueBottom, ref y);

			y += 8;
			Button ok = new Button() { Text = "OK", Left = 8, Top = y, Width = 84 };
			ok.Click += delegate { Apply(); Close(); };
			Button cut = new Button() { Text = "Cut", Left = 100, Top = y, Width = 84, Visible = showcutbtn };
			cut.Click += delegate { Apply(); bevcut = true; Close(); };
			Button cancel = new Button() { Text = "Cancel", Left = 192, Top = y, Width = 84 };
			cancel.Click += delegate { Close(); };
			Controls.AddRange(new Control[] { ok, cut, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
			ClientSize = new System.Drawing.Size(284, y + 36);
		}

		private void AddRow(string label, Control c, ref int y)
		{
			Controls.Add(new Label() { Text = label, Left = 8, Top = y + 4, Width = 104 });
			Controls.Add(c);
			y += 28;
		}

		private static List<PartPoly> Copy(List<PartPoly> polys)
		{
			List<PartPoly> res = new List<PartPoly>();
			if (polys != null)
				foreach (PartPoly p in polys)
					res.Add(new PartPoly(p));
			return res;
		}

		private ChamferInfo CurrentChamfer()
		{
			foreach (PartPoint pt in Edges())
				return pt.Chamfer;
			return null;
		}

		/// <summary>
		/// The edges the surface stands for, in the copied polys.
		/// </summary>
		private IEnumerable<PartPoint> Edges()
		{
			if (surface == null) yield break;
			for (int i = 0; i < Polys.Count; i++)
			{
				if (surface.PolyIndex >= 0 && i != surface.PolyIndex) continue;
				PartPoly pp = Polys[i];
				for (int e = 0; e < pp.EdgeCount; e++)
					if (surface.PolyIndex < 0 || surface.ArcIndex < 0 || e == surface.ArcIndex)
						yield return pp[e];
			}
		}

		private void Apply()
		{
			BevelEnum bev = (BevelEnum)cbType.SelectedItem;
			ChamferInfo c = new ChamferInfo()
			{
				AngleTop = ueTop.Value * Math.PI / 180,
				AngleBottom = ueBottom.Value * Math.PI / 180,
				Directional = bev == BevelEnum.Directional
			};
			foreach (PartPoint pt in Edges())
			{
				pt.Chamfer = new ChamferInfo(c, bev, surface.Thickness);
				pt.BevelEnum = bev;
			}
			surface.Bev = bev;
		}
	}
}
