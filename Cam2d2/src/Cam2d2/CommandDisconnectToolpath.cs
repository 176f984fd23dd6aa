/*
 * Splits the toolpath off selected parts that are not void and have both operations and geometry.
 * Each such part is replaced by a version without operations, and its operations move to new void
 * parts added to the drawing. By default one void copy takes every operation and all the geometry.
 * With disconnect_all each operation gets its own void part holding only the geometry it cuts.
 * Void parts get Z 1.0, a new PartDef and PartID, and every copied operation is re-pointed at its
 * new PartDef.
 */
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Cam2d2
{
	public class CommandDisconnectToolpath: IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.DisconnectToolpath;
			unique_id = "{A9639489-88E1-41b0-A8C9-95A51D9D6E23}";
		}

		public void Execute()
		{
			if (!CoreAPI.clu(LTF.Cldcld))
				return;

			var ents = CamAPI.SelectParts();
			if (ents == null)
				return;

			Apply(ents);
		}

		public static void Apply(List<LinkListNode<Entity>> ents, bool disconnect_all = false)
		{
			if (disconnect_all)
			{
				ApplyDisconnectAll(ents);
				return;
			}

			foreach (var e in ents)
			{
				var ep = e.Data as EntityPart;
				if (ep.Part.Part.VoidPart || ep.Part.OperationsCount == 0 || ep.Part.Part.Geometry.Count == 0)
					continue;

				//copy part
				var res = new EntityPart(ep);
				res.Part = new PartInstance(res.Part, false);
				res.Part.Part = new PartDef(res.Part.Part);
				res.Part.Part.Partid = new PartID(res.Part.Part.Partid);

				var vpart = new EntityPart(ep);
				vpart.Part = new PartInstance(vpart.Part);

				res.Part.Part.VoidPart = true;
				res.Z = 1.0f;

				res.Part.OperationsClear();
				foreach (PrepBase o in ep.Part.Operations)
				{
					PrepBase b = o.Copy();
					b.Part = res.Part.Part;
					res.Part.OperationsAdd(b);
				}
				CoreAPI.AddEntity(CoreAPI.CurrentDrawing, res);

				vpart.Part.OperationsClear();
				// The original entity is replaced by one with a new PartInstance and no
				// operations, so only the void copies list the operations.
				CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, e, vpart);
			}

			CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
		}

		/// <summary>
		/// Creates one void part for each operation, each holding only the geometry that operation
		/// uses (a contour, other object or attached object; none for a rapid), re-indexed to 0.
		/// </summary>
		private static void ApplyDisconnectAll(List<LinkListNode<Entity>> ents)
		{
			foreach (var e in ents)
			{
				var ep = e.Data as EntityPart;
				if (ep.Part.Part.VoidPart || ep.Part.OperationsCount == 0 || ep.Part.Part.Geometry.Count == 0)
					continue;

				foreach (PrepBase p in ep.Part.Operations)
				{
					//copy part
					var res = CreateEmptyPartFrom(ep);
					PrepBase c = p.Copy();
					c.Part = res.Part.Part;
					// Sources other than these three keep the Index copied from the original
					// operation.
					if (p.Source == CuttingSource.Contour)
					{
						res.Part.Part.Geometry.Add(new PartPoly(ep.Part.Part.Geometry[p.Index], true));
						c.Index = res.Part.Part.Geometry.Count - 1;
					}
					else if (p.Source == CuttingSource.OtherObject)
					{
						res.Part.Part.OtherObjects.Add(new PartPoly(ep.Part.Part.OtherObjects[p.Index], true));
						c.Index = res.Part.Part.OtherObjects.Count - 1;
					}
					else if (p.Source == CuttingSource.AttachedObject)
					{
						res.Part.Part.AttachedObjects.Add(ep.Part.Part.AttachedObjects[p.Index].Copy());
						c.Index = res.Part.Part.AttachedObjects.Count - 1;
					}
					res.Part.OperationsAdd(c);

					res.Part.Part.VoidPart = true;
					res.Z = 1.0f;

					CoreAPI.AddEntity(CoreAPI.CurrentDrawing, res);
				}

				var vpart = new EntityPart(ep);
				vpart.Part = new PartInstance(vpart.Part);

				vpart.Part.OperationsClear();
				CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, e, vpart);
			}

			CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
		}

		/// <summary>
		/// Builds a void-part template with a new instance, PartDef and PartID. It then clears the
		/// operations, the geometry, other and attached objects, and the Advanced list, whose
		/// entries index into those lists.
		/// </summary>
		private static EntityPart CreateEmptyPartFrom(EntityPart prt)
		{
			var res = new EntityPart(prt);
			res.Part = new PartInstance(prt.Part, false);
			res.Part.Part = new PartDef(prt.Part.Part);
			res.Part.Part.Partid = new PartID(prt.Part.Part.Partid);
			res.Part.OperationsClear();
			res.Part.Part.Geometry.Clear();
			res.Part.Part.OtherObjects.Clear();
			res.Part.Part.AttachedObjects.Clear();
			res.Part.Part.Advanced.Clear();

			return res;
		}
	}
}
