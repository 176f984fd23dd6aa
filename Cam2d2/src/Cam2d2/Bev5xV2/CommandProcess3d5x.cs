/*
 * Implements Process3d5x. It builds a part from the current selection, then stores the whole
 * viewport scene (serialized through SaveLoad) and the current stock in that part. The part's
 * geometry is then replaced by the shapes of a 2D conversion, each with no contour flags. Finally
 * the part is wrapped in a one-node cut order that carries the viewport zero point, and the order
 * is passed to CommandProcess2.Apply.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Cam2d2.Bev5xV2
{
    class CommandProcess3d5x
    {
        /// <summary>
        /// Creates 3d5x part from selection
        /// </summary>
        [Command("Process3d5x")]
        public static void Process()
        {
            BevAPI.SetCommand(LTF.Process);
            var ep = CommandCreatePart.CreatePart4Internal(true, false);

            //Set Bev5xData
            using (var s = new MemoryStream())
            {
                SaveLoad.Save(BevAPI.Viewport, s);
                s.Position = 0;
                ep.Part.Part.Bev5XData = s.ToArray();
                ep.Part.Part.Bev5XStock = StockForm.GetStock();
            }

            //Convert to 2D
            var p = CommandCreatePart.Create2DPart(true);

            //Switch original of parts and geometry
            ep.Part.Part.Geometry.Clear();
            // The 2D result becomes the part's Original, while Geometry is rebuilt below from the
            // same shapes wrapped in PartPoly.
            ep.Part.Part.Original = p;
            ep.Part.Part.Bev5XCurves = false;

            //Add shapes as geometry
            foreach(var s in p)
            {
                var po = new PartPoly(s, null);
                po.ContourFlags = ContourFlags.None;
                ep.Part.Part.Geometry.Add(po);
            }

            //Create cut order
            var order = new EntityCutOrder();
            // The node has no neighbours, so the cut order contains only this one part.
            var node = new LinkListNode<DALVEREX.DORROTRA.Entity>();
            node.Prev = null;
            node.Next = null;
            node.Data = ep;
            order.Add(node);
            order.ZeroPoint = new ZeroPoint(BevAPI.Viewport.ZeroPoint.X, BevAPI.Viewport.ZeroPoint.Y, BevAPI.Viewport.ZeroPoint.Z);

            var cppp = new CommandProcess2();
            cppp.Apply(order,null, null, false);
        }
    }
}
