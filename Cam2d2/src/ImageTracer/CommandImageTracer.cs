using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD.ImageTracer
{
    /// <summary>
    /// Traces a picture entity's dark pixels into polylines placed over the picture (also run by
    /// double-clicking a picture, EntityImage.OnDoubleClick).
    /// </summary>
    public class CommandImageTracer : IUserCommand
    {
        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.ImageTracer;
            unique_id = "DORROTRA.ImageTracer";
        }

        public void Execute()
        {
            LinkListNode<Entity> ent;
            if (CoreAPI.SelectEntity(out ent, LTF.SelectObject, null, e => e is EntityImage) != InputResult.OK)
                return;
            Apply(ent.Data as EntityImage);
        }

        /// <summary>
        /// A pixel counts as set when its brightness (the mean of red, green and blue) is below
        /// half. The traced outlines (the curve-fitted result) are added in the picture's place
        /// and size; nothing happens when image is not a picture entity.
        /// </summary>
        public static void Apply(object image)
        {
            EntityImage ei = image as EntityImage;
            if (ei == null || ei.Picture == null)
                return;
            Turtle.SoftPicture sp = ei.Picture.ToSoftPicture();
            BitGrid grid = new BitGrid(sp.Width, sp.Height);
            for (int x = 0; x < sp.Width; x++)
            {
                for (int y = 0; y < sp.Height; y++)
                {
                    int rgb = sp.GetPixel(x, y);
                    int brightness = (((rgb >> 16) & 0xFF) + ((rgb >> 8) & 0xFF) + (rgb & 0xFF)) / 3;
                    grid[x, y] = brightness < 128;
                }
            }
            Region2d raw, fitted;
            global::ImageTracer.Tracer.Trace(grid, out raw, out fitted, new global::ImageTracer.TracerSettings());
            foreach (Poly2d poly in fitted.Polys)
            {
                poly.Transform(ei.Matrix);
                CadAPI.AddPoly(poly, CadColor.ByLayer);
            }
        }
    }
}
