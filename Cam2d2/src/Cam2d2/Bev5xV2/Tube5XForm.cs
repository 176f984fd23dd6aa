using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// The tube axis of the 5-axis view: the viewport draws it in red, the tool paths turn about
    /// it on machines with a sixth axis; null when there is no tube.
    /// </summary>
    public static class Tube5XForm
    {
        public static Line Axis;

        /// <summary>
        /// Moves the entities of the view so that the axis runs along X from the origin, and the
        /// axis with them.
        /// </summary>
        public static void AlignAxis()
        {
            if (Axis == null)
                return;
            Vector3D dir = Axis.Direction;
            Vector3D side = Vector3D.Cross(Vector3D.AxisZ, dir);
            if (side.Length < 1e-9)
                side = Vector3D.Cross(Vector3D.AxisY, dir);
            Transformation t = new Align3D(new Plane(Axis.StartPoint, dir, side), Plane.XY);
            foreach (Entity ent in BevAPI.Viewport.Entities)
                ent.TransformBy(t);
            double len = Axis.Length();
            Axis = new Line(0, 0, 0, len, 0, 0);
            BevAPI.Viewport.Entities.Regen();
        }
    }
}
