/*
 * Shows the bridges panel as a fixed tool window and hands the user's choice back through public
 * members. Each of the three buttons stores its own string from ad.ajm in Command and closes the
 * dialog with OK; if the panel is closed any other way, Command keeps the value stored when it was
 * shown. After ShowDialog returns, the caller reads Command together with the lead combo,
 * Compensation, CutSingleContours, GeometryOptimization and BridgeWidth.
 */
using DALVEREX.DORROTRA;

namespace Cam2d2
{
	/// <summary>
	/// The bridges command's panel: the lead, compensation, bridge width and options, and what to
	/// do next (Command: bridge one pair, bridge the selected automatically, or end, as the
	/// command compares it).
	/// </summary>
	public class Bridges2Form : System.Windows.Forms.Form
	{
		public LeadCombo leadCombo1 = new LeadCombo();
		/// <summary>
		/// Holds the chosen command string; it is set when the panel is shown and replaced by a
		/// button click.
		/// </summary>
		public string Command;
		readonly System.Windows.Forms.ComboBox compensation = new System.Windows.Forms.ComboBox();
		readonly System.Windows.Forms.CheckBox singles = new System.Windows.Forms.CheckBox();
		readonly System.Windows.Forms.CheckBox optimization = new System.Windows.Forms.CheckBox();
		readonly UniEdit width = new UniEdit();

		public Bridges2Form()
		{
			Text = LTF.Bridge;
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(300, 230);
			leadCombo1.SetBounds(10, 10, 280, 40);
			compensation.SetBounds(10, 60, 280, 24);
			compensation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			// The items are Compensation values, and DropDownList blocks typed text, so
			// SelectedItem is always one of these three and the cast in Compensation never meets a
			// string.
			compensation.Items.AddRange(new object[] { Cam2d2.Compensation.Off, Cam2d2.Compensation.ToolOnLeft, Cam2d2.Compensation.ToolOnRight });
			compensation.SelectedIndex = 0;
			width.SetBounds(10, 90, 280, 24);
			singles.SetBounds(10, 120, 280, 24);
			singles.Text = "Cut single contours";
			optimization.SetBounds(10, 145, 280, 24);
			optimization.Text = "Tool optimization";
			System.Windows.Forms.Button single = new System.Windows.Forms.Button() { Text = "Single", Left = 10, Top = 190, Width = 85 };
			System.Windows.Forms.Button auto = new System.Windows.Forms.Button() { Text = "Automatic", Left = 105, Top = 190, Width = 85 };
			System.Windows.Forms.Button close = new System.Windows.Forms.Button() { Text = LTF.Close, Left = 200, Top = 190, Width = 85 };
			single.Click += (s, e) => Choose(ad.ajm.fjk());
			auto.Click += (s, e) => Choose(ad.ajm.fjl());
			close.Click += (s, e) => Choose(ad.ajm.dkb());
			Controls.AddRange(new System.Windows.Forms.Control[] { leadCombo1, compensation, width, singles, optimization, single, auto, close });
			// Closing the panel any other way ends the command.
			Shown += (s, e) => Command = ad.ajm.dkb();
		}

		/// <summary>
		/// Setting DialogResult on a form shown with ShowDialog closes it, so ShowDialog returns OK
		/// after any button.
		/// </summary>
		void Choose(string command)
		{
			Command = command;
			DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		public Compensation Compensation
		{
			get { return (Compensation)compensation.SelectedItem; }
		}

		public bool CutSingleContours
		{
			get { return singles.Checked; }
		}

		public bool GeometryOptimization
		{
			get { return optimization.Checked; }
		}

		public double BridgeWidth
		{
			get { return width.Value; }
		}
	}
}
