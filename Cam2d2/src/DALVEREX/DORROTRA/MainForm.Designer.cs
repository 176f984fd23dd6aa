namespace DALVEREX.DORROTRA
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.ContextMnu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.RightToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.LeftToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.ContentPanel = new System.Windows.Forms.ToolStripContentPanel();
            this.ToolTips = new System.Windows.Forms.ToolTip(this.components);
            this.ColorButton = new System.Windows.Forms.Button();
            this.SnapButton = new System.Windows.Forms.Button();
            this.PopupButton = new System.Windows.Forms.Button();
            this.HelpButton = new System.Windows.Forms.Button();
            this.OrthoButton = new System.Windows.Forms.Button();
            this.UnitsButton = new System.Windows.Forms.Button();
            this.CommandLabel = new System.Windows.Forms.ToolStripLabel();
            this.RunningText = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.dummy = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.AutoSaveTimer = new System.Windows.Forms.Timer(this.components);
            this.InfoPanel = new System.Windows.Forms.Panel();
            this.InfoLabel = new System.Windows.Forms.LinkLabel();
            this.InfoButton = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.ConsoleLabel = new System.Windows.Forms.Label();
            this.CommandLabel3 = new System.Windows.Forms.Label();
            this.ProgressPanel = new System.Windows.Forms.Panel();
            this.lblProgress = new System.Windows.Forms.Label();
            this.CoordinatesLabel = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.panel4 = new System.Windows.Forms.Panel();
            this.panel5 = new System.Windows.Forms.Panel();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.LeftPanel = new System.Windows.Forms.Panel();
            this.MainPanel = new DALVEREX.DORROTRA.UserControls.ViewportPanel();
            this.InfoPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.ProgressPanel.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel5.SuspendLayout();
            this.SuspendLayout();
            // 
            // ContextMnu
            // 
            this.ContextMnu.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.ContextMnu.Name = "ContextMnu";
            resources.ApplyResources(this.ContextMnu, "ContextMnu");
            this.ContextMnu.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.MainPopup2_Closed);
            this.ContextMnu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.MainPopup2_ItemClicked);
            // 
            // RightToolStripPanel
            // 
            resources.ApplyResources(this.RightToolStripPanel, "RightToolStripPanel");
            this.RightToolStripPanel.Name = "RightToolStripPanel";
            this.RightToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.RightToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // LeftToolStripPanel
            // 
            resources.ApplyResources(this.LeftToolStripPanel, "LeftToolStripPanel");
            this.LeftToolStripPanel.Name = "LeftToolStripPanel";
            this.LeftToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.LeftToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // ContentPanel
            // 
            resources.ApplyResources(this.ContentPanel, "ContentPanel");
            // 
            // ColorButton
            // 
            resources.ApplyResources(this.ColorButton, "ColorButton");
            this.ColorButton.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ColorButton.FlatAppearance.BorderSize = 0;
            this.ColorButton.Name = "ColorButton";
            this.ToolTips.SetToolTip(this.ColorButton, resources.GetString("ColorButton.ToolTip"));
            this.ColorButton.UseVisualStyleBackColor = false;
            this.ColorButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.panelColor_MouseClick);
            // 
            // SnapButton
            // 
            resources.ApplyResources(this.SnapButton, "SnapButton");
            this.SnapButton.BackColor = System.Drawing.Color.WhiteSmoke;
            this.SnapButton.FlatAppearance.BorderSize = 0;
            this.SnapButton.Name = "SnapButton";
            this.ToolTips.SetToolTip(this.SnapButton, resources.GetString("SnapButton.ToolTip"));
            this.SnapButton.UseVisualStyleBackColor = false;
            this.SnapButton.Click += new System.EventHandler(this.SnapButton_Click);
            this.SnapButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OrthoOrOSnap_MouseDown);
            // 
            // PopupButton
            // 
            resources.ApplyResources(this.PopupButton, "PopupButton");
            this.PopupButton.BackColor = System.Drawing.Color.WhiteSmoke;
            this.PopupButton.FlatAppearance.BorderSize = 0;
            this.PopupButton.Name = "PopupButton";
            this.ToolTips.SetToolTip(this.PopupButton, resources.GetString("PopupButton.ToolTip"));
            this.PopupButton.UseVisualStyleBackColor = false;
            this.PopupButton.Click += new System.EventHandler(this.panel1_Click);
            // 
            // HelpButton
            // 
            resources.ApplyResources(this.HelpButton, "HelpButton");
            this.HelpButton.BackColor = System.Drawing.Color.WhiteSmoke;
            this.HelpButton.FlatAppearance.BorderSize = 0;
            this.HelpButton.Name = "HelpButton";
            this.ToolTips.SetToolTip(this.HelpButton, resources.GetString("HelpButton.ToolTip"));
            this.HelpButton.UseVisualStyleBackColor = false;
            this.HelpButton.Click += new System.EventHandler(this.HelpButton_Click);
            this.HelpButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.HalpPanel_MouseClick);
            // 
            // OrthoButton
            // 
            resources.ApplyResources(this.OrthoButton, "OrthoButton");
            this.OrthoButton.BackColor = System.Drawing.Color.WhiteSmoke;
            this.OrthoButton.FlatAppearance.BorderSize = 0;
            this.OrthoButton.Name = "OrthoButton";
            this.ToolTips.SetToolTip(this.OrthoButton, resources.GetString("OrthoButton.ToolTip"));
            this.OrthoButton.UseVisualStyleBackColor = false;
            this.OrthoButton.Click += new System.EventHandler(this.OrthoButton_Click);
            this.OrthoButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OrthoOrOSnap_MouseDown);
            // 
            // UnitsButton
            // 
            resources.ApplyResources(this.UnitsButton, "UnitsButton");
            this.UnitsButton.BackColor = System.Drawing.Color.WhiteSmoke;
            this.UnitsButton.FlatAppearance.BorderSize = 0;
            this.UnitsButton.Name = "UnitsButton";
            this.ToolTips.SetToolTip(this.UnitsButton, resources.GetString("UnitsButton.ToolTip"));
            this.UnitsButton.UseVisualStyleBackColor = false;
            this.UnitsButton.Click += new System.EventHandler(this.button1_Click_1);
            this.UnitsButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.button1_MouseClick);
            // 
            // CommandLabel
            // 
            resources.ApplyResources(this.CommandLabel, "CommandLabel");
            this.CommandLabel.Name = "CommandLabel";
            // 
            // RunningText
            // 
            resources.ApplyResources(this.RunningText, "RunningText");
            this.RunningText.Name = "RunningText";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // dummy
            // 
            this.dummy.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.dummy.Name = "dummy";
            resources.ApplyResources(this.dummy, "dummy");
            // 
            // AutoSaveTimer
            // 
            this.AutoSaveTimer.Interval = 900000;
            this.AutoSaveTimer.Tick += new System.EventHandler(this.AutoSaveTimer_Tick);
            // 
            // InfoPanel
            // 
            this.InfoPanel.BackColor = System.Drawing.SystemColors.Info;
            this.InfoPanel.Controls.Add(this.InfoLabel);
            this.InfoPanel.Controls.Add(this.InfoButton);
            resources.ApplyResources(this.InfoPanel, "InfoPanel");
            this.InfoPanel.Name = "InfoPanel";
            // 
            // InfoLabel
            // 
            this.InfoLabel.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(101)))), ((int)(((byte)(192)))));
            this.InfoLabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(101)))), ((int)(((byte)(192)))));
            this.InfoLabel.DisabledLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(101)))), ((int)(((byte)(192)))));
            resources.ApplyResources(this.InfoLabel, "InfoLabel");
            this.InfoLabel.ForeColor = System.Drawing.Color.White;
            this.InfoLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.InfoLabel.LinkColor = System.Drawing.Color.White;
            this.InfoLabel.Name = "InfoLabel";
            this.InfoLabel.TabStop = true;
            this.InfoLabel.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(101)))), ((int)(((byte)(192)))));
            this.InfoLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.InfoLabel_LinkClicked);
            // 
            // InfoButton
            // 
            this.InfoButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(101)))), ((int)(((byte)(192)))));
            resources.ApplyResources(this.InfoButton, "InfoButton");
            this.InfoButton.FlatAppearance.BorderSize = 0;
            this.InfoButton.ForeColor = System.Drawing.Color.White;
            this.InfoButton.Name = "InfoButton";
            this.InfoButton.UseVisualStyleBackColor = false;
            this.InfoButton.Click += new System.EventHandler(this.button1_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Controls.Add(this.panel4);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panel2.Controls.Add(this.ConsoleLabel);
            this.panel2.Controls.Add(this.CommandLabel3);
            this.panel2.Controls.Add(this.ProgressPanel);
            this.panel2.Controls.Add(this.CoordinatesLabel);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            this.panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.panel2_Paint);
            // 
            // ConsoleLabel
            // 
            resources.ApplyResources(this.ConsoleLabel, "ConsoleLabel");
            this.ConsoleLabel.Name = "ConsoleLabel";
            this.ConsoleLabel.Paint += new System.Windows.Forms.PaintEventHandler(this.ConsoleLabel_Paint);
            // 
            // CommandLabel3
            // 
            resources.ApplyResources(this.CommandLabel3, "CommandLabel3");
            this.CommandLabel3.BackColor = System.Drawing.Color.Transparent;
            this.CommandLabel3.Name = "CommandLabel3";
            // 
            // ProgressPanel
            // 
            this.ProgressPanel.Controls.Add(this.lblProgress);
            resources.ApplyResources(this.ProgressPanel, "ProgressPanel");
            this.ProgressPanel.Name = "ProgressPanel";
            this.ProgressPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.ProgressPanel_Paint);
            // 
            // lblProgress
            // 
            this.lblProgress.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblProgress, "lblProgress");
            this.lblProgress.ForeColor = System.Drawing.Color.Black;
            this.lblProgress.Name = "lblProgress";
            // 
            // CoordinatesLabel
            // 
            this.CoordinatesLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.CoordinatesLabel, "CoordinatesLabel");
            this.CoordinatesLabel.Name = "CoordinatesLabel";
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panel3.Controls.Add(this.toolStrip1);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            this.panel3.Paint += new System.Windows.Forms.PaintEventHandler(this.panel3_Paint);
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.toolStrip1.Paint += new System.Windows.Forms.PaintEventHandler(this.toolStrip1_Paint);
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.UnitsButton);
            this.panel4.Controls.Add(this.HelpButton);
            this.panel4.Controls.Add(this.ColorButton);
            this.panel4.Controls.Add(this.PopupButton);
            this.panel4.Controls.Add(this.SnapButton);
            this.panel4.Controls.Add(this.OrthoButton);
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Name = "panel4";
            this.panel4.Paint += new System.Windows.Forms.PaintEventHandler(this.panel4_Paint);
            // 
            // panel5
            // 
            this.panel5.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panel5.Controls.Add(this.textBox1);
            resources.ApplyResources(this.panel5, "panel5");
            this.panel5.Name = "panel5";
            // 
            // textBox1
            // 
            resources.ApplyResources(this.textBox1, "textBox1");
            this.textBox1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.ContextMenuStrip = this.dummy;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox1_KeyDown);
            this.textBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox1_KeyPress);
            this.textBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.textBox1_MouseDown);
            // 
            // splitter1
            // 
            this.splitter1.BackColor = System.Drawing.Color.Gray;
            resources.ApplyResources(this.splitter1, "splitter1");
            this.splitter1.Name = "splitter1";
            this.splitter1.TabStop = false;
            // 
            // LeftPanel
            // 
            this.LeftPanel.BackColor = System.Drawing.Color.WhiteSmoke;
            resources.ApplyResources(this.LeftPanel, "LeftPanel");
            this.LeftPanel.Name = "LeftPanel";
            // 
            // MainPanel
            // 
            this.MainPanel.AllowDrop = true;
            resources.ApplyResources(this.MainPanel, "MainPanel");
            this.MainPanel.BackColor = System.Drawing.SystemColors.Control;
            this.MainPanel.Name = "MainPanel";
            this.MainPanel.SizeChanged += new System.EventHandler(this.MainPanel_SizeChanged);
            this.MainPanel.DragDrop += new System.Windows.Forms.DragEventHandler(this.MainPanel_DragDrop);
            this.MainPanel.DragOver += new System.Windows.Forms.DragEventHandler(this.MainPanel_DragOver);
            this.MainPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.MainPanel_Paint);
            this.MainPanel.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDoubleClick);
            this.MainPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseDown);
            this.MainPanel.MouseLeave += new System.EventHandler(this.MainPanel_MouseLeave);
            this.MainPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseMove);
            this.MainPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MainPanel_MouseUp);
            this.MainPanel.Resize += new System.EventHandler(this.MainPanel_Resize);
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.MainPanel);
            this.Controls.Add(this.LeftPanel);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panel5);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.InfoPanel);
            this.KeyPreview = true;
            this.Name = "MainForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.MainForm_HelpRequested);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.MainForm_KeyPress);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyUp);
            this.InfoPanel.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ProgressPanel.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.ContextMenuStrip ContextMnu;
        private System.Windows.Forms.ToolTip ToolTips;
        internal System.Windows.Forms.ToolStripLabel CommandLabel;
        internal System.Windows.Forms.ToolStripLabel RunningText;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripPanel RightToolStripPanel;
        private System.Windows.Forms.ToolStripPanel LeftToolStripPanel;
        private System.Windows.Forms.ToolStripContentPanel ContentPanel;
        private System.Windows.Forms.ContextMenuStrip dummy;
        public System.Windows.Forms.Timer AutoSaveTimer;
        public System.Windows.Forms.Panel InfoPanel;
        public System.Windows.Forms.Button InfoButton;
        public System.Windows.Forms.LinkLabel InfoLabel;
        private new System.Windows.Forms.Button HelpButton;
        private System.Windows.Forms.Button PopupButton;
        private System.Windows.Forms.Button OrthoButton;
        private System.Windows.Forms.Button SnapButton;
        private System.Windows.Forms.Button ColorButton;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        internal System.Windows.Forms.Label CommandLabel3;
        internal System.Windows.Forms.Label CoordinatesLabel;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label ConsoleLabel;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel ProgressPanel;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label lblProgress;
        private System.Windows.Forms.ToolStrip toolStrip1;
        public DALVEREX.DORROTRA.UserControls.ViewportPanel MainPanel;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Panel LeftPanel;
        private System.Windows.Forms.Button UnitsButton;
    }
}
