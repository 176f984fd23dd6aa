using System.Collections.Generic;

namespace DALVEREX.Genamo
{
	/// <summary>
	/// Chains loose edges into polygons: edges whose ends meet within the tolerance are joined
	/// (turned round where needed), and a chain whose ends meet is closed.
	/// </summary>
	public class Join2d
	{
		// the pieces as given: a polygon's edges stay together (split into edges, those shorter
		// than the tolerance closed on their neighbours)
		readonly List<Poly2d> edges = new List<Poly2d>();

		public void Add(Arc2d a)
		{
			edges.Add(new Arc2d(a).ToPoly());
		}

		public void Add(Line2d l)
		{
			edges.Add(new Arc2d(l).ToPoly());
		}

		public void Add(Poly2d p)
		{
			if (p.EdgeCount > 0)
				edges.Add(new Poly2d(p));
		}

		public void Add(Region2d r)
		{
			foreach (Poly2d p in r)
				Add(p);
		}

		public Region2d Compute(double tol)
		{
			Region2d res = new Region2d();
			bool[] used = new bool[edges.Count];
			for (int i = 0; i < edges.Count; i++)
			{
				if (used[i])
					continue;
				used[i] = true;
				LinkedList<Poly2d> chain = new LinkedList<Poly2d>();
				chain.AddLast(new Poly2d(edges[i]));
				// grow the chain at its end, then at its start
				for (bool grown = true; grown;)
				{
					grown = false;
					Point2d end = chain.Last.Value.End, start = chain.First.Value.Start;
					if ((end.Distance(start) <= tol && (chain.Count > 1 || edges[i].EdgeCount > 1)) || edges[i].Closed)
						break;
					for (int j = 0; j < edges.Count && !grown; j++)
					{
						if (used[j] || edges[j].Closed)
							continue;
						Poly2d e = new Poly2d(edges[j]);
						if (e.End.Distance(end) <= tol)
							e.Reverse();
						if (e.Start.Distance(end) <= tol)
						{
							chain.AddLast(e);
							used[j] = grown = true;
							continue;
						}
						if (e.Start.Distance(start) <= tol)
							e.Reverse();
						if (e.End.Distance(start) <= tol)
						{
							chain.AddFirst(e);
							used[j] = grown = true;
						}
					}
				}
				Poly2d p = new Poly2d();
				foreach (Poly2d piece in chain)
					foreach (Arc2d a in piece)
					{
						if (p.NodeCount > 0)
							a.Start = new Point2d(p.End);
						p.Add(a);
					}
				p.TryClose(tol);
				res.Add(p);
			}
			return res;
		}

		/// <summary>
		/// As Compute(tol) with the joining tolerance of 0.0001.
		/// </summary>
		public Region2d Compute()
		{
			return Compute(0.0001);
		}
	}
}
