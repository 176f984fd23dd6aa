namespace DALVEREX.DORROTRA
{
    using DALVEREX.Genamo;

    // Members the CAD commands and entities call.
    public static partial class CoreAPI
    {
        /// <summary>
        /// Adds ent with the given colour, layer, line type and line weight; 258, null and
        /// Undefined take the drawing's current ones.
        /// </summary>
        public static LinkListNode<Entity> AddEntity(Drawing drw, Entity ent, int color, LinkListNode<Layer> layer, LinkListNode<LineType> ltype, LineWeightID lwt)
        {
            ent.Color = color;
            ent.Layer = layer;
            ent.LineType = ltype;
            ent.LineWeightID = lwt;
            return drw.AddEntity(ent);
        }

        public static InputResult SelectEntity(out LinkListNode<Entity> ent, out Point2d pickpoint, string prompt)
        {
            return SelectEntity(out ent, out pickpoint, prompt, null);
        }
    }
}
