using System;
using System.Collections.Generic;
using System.Drawing;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

namespace DORROTRA.ParamShape
{
    /// <summary>
    /// Base for all shapes. Subclasses need a public parameterless constructor, because the edit
    /// dialog and XmlSerializer create them through it.
    /// </summary>
    [Serializable]
    public abstract class ParametricShape 
    {
        static Font defaultfont = new Font("Arial", 12);

        protected ParametricShape()
        {

        }

        public abstract List<Entity> Generate();

        public Bitmap GetDefaultThumbnail(int w, int h)
        {
            Bitmap bmp = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.Transparent);
                // The text is drawn from the centre point, so it begins in the middle of the
                // bitmap rather than being centred on it.
                g.DrawString("No\r\npreview", defaultfont, Brushes.Gray, new Point(w / 2, h / 2));
            }

            return bmp;
        }

        

        /// <summary>
        /// Override to provide a custom thumbnail generator
        /// </summary>
        public virtual Bitmap GetThumbnail(int width, int height)
        {
            var entities = Generate();

            foreach(var entity in entities)
            {
                // Entities with color 258 are recoloured to -255 before drawing. This changes the
                // generated entities themselves.
                if (entity.Color == CadColor.CurrentColor)
                    entity.Color = -255;
            }

            // An empty result, or an image that cannot be created, falls back to the "No preview"
            // bitmap.
            if (entities == null || entities.Count == 0)
                return GetDefaultThumbnail(width, height);

            ImageDumper2 id = new ImageDumper2();
            var result =  id.CreateImage(entities,width,height);
            if (result == null)
                return GetDefaultThumbnail(width, height);

            return result;
        }

        /// <summary>
        /// Is it possible to specify a rotation for this level.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool CanRotate = true;


    }
}
