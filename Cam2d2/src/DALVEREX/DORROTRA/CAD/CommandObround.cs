/*
 * Draws an obround from a first point, a radius (previewed as a circle) and a second point with a
 * live preview. The two-point segment, swelled by the radius, is added as a poly.
 */
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
  public class CommandObround : IUserCommand
  {
    public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
    {
      name = LTF.Obround;
      unique_id = "801z";
    }

    public void Execute()
    {
      Point2d point1;
      double r;
      CoreAPI.GetDrawingOrExcept();
      CoreAPI.UnselectAll();
      // Only Cancel aborts the radius prompt; any other result goes on with r.
      if (CoreAPI.GetPoint(out point1, null, LTF.SpecifyFirstPoint, null, null, GetPointFlags.SetLastPoint) != InputResult.OK || CoreAPI.GetDist(out r, point1, LTF.SpecifyRadius, new double?(CadAPI.Variables.ObroundRadius), s => new EntityCircle(new Circle2d(point1, point1.Distance(s.TrackingPoint))).DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing)) == InputResult.Cancel)
        return;
      Point2d point2;
      if (CoreAPI.GetPoint(out point2, null, LTF.SpecifySecondPoint, s =>
      {
        s.DrawWorldLine(point1, s.TrackingPoint);
        Poly2d poly2d = new Poly2d();
        poly2d.Add(point1);
        poly2d.Add(s.TrackingPoint);
        // Uses the same swell as the final shape, so the preview matches what is added.
        new EntityPoly(poly2d.Swell(r)).DirectDraw(s.GetPainter(), CoreAPI.CurrentDrawing.CreateRegenData(), DirectDrawMode.Normal, CoreAPI.CurrentDrawing);
      }, point1, GetPointFlags.SetLastPoint) != InputResult.OK)
        return;
      // The radius becomes the next default only once the second point is accepted.
      CadAPI.Variables.ObroundRadius = r;
      Poly2d poly2 = new Poly2d();
      poly2.Add(point1);
      poly2.Add(point2);
      CadAPI.AddPoly(poly2.Swell(r), CadColor.CurrentColor);
    }
  }
}
