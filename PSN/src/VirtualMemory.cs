/*
 * Holds the objects allocated in one VM, local or global, as an ordered list with a save level, so
 * its contents can be snapshotted and later put back or cut down to an earlier size.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PSN
{
	public class VirtualMemory
	{
		private bool global;
		private List<object> objects = new List<object>();
		private int savelevel = 1;

		public VirtualMemory(bool global)
		{
			this.global = global;
		}

		public int Size { get { return objects.Count; } }
		public int Capacity { get { return objects.Capacity; } }
		public bool Global { get { return global; } }

		public void Add(ICloneable obj)
		{
			objects.Add(obj);
		}

		public int SaveLevel
		{
			get { return savelevel; }
			set { savelevel = value; }
		}

		// small wrapper to implement memory release
		public void Shrink(int newsize)
		{
			while (objects.Count > newsize) objects.RemoveAt(objects.Count - 1);
		}

		public object this[int idx]
		{
			get { return objects[idx]; }
		}

		// clones all data and returns a snapshot list with all data
		public List<object> DataCopy()
		{
			// TAny arrays and Hashtables get a shallow Clone, so their slots can be rolled back
			// while the elements stay shared; any other object goes in by reference.
			List<object> save = new List<object>();
			foreach (object obj in objects)
			{
				TAny[] arr = obj as TAny[];
				Hashtable dc = obj as Hashtable;
				if (arr != null) { save.Add(arr.Clone()); continue; }
				if (dc != null) { save.Add(dc.Clone()); continue; }
				save.Add(obj);
			}
			return save;
		}

		// sets data to the given snapshot data
		public void DataRestore(List<object> data)
		{
			// The snapshot list becomes the live list itself, not a copy, so later Adds also
			// change it.
			objects = data;
		}
	}
}
