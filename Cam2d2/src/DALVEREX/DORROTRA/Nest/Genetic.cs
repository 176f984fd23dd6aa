/*
 * Generic helpers for a genetic algorithm over orderings: partially mapped crossover (PMX) that
 * keeps each child a permutation, and tournament selection that picks the best or worst of q
 * random draws by CompareTo.
 */
using System;
using System.Collections.Generic;

namespace DALVEREX.DORROTRA.Nest
{
	public class Genetic
	{
		/// <summary>
		/// Swaps the parents' values across a random, possibly wrapping range, then repairs
		/// duplicates outside it. Example: p1=[1,2,3,4,5], p2=[3,4,5,1,2], start 1, end 3 give
		/// child1 [1,4,5,4,5], repaired to [1,4,5,2,3], and child2 [5,2,3,1,4]. If start equals
		/// end, length is 0 and both children equal their parents.
		/// </summary>
		public static List<List<T>> CrossoverPMX<T>(List<T> parent1, List<T> parent2, Random rnd)
		{
			List<T> child1 = new List<T>(parent1);
			List<T> child2 = new List<T>(parent2);
			int start = rnd.Next(parent1.Count);
			int end = rnd.Next(parent1.Count);
			int length = end - start;
			// When end comes before start, the range wraps: with Count 5, start 3 and end 1,
			// length is 3, covering positions 3, 4 and 0.
			if (length < 0)
			{
				length += parent1.Count;
			}
			Dictionary<T, T> map1to2 = new Dictionary<T, T>(length * 2);
			Dictionary<T, T> map2to1 = new Dictionary<T, T>(length * 2);
			for (int i = 0; i < length; i++)
			{
				int pos = (i + start) % parent1.Count;
				T t = child1[pos];
				T t2 = child2[pos];
				child1[pos] = t2;
				child2[pos] = t;
				map1to2[t] = t2;
				map2to1[t2] = t;
			}
			Genetic.checkUnmappedElements<T>(child1, map2to1, start, end);
			Genetic.checkUnmappedElements<T>(child2, map1to2, start, end);
			return new List<List<T>>
			{
				child1,
				child2
			};
		}

		/// <summary>
		/// Draws q indices with replacement and keeps the one that sorts lowest. q must be at least
		/// 1, or best stays -1 and n[-1] throws.
		/// </summary>
		public static T SelectBest<T>(List<T> n, int q, Random rnd) where T : IComparable
		{
			int best = -1;
			for (int i = 0; i < q; i++)
			{
				int pick = rnd.Next(n.Count);
				if (best < 0 || n[pick].CompareTo(n[best]) < 0)
				{
					best = pick;
				}
			}
			return n[best];
		}

		public static T SelectWorst<T>(List<T> n, int q, Random rnd) where T : IComparable
		{
			int worst = -1;
			for (int i = 0; i < q; i++)
			{
				int pick = rnd.Next(n.Count);
				if (worst < 0 || n[pick].CompareTo(n[worst]) > 0)
				{
					worst = pick;
				}
			}
			return n[worst];
		}

		/// <summary>
		/// Follows the mapping chain until it reaches a value that is not a key. This turns a value
		/// duplicated by the swapped range into the one it displaced.
		/// </summary>
		private static void checkUnmappedElements<T>(List<T> offspring, Dictionary<T, T> mapping, int mappingStart, int mappingEnd)
		{
			for (int i = 0; i < offspring.Count; i++)
			{
				if (!Genetic.isInsideMappedRegion(i, mappingStart, mappingEnd))
				{
					T t = offspring[i];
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
			bool inside = position >= startPoint && position < endPoint;
			// The wrapped case covers a range that runs from start to the end of the list and then
			// continues from 0 up to end.
			bool insideWrapped = startPoint > endPoint && (position >= startPoint || position < endPoint);
			return inside || insideWrapped;
		}
	}
}
