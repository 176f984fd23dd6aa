/*
 * Selected parts are grouped by part instance, and each group is sorted along the machine's tool
 * direction. Every pair of parts in a group is then tested for matching rotation and alignment,
 * and the results are recorded as variants: a spacing plus the parts, each with a tool index.
 * Execute then repeatedly takes the best variant whose parts are all still unused, and marks those
 * parts used through the shared flag. It keeps the first part, erases the others, and gives the
 * kept part a tool configuration that covers all of them. FindAutoTools must run before the
 * selection loop, because FindBestPart only reads the variants it built.
 */
using System;
using System.Collections.Generic;
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;

namespace Cam2d2
{
	public class CommandToolSetupAuto : IUserCommand
	{
		#region Private Class MTPart
		/// <summary>
		/// Wraps one part with a flag that is set once a chosen variant has consumed it, so no
		/// later variant may reuse it.
		/// </summary>
		private class MTPart
		{
			public EntityPart prt;
			public bool used;
			/// <summary>
			/// Each entry holds a spacing and the members of one candidate group. This part always
			/// appears as tool 0, and the others carry their tool index along the tool direction.
			/// </summary>
			public List<Pair<double, List<Pair<MTPart, int>>>> variants = new List<Pair<double,List<Pair<MTPart,int>>>>();

			public MTPart(EntityPart prt)
			{
				this.prt = prt;
			}

			/// <summary>
			/// Records nothing unless both parts share the same 2x2 rotation and scale entries and
			/// lie within 0.01 on the axis across the tool direction. The distance is signed along
			/// that direction, and the final else covers TopToBottom and any other value.
			/// </summary>
			internal void AddVariant(MTPart mt)
			{
				if (!Calc.Equals(prt.Matrix.m00, mt.prt.Matrix.m00))
					return;
				if (!Calc.Equals(prt.Matrix.m01, mt.prt.Matrix.m01))
					return;
				if (!Calc.Equals(prt.Matrix.m10, mt.prt.Matrix.m10))
					return;
				if (!Calc.Equals(prt.Matrix.m11, mt.prt.Matrix.m11))
					return;

				Material2 mat;
				Machine2 mac;
				CamAPI.GetMatMacOrDefault(out mat, out mac);
				ToolDirection toolDir = mac.ToolDirection;

				// Find Distance X/Y
				double x1 = prt.Matrix.Translation.x;
				double y1 = prt.Matrix.Translation.y;
				double x2 = mt.prt.Matrix.Translation.x;
				double y2 = mt.prt.Matrix.Translation.y;
				double distance = 0;
				if (toolDir == ToolDirection.LeftToRight)
				{
					if (!Calc.Equals(y1, y2, 0.01))
						return;
					distance = x2 - x1;
				}
				else if (toolDir == ToolDirection.RightToLeft)
				{
					if (!Calc.Equals(y1, y2, 0.01))
						return;
					distance = x1 - x2;
				}
				else if (toolDir == ToolDirection.BottomToTop)
				{
					if (!Calc.Equals(x1, x2, 0.01))
						return;
					distance = y2 - y1;
				}
				else
				{
					if (!Calc.Equals(x1, x2, 0.01))
						return;
					distance = y1 - y2;
				}

				// Extensions are gathered first and added after the loop, because adding to
				// variants while enumerating it would throw.
				List<Pair<double, List<Pair<MTPart, int>>>> toadd = new List<Pair<double,List<Pair<MTPart,int>>>>();
				foreach (Pair<double, List<Pair<MTPart, int>>> ms in variants)
				{
					double other = ms.First;
					// Extends an existing variant when the new part sits at a whole multiple of
					// its spacing. For example, spacing 100, distance 200 and ToolQuantity 4 match
					// at idx 2, so a copy gets mt as tool 2. The original variant is kept as well.
					for (int idx = 2; idx < mac.ToolQuantity; idx++)
					{
						if (Calc.Equals(other * idx, distance, 0.01))
						{
							Pair<double, List<Pair<MTPart, int>>> m = new Pair<double, List<Pair<MTPart, int>>>(other, new List<Pair<MTPart, int>>());
							foreach (Pair<MTPart, int> mtp in ms.Second)
								m.Second.Add(new Pair<MTPart, int>(mtp.First, mtp.Second));
							m.Second.Add(new Pair<MTPart, int>(mt, idx));
							toadd.Add(m);
							break;
						}
					}
				}

				if (toadd.Count > 0)
					variants.AddRange(toadd);

				// Only a new two-part variant must fall within the machine's spacing limits; the
				// extensions above are not checked against them.
				if (distance > mac.ToolMaxDistance)
					return;
				if (distance < mac.ToolMinDistance)
					return;

				Pair<double, List<Pair<MTPart, int>>> m2 = new Pair<double, List<Pair<MTPart, int>>>(distance, new List<Pair<MTPart, int>>());
				m2.Second.Add(new Pair<MTPart, int>(this, 0));
				m2.Second.Add(new Pair<MTPart, int>(mt, 1));
				variants.Add(m2);
			}
		}
		#endregion

		/// <summary>
		/// Filled by Execute from the current material and machine settings.
		/// </summary>
		Material2 mat;
		Machine2 mac;

		#region IUserCommand Members

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.ToolSetupAuto;
			unique_id = "_tool_setup_auto";
		}

