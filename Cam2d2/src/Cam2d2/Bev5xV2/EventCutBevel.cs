
/*
 * Runs the bevel-cut step as an event. Startup opens a BevelCutForm owned by the main form for the
 * given part. When that form closes, its bevdefine flag and part are copied back and End is
 * called, so callers read bevdefine and prt only after the event ends.
 */
namespace Cam2d2.Bev5xV2
{
    class EventCutBevel : Event3d5x
    {
        BevelCutForm frm;
        public EntityPart prt;
        public bool bevdefine;
        bool first;
        public EventCutBevel(string Caption, EntityPart prt, bool first) : base(Caption)
        {
            this.prt = prt;
            this.first = first;
        }
        protected override void Startup()
        {
            frm = new BevelCutForm(prt, first);
            frm.Owner = BevAPI.MainForm;
            frm.FormClosed += frm_FormClosed;
            frm.Show();
        }
        public override void OnCancel()
        {
            // frm is assigned only in Startup, so cancelling before Startup has nothing to close.
            if (frm != null)
                frm.Close();
        }
        public override void Cleanup()
        {}

        private void frm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            bevdefine = frm.bevdefine;
            // Takes the form's part, which may replace the one passed to the constructor.
            prt = frm.prt; 

            End();
        }  
    }
}
