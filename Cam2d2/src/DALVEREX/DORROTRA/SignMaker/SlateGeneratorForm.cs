using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA.SignMaker
{
	/// <summary>
	/// Empty designer form. Only the title and size are set.
	/// </summary>
	public class SlateGeneratorForm : Form
	{
		private System.ComponentModel.IContainer components;

		#region Init
		/// <summary>
		/// Initializes a new instance of the SlateGeneratorForm class.
		/// </summary>
		public SlateGeneratorForm()
		{
			InitializeComponent();
		}
		#endregion

		#region override
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components holds designer-created disposables. It is null-checked because Dispose
			// can run before InitializeComponent has finished.
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(800, 450);
			this.Text = "SlateGeneratorModule";

		} 
		#endregion
	}
}
