/*
 * For each block entity, draws the given lead-in curve in yellow and the entity as a curve in red,
 * both with width 3.
 */
using System.Windows;
using System.Drawing;
using System.Windows.Forms;

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.Genamo;

namespace Cam2d2.Bev5xV2
{
    public partial class ToolPathBlock : Block
    {
                
        private void VisualizeLeadin(ICurve c)
        {
            foreach (var entity in Entities)
            {
                BevAPI.Viewport.Draw(c, 3, Color.Yellow);
                BevAPI.Viewport.Draw(entity as ICurve, 3, Color.Red);
            }
        }

    }
}
