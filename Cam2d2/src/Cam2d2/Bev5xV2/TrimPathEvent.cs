namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// Trims a path: runs the Trim command (pick a curve, one or two points, the piece to drop)
    /// as an event.
    /// </summary>
    public class TrimPathEvent : Event3d5x
    {
        public TrimPathEvent(string Caption)
            : base(Caption)
        {
        }

        protected override void Startup()
        {
            CommandTrim.Trim();
            End();
        }
    }
}
