using devDept.Geometry;
using DORROTRA.ParamShape;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// ParamShapes, Stores data to quickly re-create a shape (parametric) by simply changing numeric values.
    /// Can also return an Image as an option thumbnail.
    /// </summary>
    public class ParamShape
    {
        /// <summary>
        /// Check if the Dll exists not
        /// </summary>
        public string dllfile = "";

        /// <summary>
        /// Group category for this param
        /// </summary>
        public string Group = "";

        /// <summary>
        /// Name of the param object
        /// </summary>
        public string Name = "";

        /// <summary>
        /// Default Option Image
        /// </summary>
        public Image DefaultImage;

        /// <summary>
        /// Whether or NOT its capable of rotation
        /// </summary>
        public Boolean CanRotate = true;

        /// <summary>
        /// Parametric Shape that can generate the final list of entities
        /// </summary>
        public ParametricShape Shape;

        /// <summary>
        /// Delegate that can directly call a method to generate enties (called instead of the shape.generate)
        /// </summary>
        public Func<Dictionary<String, Double>, List<object>> Callback;

        /// <summary>
        /// Property set of this shape, used to update/change/upgrade later.
        /// </summary>
        public Dictionary<String, Double> Params;

        /// <summary>
        /// properties and types
        /// </summary>
        public Dictionary<String, String> Types;

        /// <summary>
        /// the default parameters 
        /// </summary>
        public Dictionary<String, Double> DefaultParams = new Dictionary<string, double>();

        /// <summary>
        /// Default Constructor
        /// </summary>
        public ParamShape()
        {

        }

        /// <summary>
        /// Generates a List of Entities with the given paramerters
        /// </summary>
        /// <returns></returns>
        public List<Entity> Generate()
        {

            // A shape object takes priority over Callback; Callback is only used when Shape is
            // null, and then it must be set.
            if (Shape != null)
            {
                var type = Shape.GetType();
                foreach (var entry in Params)
                {
                    // Every key in Params must name a public property of the shape's type; an
                    // unknown key gives null here and the next line throws.
                    var propinfo = type.GetProperty(entry.Key);
                    if (propinfo.PropertyType == typeof(double))
                    {
                        propinfo.SetValue(Shape, entry.Value);
                    }
                    else
                    {
                        // Any property that is not double gets the value truncated toward zero by
                        // the int cast, so 2.9 becomes 2 and -2.9 becomes -2.
                        propinfo.SetValue(Shape, (int)entry.Value);
                    }
                }

                return Shape.Generate();
            }


            {//callback to generate directly
                var list = Callback(Params);

                var shapes = new List<Entity>();
                foreach (var ent in list)
                {
                    // Items that are not Entity are skipped.
                    if (ent is Entity)
                        shapes.Add((Entity)ent);
                }
                return shapes;
            }
        }

        /// <summary>
        /// Returns the path to the thumbnail image associated with this ParamShape
        /// </summary>
        public string ImagePath
        {
            get
            {
                // The data folder is checked before the resource folder, so a bitmap stored there
                // overrides the one shipped with the resources.
                string file = CoreAPI.PathData + "ParametricShapes" + "/" + Group + "/" + Name + ".bmp";

                if (File.Exists(file))
                {
                    return file;
                }

                file = CoreAPI.PathRes + "ParametricShapes" + "/" + Group + "/" + Name + ".bmp";

                if (File.Exists(file))
                {
                    return file;
                }

                // Null means neither folder holds a bitmap; unlike Image, DefaultImage is not
                // considered here.
                return null;
            }
        }

        public Bitmap GetDefaultThumbnail(Int32 w, Int32 h)
        {
            Bitmap b = new Bitmap(w, h);

            using (Graphics gfx = Graphics.FromImage(b))
            {
                gfx.Clear(Color.Transparent);
                // The point is the text's top-left corner, so the word starts at the center and
                // runs toward the right and bottom edges.
                gfx.DrawString("preview", defaultfont, Brushes.Gray, new Point(w / 2, h / 2));
            }

            return b;
        }

        /// <summary>
        /// Gets a Bitmap representing the parameteric object.
        /// Actually creates a bitmap based on the width and height, and current parameters
        /// </summary>
        public virtual Bitmap GetThumbnail(Int32 width, Int32 height)
        {

            var shapes = Generate();

            Bitmap b;

            foreach (var entity in shapes)
            {
                // Entities carrying this color value are recolored before rendering, so the
                // thumbnail shows them in another color; this also changes the generated entities
                // themselves.
                if (entity.Color == CadColor.CurrentColor)
                {
                    entity.Color = -255;
                }
            }

            // This check comes after the loop above, which would already have thrown on a null
            // list, so only an empty list reaches the placeholder here.
            if (shapes == null || shapes.Count == 0)
            {
                return GetDefaultThumbnail(width, height);
            }

            ImageDumper2 d = new ImageDumper2();
            // A failed or non-Bitmap render falls back to the placeholder instead of returning
            // null.
            b = d.CreateImage(shapes, width, height, 1, Color.Transparent, true, true) as Bitmap;
            if (b == null)
            {
                return GetDefaultThumbnail(width, height);
            }
            return b;
        }

        /// <summary>
        /// The default image for a param shape.
        /// Returns a pre-painted image, based on the current settings, of the object.
        /// </summary>
        public Image Image
        {
            get
            {
                // Same lookup order as ImagePath, but each hit returns a copy loaded from disk, so
                // every read opens the file again.
                string file = CoreAPI.PathData + "ParametricShapes" + "/" + Group + "/" + Name + ".bmp";

                if (File.Exists(file))
                {
                    return GetImage(file);
                }

                file = CoreAPI.PathRes + "ParametricShapes" + "/" + Group + "/" + Name + ".bmp";

                if (File.Exists(file))
                {
                    return GetImage(file);
                }

                if (DefaultImage != null)
                {
                    return DefaultImage;
                }

                return null;
            }
        }

        private Font defaultfont = new Font("Arial", 12);

        /// <summary>
        /// Gets an image, returns a disposal-free copy of the bitmap (image)
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static Image GetImage(string file)
        {
            // new Bitmap(file) keeps the file locked until disposed; copying into a second Bitmap
            // and disposing the first releases the file while the caller keeps a usable image.
            using (var temp = new Bitmap(file))
            {
                return new Bitmap(temp);
            }
        }
    }
}