		public void Execute()
		{
			// Stops without any change when the validity check for the key fails.
			if (!CoreAPI.IsValidOrWarn(CamAPI.KXNC_KEY))
				return;

			CamAPI.GetMatMacOrDefault(out mat, out mac);
			double tooldist = mac.ToolDistance;
			ToolDirection toolDir = mac.ToolDirection;

			List<LinkListNode<Entity>> parts = CamAPI.SelectParts();
			Dictionary<PartInstance, List<EntityPart>> part_dictionary = new Dictionary<PartInstance,List<EntityPart>>();
			Dictionary<EntityPart, LinkListNode<Entity>> entityparts = new Dictionary<EntityPart,LinkListNode<Entity>>();

			//Iterate through part instances and sort by part instance and add to dictionary.
			foreach (LinkListNode<Entity> e in parts)
			{
				EntityPart part = e.Data as EntityPart;
				// Parts that already have more than one tool entry are left out, so they are
				// neither grouped, erased nor replaced. entityparts maps each kept part back to
				// its drawing node.
				if (part.Tools.Count <= 1)
				{
					entityparts[part] = e;
					PartInstance inst = part.Part;
					if (!part_dictionary.ContainsKey(inst))
						part_dictionary[inst] = new List<EntityPart>();
					part_dictionary[inst].Add(part);
				}
			}

			//Sorts the parts by their tool dir.
			foreach (PartInstance inst in part_dictionary.Keys)
			{
				// FindAutoTools only passes an earlier part to a later one, so this order decides
				// which part of a pair becomes tool 0.
				if (toolDir == ToolDirection.LeftToRight)
					part_dictionary[inst].Sort(delegate(EntityPart a, EntityPart b) { return a.Extents.Left.CompareTo(b.Extents.Left); });
				else if (toolDir == ToolDirection.RightToLeft)
					part_dictionary[inst].Sort(delegate(EntityPart a, EntityPart b) { return b.Extents.Right.CompareTo(a.Extents.Right); });
				else if (toolDir == ToolDirection.BottomToTop)
					part_dictionary[inst].Sort(delegate(EntityPart a, EntityPart b) { return a.Extents.Bottom.CompareTo(b.Extents.Bottom); });
				else if (toolDir == ToolDirection.TopToBottom)
					part_dictionary[inst].Sort(delegate(EntityPart a, EntityPart b) { return b.Extents.Top.CompareTo(a.Extents.Top); });
			}

			//Iterate through each PartInstance and Parts.
			foreach (PartInstance inst in part_dictionary.Keys)
			{
				List<MTPart> mtparts = new List<MTPart>();
				foreach (EntityPart prt in part_dictionary[inst])
					mtparts.Add(new MTPart(prt));

				//Populates each MTPart with variants.
				FindAutoTools(mtparts);
				// Each accepted variant marks at least two parts used, so the loop ends once
				// FindBestPart finds no variant without a used member.
				while (true)
				{
					//Finds the best variant
					Pair<double, List<Pair<MTPart, int>>> best_match = FindBestPart(mtparts);
					if (best_match == null)
						break;

					//Selects an entity and turret
					LinkListNode<Entity> node = entityparts[best_match.Second[0].First.prt];
					// The first member, tool 0, is the one kept; a copy of it replaces its node,
					// and every other member is erased.
					EntityPart newprt = new EntityPart(best_match.Second[0].First.prt);
					int turret = 0;

					//Erase the other entities of the match from the drawing.
					for (int i = 0; i < best_match.Second.Count; i++)
					{
						Pair<MTPart, int> p = best_match.Second[i];
						if (i != 0)
							CoreAPI.CurrentDrawing.EraseEntity(entityparts[p.First.prt]);
						p.First.used = true;
						// Builds a bitmask of the tool indices; for example, tools 0, 1 and 3 give
						// 1 + 2 + 8 = 11.
						turret |= (int)Math.Pow(2, p.Second);
					}

					newprt.Tools = new ToolConfig(turret, best_match.First, toolDir);
					CoreAPI.ReplaceEntity(CoreAPI.CurrentDrawing, node, newprt);
				} // While
			} // Foreach part instance in dictionary.
		} // void Execute()

		/// <summary>
		/// Prefers the variant with the most parts, and among equal counts, one whose spacing is
		/// smaller by more than 1e-6. Remaining ties keep the one found first, and the result is
		/// null when no variant is valid.
		/// </summary>
		private Pair<double, List<Pair<MTPart, int>>> FindBestPart(List<MTPart> mtparts)
		{
			double best_dist = double.MaxValue;
			int best_parts = 0;
			Pair<double, List<Pair<MTPart, int>>> best_variant = null;

			// Iterates through all parts and finds best match, used for auto tools.
			foreach (MTPart prt in mtparts)
			{
				foreach (Pair<double, List<Pair<MTPart, int>>> v in prt.variants)
				{
					if (IsValid(v))
					{
						double distance = v.First;
						int parts = v.Second.Count;
						if (parts > best_parts
							|| (parts == best_parts && distance < best_dist - 1e-6))
						{
							best_parts = parts;
							best_dist = distance;
							best_variant = v;
						}
					}
				}
			}
			return best_variant;
		}

		/// <summary>
		/// A variant is rejected as soon as any member has been consumed, which keeps a part from
		/// being assigned twice.
		/// </summary>
		private bool IsValid(Pair<double, List<Pair<MTPart, int>>> v)
		{
			foreach (Pair<MTPart, int> p in v.Second)
				if (p.First.used)
					return false;
			return true;
		}

		/// <summary>
		/// Tests all n(n-1)/2 ordered pairs. For parts A, B and C at 0, 100 and 200, the pair (A,B)
		/// adds [A0,B1] at 100. Then (A,C) extends that to [A0,B1,C2] and, if in range, adds
		/// [A0,C1] at 200.
		/// </summary>
		private void FindAutoTools(List<MTPart> mtparts)
		{
			for (int first = 0; first < mtparts.Count; first++)
				for (int second = first + 1; second < mtparts.Count; second++)
					mtparts[first].AddVariant(mtparts[second]);
		}

		#endregion
	}
}
