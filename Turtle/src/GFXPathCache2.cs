namespace Turtle
{
    /// <summary>
    /// Plain mutable holder. Nothing here fills, checks or clears these fields, so callers must
    /// keep them consistent.
    /// </summary>
    public class GFXPathCache2
    {
        /// <summary>
        /// Implementation-Specific cached object (for the machine 
        /// representation of the polygons) 
        /// </summary>
        public object CacheObject1;

        /// <summary>
        /// Implementation-Specific cached object (for the machine 
        /// representation of the polygons) 
        /// </summary>
        public object CacheObject2;

        /// <summary>
        /// Computed Bounding-Box
        /// </summary>
        public Rectangle2 BoundingBox;
    }
}
