using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Cam2d2
{
	/// <summary>
	/// Drop-down list of the piercing types, each shown by its Description. Drilling is offered
	/// only on machines with drilling tools once Populate has been called with the machine.
	/// </summary>
	public class PiercingCombo : System.Windows.Forms.UserControl
	{
		[Category("Action")]
		[Description("Fires when another piercing type is selected.")]
		public event EventHandler<EventArgs> SelectedIndexChanged;

		private System.Windows.Forms.ComboBox comboBox1;

		public PiercingCombo()
		{
			comboBox1 = new System.Windows.Forms.ComboBox();
			comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBox1.Dock = DockStyle.Fill;
			comboBox1.SelectedIndexChanged += comboBox1_SelectedIndexChanged;
			Controls.Add(comboBox1);
			Height = comboBox1.Height;
			Fill(true);
		}

		/// <summary>
		/// Lists the piercing types the machine offers, keeping the selection where it is still
		/// listed.
		/// </summary>
		public void Populate(Machine2 mac)
		{
			Fill(mac.HasDrillingTools);
		}

		private void Fill(bool drilling)
		{
			PiercingType previous = SelectedPiercingType;
			comboBox1.Items.Clear();
			foreach (PiercingType p in Enum.GetValues(typeof(PiercingType)))
			{
				if (p != PiercingType.Drilling || drilling)
					comboBox1.Items.Add(new QualityCombo.Item<PiercingType>(p));
			}
			SelectedPiercingType = previous;
		}

		/// <summary>
		/// Direct when nothing is selected.
		/// </summary>
		public PiercingType SelectedPiercingType
		{
			get
			{
				QualityCombo.Item<PiercingType> it = comboBox1.SelectedItem as QualityCombo.Item<PiercingType>;
				return it == null ? PiercingType.Direct : it.Value;
			}
			set
			{
				comboBox1.SelectedIndex = QualityCombo.Item<PiercingType>.IndexOf(comboBox1, value);
			}
		}

		private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (SelectedIndexChanged != null)
				SelectedIndexChanged(this, e);
		}
	}
}
