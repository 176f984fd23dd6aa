/*
 * Once an open drawing is confirmed, asks for a polyline, wraps it in a PartPoly, calls Clean on
 * it and adds the result to the drawing in red. The selected entity stays as it was.
 */
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;

namespace Cam2d2
{
	public class CommandSimulate : IUserCommand
	{
		#region IUserCommand Members

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.Simulate;
            unique_id = Main.Language("commandsimulate_id");
		}

		public void Execute()
		{
			if (!CoreAPI.clu(Main.Language("opendrawingwarning"))) return; // No drawing opened
			LinkListNode<Entity> sel;
			if (CoreAPI.SelectEntity(out sel, Main.Language("selectcut"), null,
				delegate(Entity e)
						{
							return e is EntityPoly;
						}) != InputResult.OK) return;

			PartPoly p = new PartPoly((sel.Data as EntityPoly).Poly, null);
			p.Clean();
			CadAPI.AddPoly(p.ToPoly(), CadColor.Red);
		}

		#endregion
	}
}
