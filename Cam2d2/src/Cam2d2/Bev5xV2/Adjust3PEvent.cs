namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// The Adjust3P command's event: shows the three point adjustment window over the editor and
    /// ends when the window closes.
    /// </summary>
    public class Adjust3PEvent : Event3d5x
    {
        Adjust3PForm frm;
        devDept.Geometry.Point3D p1, p2, p3;

        public Adjust3PEvent(string Caption, devDept.Geometry.Point3D p1, devDept.Geometry.Point3D p2, devDept.Geometry.Point3D p3)
            : base(Caption)
        {
            this.p1 = p1;
            this.p2 = p2;
            this.p3 = p3;
        }

        protected override void Startup()
        {
            frm = new Adjust3PForm(p1, p2, p3);
            frm.Owner = BevAPI.MainForm;
            frm.FormClosed += delegate { End(); };
            frm.Show();
        }
    }
}
