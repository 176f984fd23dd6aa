/*
 * Trims closed polys shaped by two opposite half-circle ends and offsets what remains. Execute
 * reads a max radius, defaulting from user config, where zero disables the limit. It then selects
 * polys accepted by sel_Filter. For each poly it drops both half-circles, keeps the longer chain
 * between them and offsets it inward by their radius. The result is added in the source's colour.
 * maxradius is shared with Find180DegreeArcs, so it must be set before selection.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;


namespace DALVEREX.DORROTRA.CAD.Commands
{
	/// <summary>
	/// This command goes through all the selected shapes, and...
	/// </summary>
	public class CommandUnswell : IUserCommand
	{
		private double maxradius;
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = Language.LTF.Unswell;
			unique_id = ad.ajm.ymf();
		}

		public void Execute()
		{
			maxradius = 0.5;

			UserConfig save_config = new UserConfig(ad.ajm.nlm(), false, false);
			maxradius = save_config.Real(ad.ajm.ymg(), 0.5);
			// Cancelling sets 0, which turns off the radius limit here and in Find180DegreeArcs.
			if (CoreAPI.GetDist(out maxradius, null, Language.LTF.SpecifyMaxRadius + ad.ajm.ymh(), maxradius) == InputResult.Cancel)
			{
				maxradius = 0.0;
			}
			save_config[ad.ajm.ymg()] = maxradius;
			save_config.Dispose();

			InputSelect select = new InputSelect(Language.LTF.SelectObjects, null, InputSelectStyle.UseExisting);
			select.Filter += this.sel_Filter;

			if (select.Activate() != InputResult.OK)
			{
				return;
			}

			save_config = new UserConfig(ad.ajm.nlm(), false, false);
			save_config[ad.ajm.ymg()] = maxradius;
			save_config.Dispose();
			foreach (LinkListNode<Entity> node in select.SelectedEntites)
			{
				Poly2d poly = (node.Data as EntityPoly).Poly;
				// Reorients first, so the arc indices found next refer to the counter-direction
				// edge order.
				poly.Direction = Direction.Counter;

				List<int> twoH = Find180DegreeArcs(poly);

				double r = poly.Arc(twoH[0]).Radius;
				if (maxradius > 0 && r > maxradius + 1E-09)
				{
					continue;
				}
				Poly2d p1 = new Poly2d();
				Poly2d p2 = new Poly2d();

				// twoH[0] is the lower index, so no wrap is needed here. With 6 edges and arcs at
				// 1 and 4, p1 gets 2,3 and p2 gets 5,0.
				int ii = twoH[0] + 1;
				while (ii != twoH[1])
				{
					p1.Add(poly.Arc(ii));
					ii = (ii + 1) % poly.EdgeCount;
				}
				
				ii = (twoH[1] + 1) % poly.EdgeCount;
				while (ii != twoH[0])
				{
					p2.Add(poly.Arc(ii));
					ii = (ii + 1) % poly.EdgeCount;
				}

				// On equal length p2 is kept.
				poly = (p1.Length > p2.Length) ? p1 : p2;
				poly = poly.Offset(-r, OffsetGapType.Fillet, 1, true);

				CadAPI.AddPoly(poly, node.Data.Color);
				node.Data.Selected = true;
			}
		}

		private bool sel_Filter(Entity ent)
		{
			EntityPoly p = ent as EntityPoly;
			if (p == null)
			{
				return false;
			}

			// Find180DegreeArcs returns either zero or two indices, so this requires a matching
			// pair.
			if (Find180DegreeArcs(p.Poly).Count != 2)
			{
				return false;
			}

			return p.Poly.Closed;
		}

		private List<int> Find180DegreeArcsOld(Poly2d ply)
		{
			List<int> idxa = new List<int>();

			for (int i = 0; i < ply.EdgeCount; i++)
			{
				if (Calc.Equals(ply.Arc(i).SweepAngle, Calc.PI, 2 * Calc.Deg2Rad)) // + - 2º
				{
					idxa.Add(i);
				}
			}

			return idxa;
		}

		/// <summary>
		/// Collects arcs whose sweep is within 2 degrees of pi and whose radius is within maxradius
		/// when set. It greedily pairs each with the first later unused one of equal direction and
		/// radius within 0.1, marking both -1. It returns the pair whose first arc has the smallest
		/// radius, earlier on ties, or an empty list.
		/// </summary>
		private List<int> Find180DegreeArcs(Poly2d ply)
		{
			List<int> idxa = new List<int>();

			for (int i = 0; i < ply.EdgeCount; i++)
			{
				Arc2d arc = ply.Arc(i);
				if (Calc.Equals(arc.SweepAngle, Calc.PI, 2 * Calc.Deg2Rad)) // + - 2º
				{
					if (maxradius > 0 && arc.Radius > maxradius)
					{
						continue;
					}

					idxa.Add(i);
				}
			}

			List<Pair<int, int>> pairs = new List<Pair<int, int>>();
			for (int i = 0; i < idxa.Count; i++)
			{
				if (idxa[i] >= 0)
				{
					Arc2d ai = ply.Arc(idxa[i]);

					for (int j = i + 1; j < idxa.Count; j++)
					{
						if (idxa[j] >= 0)
						{
							Arc2d aj = ply.Arc(idxa[j]);
							if (Calc.Equals(ai.Radius, aj.Radius, 0.1) && ai.Direction == aj.Direction)
							{
								pairs.Add(new Pair<int,int>(idxa[i], idxa[j]));
								idxa[i] = -1;
								idxa[j] = -1;
								break;
							}
						}
					}
				}
			}

			idxa.Clear();
			if (pairs.Count <= 0)
			{
				return idxa;
			}

			int ai2 = 0;
			for (int i = 0; i < pairs.Count; i++)
			{
				Arc2d a = ply.Arc(pairs[ai2].First);
				if (ply.Arc(pairs[i].First).Radius < a.Radius)
				{
					ai2 = i;
				}
			}

			idxa.Add(pairs[ai2].First);
			idxa.Add(pairs[ai2].Second);
			return idxa;
		}
	}
}
