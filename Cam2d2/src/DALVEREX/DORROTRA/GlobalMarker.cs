using DALVEREX.Genamo;
using Turtle;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// A marker at a world point that other programs (or another instance) place by posting
    /// WM_IGEMSMARKER with a global atom holding "x,y" (or "OFF"); Ctrl+F5 toggles its display.
    /// Drawn as a cross over the view.
    /// </summary>
    public static class GlobalMarker
    {
        public const uint WM_IGEMSMARKER = 0x8000 + 0x4D4B;
        public static bool On;
        private static Point2d position;

        public static void Initialize()
        {
            On = false;
            position = null;
        }

        public static void OnCommand(string cmd)
        {
            string[] parts = cmd.Split(new[] { ',', ';', ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            double x, y;
            if (parts.Length == 1 && parts[0].ToUpperInvariant() == "OFF")
                On = false;
            else if (parts.Length >= 2 && double.TryParse(parts[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out x)
                && double.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out y))
            {
                position = new Point2d(x, y);
                On = true;
            }
            else
                return;
            CoreAPI.UpdateGFX(UpdateGFXMode.SoftOverlay);
        }

        public static void Paint(Painter painter)
        {
            if (!On || position == null)
                return;
            double x, y;
            painter.Transform.Apply(position.x, position.y, out x, out y, true);
            painter.LineStyle = LineStyle.Continuous;
            painter.LineWidth = 1;
            painter.Color = 0xff0000;
            painter.DrawLine(x - 10, y, x + 10, y);
            painter.DrawLine(x, y - 10, x, y + 10);
        }
    }
}
