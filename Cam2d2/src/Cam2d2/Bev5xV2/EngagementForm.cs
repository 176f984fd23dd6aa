/*
 * Dialog that lets the user pick one option from a list the caller supplies, showing the image
 * that goes with it. The chosen index is kept in mode, and clicking the picture steps to the next
 * option.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DALVEREX.DORROTRA;

namespace Cam2d2.Bev5xV2
{
    public partial class EngagementForm : Form
    {
        public int mode;
        List<Image> Images = new List<Image>();
      /// <summary>
      /// images must hold an entry for every index in items. Images is assigned before
      /// SelectedIndex is set because setting the index fires Engagement_SelectedIndexChanged,
      /// which reads Images.
      /// </summary>
      public EngagementForm(List<string> items,List<Image> images, string caption, int idx)
        {
            InitializeComponent();
            DALVEREX.DORROTRA.Translator.TranslateForm(this,true);

            Engagement.Items.Clear();
            Engagement.Items.AddRange(items.ToArray());
            Images = images;

            Text = caption;
            Engagement.SelectedIndex = idx;
        }

        private void Engagement_SelectedIndexChanged(object sender, EventArgs e)
        {
            pictureBox3.Image = Images[Engagement.SelectedIndex];
            mode = Engagement.SelectedIndex;
        }

        private void EngagementForm_Shown(object sender, EventArgs e)
        {
            // Re-applies mode once the form is visible, so the combo box and picture show the last
            // chosen entry.
            Engagement.SelectedIndex = mode;
        }

        private void pictureBox3_Click(object sender, EventArgs e)
        {

        }

        private void pictureBox3_MouseDown(object sender, MouseEventArgs e)
        {
            // Cycles through the options with wrap-around: with 3 items, index 2 goes to 0.
            int val = (Engagement.SelectedIndex + 1) % Engagement.Items.Count;
            Engagement.SelectedIndex = val;
        }
    }
}
