using System.Windows.Forms;
using System;
using System.ComponentModel;
using System.Reflection;

namespace Cam2d2
{
	/// <summary>
	/// Drop-down list of the cutting qualities, each shown by its Description.
	/// </summary>
	public class QualityCombo : System.Windows.Forms.UserControl
	{
		public delegate void SelectedQualityChangedHandler(object sender, EventArgs e);

		[Category("Action")]
		[Description("Fires when another quality is selected.")]
		public event SelectedQualityChangedHandler SelectedQualityChanged;

		private System.Windows.Forms.ComboBox comboBox1;

		public QualityCombo()
		{
			comboBox1 = new System.Windows.Forms.ComboBox();
			comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBox1.Dock = DockStyle.Fill;
			for (Quality q = Quality.XRough; q <= Quality.XFine; q++)
				comboBox1.Items.Add(new Item<Quality>(q));
			comboBox1.SelectedIndexChanged += comboBox1_SelectedIndexChanged;
			Controls.Add(comboBox1);
			Height = comboBox1.Height;
		}

		/// <summary>
		/// Quality.None when nothing is selected; setting None clears the selection.
		/// </summary>
		public Quality SelectedQuality
		{
			get
			{
				Item<Quality> it = comboBox1.SelectedItem as Item<Quality>;
				return it == null ? Quality.None : it.Value;
			}
			set
			{
				comboBox1.SelectedIndex = Item<Quality>.IndexOf(comboBox1, value);
			}
		}

		/// <summary>
		/// The names of the five qualities, XRough to XFine; they are the same for every machine
		/// type.
		/// </summary>
		public static string[] GetQualityStrings(MachineType type)
		{
			string[] res = new string[5];
			for (Quality q = Quality.XRough; q <= Quality.XFine; q++)
				res[(int)q] = new Item<Quality>(q).ToString();
			return res;
		}

		private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (SelectedQualityChanged != null)
				SelectedQualityChanged(this, e);
		}

		/// <summary>
		/// A list entry holding an enum value, shown by the value's Description.
		/// </summary>
		internal class Item<T>
		{
			public T Value;
			public Item(T value)
			{
				Value = value;
			}
			public override string ToString()
			{
				FieldInfo fi = typeof(T).GetField(Value.ToString());
				DescriptionAttribute da = fi == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute));
				return da != null ? da.Description : Value.ToString();
			}
			public static int IndexOf(ComboBox combo, T value)
			{
				for (int i = 0; i < combo.Items.Count; i++)
				{
					if (((Item<T>)combo.Items[i]).Value.Equals(value))
						return i;
				}
				return -1;
			}
		}
	}
}
