/*
 * Splits each selected part's multi-tool setup into separate single-tool parts. The part is
 * replaced by a copy set to one tool at the machine's default distance. Then one further copy is
 * added for each ghost transform from index 1 onward, placed by that transform.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using OpenTK.Graphics.OpenGL;
using Turtle;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using Path = System.IO.Path;
namespace Cam2d2
{
    public class CommandToolSetupExplode : IUserCommand
    {
        Material2 mat;
        Machine2 mac;

        public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
        {
            name = LTF.ToolSetupExplode;
            unique_id = Key.PartToolSetupExplode;
        }

        public void Execute()
        {
            if (!CoreAPI.CanWriteFile(true)) return;
            CamAPI.GetMatMacOrDefault(out mat, out mac);
            double dist = mac.ToolDistance;
            foreach (DALVEREX.Genamo.LinkListNode<DALVEREX.DORROTRA.Entity> ent in CamAPI.SelectParts())
            {
                EntityPart part = ent.Data as EntityPart;
                // The transforms are computed from the original tool setup, before the part is
                // replaced.
                List<DALVEREX.Genamo.Matrix2d> tran = part.Tools.ComputeGhostTransforms();
                EntityPart p = new EntityPart(part);
                p.Tools = ToolConfig.CreateFromTools(1, dist, part.Tools.Dir);
                CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, ent, p);
                for (int i = 1; i < tran.Count; ++i)
                {
                    // Each copy is cloned from the single-tool part, so every added part also
                    // carries one tool.
                    EntityPart ps = new EntityPart(p);
                    ps.Transform(tran[i]);
                    CoreAPI.AddEntity(CoreAPI.CurrentDrawing, ps);
                }
            }
        }

    }
}
