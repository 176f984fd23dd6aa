using System;
using System.Collections.Generic;

namespace DALVEREX.DORROTRA.Nest
{
	public class Genetic
	{
		/// <summary>
		/// Partially mapped crossover: swaps a segment that wraps past the end, then repairs the
		/// rest of each child through the swap mapping so it stays a permutation.
		/// </summary>
		public static List<List<T>> CrossoverPMX<T>(List<T> parent1, List<T> parent2, Random rnd)
		{
			List<T> list = new List<T>(parent1);
			List<T> list2 = new List<T>(parent2);
			int num = rnd.Next(parent1.Count);
			int num2 = rnd.Next(parent1.Count);
			// Segment length wraps; for example count 10, start 7, end 2 gives 5 positions: 7, 8,
			// 9, 0, 1. Equal cut points swap nothing.
			int num3 = num2 - num;
			if (num3 < 0)
			{
				num3 += parent1.Count;
			}
			Dictionary<T, T> dictionary = new Dictionary<T, T>(num3 * 2);
			Dictionary<T, T> dictionary2 = new Dictionary<T, T>(num3 * 2);
			for (int i = 0; i < num3; i++)
			{
				int num4 = (i + num) % parent1.Count;
				T t = list[num4];
				T t2 = list2[num4];
				list[num4] = t2;
				list2[num4] = t;
				dictionary[t] = t2;
				dictionary2[t2] = t;
			}
			Genetic.checkUnmappedElements<T>(list, dictionary2, num, num2);
			Genetic.checkUnmappedElements<T>(list2, dictionary, num, num2);
			return new List<List<T>>
			{
				list,
				list2
			};
		}

		/// <summary>
		/// Tournament of q random draws with repeats; q must be at least 1 and the list non-empty,
		/// or the index stays -1 and the lookup throws.
		/// </summary>
		public static T SelectBest<T>(List<T> n, int q, Random rnd) where T : IComparable
		{
			int num = -1;
			for (int i = 0; i < q; i++)
			{
				int num2 = rnd.Next(n.Count);
				if (num < 0 || n[num2].CompareTo(n[num]) < 0)
				{
					num = num2;
				}
			}
			return n[num];
		}

		public static T SelectWorst<T>(List<T> n, int q, Random rnd) where T : IComparable
		{
			int num = -1;
			for (int i = 0; i < q; i++)
			{
				int num2 = rnd.Next(n.Count);
				if (num < 0 || n[num2].CompareTo(n[num]) > 0)
				{
					num = num2;
				}
			}
			return n[num];
		}

		private static void checkUnmappedElements<T>(List<T> offspring, Dictionary<T, T> mapping, int mappingStart, int mappingEnd)
		{
			for (int i = 0; i < offspring.Count; i++)
			{
				if (!Genetic.isInsideMappedRegion(i, mappingStart, mappingEnd))
				{
					T t = offspring[i];
					// Mappings are followed in a chain until the value no longer occurs in the
					// swapped segment.
					while (mapping.ContainsKey(t))
					{
						t = mapping[t];
					}
					offspring[i] = t;
				}
			}
		}

		private static bool isInsideMappedRegion(int position, int startPoint, int endPoint)
		{
			bool flag = position >= startPoint && position < endPoint;
			// Handles a segment that wraps around, where start is greater than end.
			bool flag2 = startPoint > endPoint && (position >= startPoint || position < endPoint);
			return flag || flag2;
		}
	}
}
