namespace Cam2d2.Bev5xV2
{
    /// <summary>
    /// The bevel editor's helpers that its commands, events and toolpath blocks call: numbers,
    /// conversions between the Genamo and the devDept geometry, and small vector calculations.
    /// The viewport and user input part is in BevAPI.Viewport.cs.
    /// </summary>
    public static partial class BevAPI
    {








































    }
}
