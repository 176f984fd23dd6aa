/*
 * Contract for objects that expose an Extents3d box, which GeometryGrid3d uses to place items.
 */
namespace DALVEREX.Genamo
{
    public interface IExtents3d
    {
        Extents3d Extents { get; }
    }
}
