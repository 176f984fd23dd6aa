namespace DALVEREX.DORROTRA.DataExchange.Util
{
    using DALVEREX.Genamo;

    /// <summary>
    /// Adds what a reader makes to the block it reads into, in the given colour.
    /// </summary>
    public static class AddUtil
    {
        public static LinkListNode<Entity> AddEntity(Drawing target, LinkListNode<BlockDefinition> rootblock, Entity ent, int color)
        {
            ent.Color = color;
            return target.AddEntity(rootblock, ent);
        }
    }
}
