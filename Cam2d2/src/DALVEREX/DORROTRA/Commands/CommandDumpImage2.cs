/*
 * Lets the user drag out a rectangle on the drawing and then opens an image-dump dialog for that
 * area. PickRectangle asks for two corners through CoreAPI.GetPoint and enlarges the cross-hair
 * for both picks. A finally block restores the cross-hair, and DumpImage2Form opens only after
 * both picks return OK.
 */
using System.Windows.Forms;
using Turtle;
using DALVEREX.Genamo;
namespace DALVEREX.DORROTRA.Commands
{
	/// <summary>
	/// Summary description for CommandDumpImage2.
	/// </summary>
	public class CommandDumpImage2 : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.DumpImage;
			unique_id = "Telnevel.Commands.DumpImage2";
		}

		public void Execute()
		{
			PickRectangle();
		}

		public bool PickRectangle()
		{
            // Saved so the finally block can put the user's cross-hair size back however the picks
            // end, including a cancel or an exception.
            int pixels = CoreAPI.SystemVariables.HairCrossPixels;
            Point2d corner1 = Point2d.Origo;
            Point2d corner2 = Point2d.Origo;
            try
            {
                CoreAPI.SystemVariables.HairCrossPixels = 5000;
                if (CoreAPI.GetPoint(out corner1, null, LTF.SpecifyFirstCorner, new PaintDelegate(s => { }), null, GetPointFlags.None)
                    != InputResult.OK)
                {
                    return false;
                }
                // While the second corner is tracked, the rectangle between the cursor and corner1
                // is filled at 5% opacity. The saved attributes are then restored, so the outline
                // is drawn without that fill colour and opacity.
                if (CoreAPI.GetPoint(out corner2, null, LTF.SpecifyFirstCorner, new PaintDelegate(s =>
                    {
                        Painter p = s.GetPainter();
                        Turtle.GraphicAttributes attr = p.Save();
                        p.Color = 0xffff00;
                        p.Opacity = 0.05;
                        p.FillRectangleT(s.TrackingPoint.X, s.TrackingPoint.Y, corner1.x, corner1.y);
                        p.Restore(attr);
                        p.DrawRectangleT(s.TrackingPoint.X, s.TrackingPoint.Y, corner1.x, corner1.y);
                    }), null, GetPointFlags.None)
                    != InputResult.OK)
                {
                    return false;
                }
            }
            finally
            {
                CoreAPI.SystemVariables.HairCrossPixels = pixels;
            }
            using (var form = new DumpImage2Form(new Extents2d(corner1, corner2)))
            {
                form.ShowDialog();
            }
			return true;
		}
	}
}
