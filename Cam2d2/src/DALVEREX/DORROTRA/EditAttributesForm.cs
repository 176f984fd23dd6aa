/*
 * Shows a modal grid listing each attribute's prompt in a read-only column and its value in an
 * editable one, and writes the edited values back into the caller's list when OK is pressed. Show
 * hands the list to the form before ShowDialog, so the Load handler can fill one row per
 * attribute. The OK click then copies the cells back by row index. This works because adding,
 * deleting and sorting rows are all disabled, which keeps row i matched to attributes[i].
 */
using System;
using System.Collections.Generic;

namespace DALVEREX.DORROTRA {
	public class EditAttributesForm : System.Windows.Forms.Form {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.DataGridView Grid;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.DataGridViewTextBoxColumn Key;
		private System.Windows.Forms.DataGridViewTextBoxColumn Value;
		private System.Windows.Forms.Panel panel1;

		public static bool Show(List<IAttribute> attributes) {
			EditAttributesForm fm = new EditAttributesForm();
			fm.attributes = attributes;

			// button1 carries DialogResult.OK, so its Click handler copies the values before the
			// dialog closes; Cancel or closing the window leaves the list untouched and returns
			// false.
			if (fm.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                return true;
			}

            return false;
		}

		private EditAttributesForm() {
			InitializeComponent();
			Translator.TranslateForm(this, true);
		}

		private void button1_Click(object sender, System.EventArgs e) {
			for (int i = 0;i<Grid.RowCount;i++) {
				attributes[i].Value = Grid.Rows[i].Cells[1].Value.ToString();
			}
		}

		List<IAttribute> attributes;

		private void EditAttributesForm_Load(object sender, System.EventArgs e) {
			for (int i = 0; i < attributes.Count;i++) {
				int row = Grid.Rows.Add();
				Grid.Rows[row].Tag = i;
				Grid.Rows[row].Cells[0].Value = attributes[i].Prompt;
				Grid.Rows[row].Cells[1].Value = attributes[i].Value;
			}
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditAttributesForm));
			this.Grid = new System.Windows.Forms.DataGridView();
			this.Key = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Value = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.Grid)).BeginInit();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// Grid
			// 
			this.Grid.AllowUserToAddRows = false;
			this.Grid.AllowUserToDeleteRows = false;
			this.Grid.AllowUserToResizeRows = false;
			this.Grid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.Grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.Grid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Key,
            this.Value});
			resources.ApplyResources(this.Grid, "Grid");
			this.Grid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
			this.Grid.MultiSelect = false;
			this.Grid.Name = "Grid";
			this.Grid.RowHeadersVisible = false;
			this.Grid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			// 
			// Key
			// 
			resources.ApplyResources(this.Key, "Key");
			this.Key.Name = "Key";
			this.Key.ReadOnly = true;
			this.Key.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Value
			// 
			resources.ApplyResources(this.Value, "Value");
			this.Value.Name = "Value";
			this.Value.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// button1
			// 
			resources.ApplyResources(this.button1, "button1");
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			resources.ApplyResources(this.button2, "button2");
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Name = "button2";
			this.button2.UseVisualStyleBackColor = true;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.button1);
			this.panel1.Controls.Add(this.button2);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// EditAttributesForm
			// 
			this.AcceptButton = this.button1;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button2;
			this.Controls.Add(this.Grid);
			this.Controls.Add(this.panel1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditAttributesForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.EditAttributesForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.Grid)).EndInit();
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

	}
}
