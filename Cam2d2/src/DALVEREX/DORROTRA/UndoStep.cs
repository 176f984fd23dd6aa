/*
 * Groups the IUndoable operations recorded for one action under an optional name. Undo replays
 * them newest first and Redo oldest first, so an operation that depends on an earlier one is
 * undone before it. Null operations are ignored.
 */
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
	internal class UndoStep
	{
		string name;
		List<IUndoable> operations = new List<IUndoable>();

		public UndoStep()
		{
		}

		public void AddOperation(IUndoable u)
		{
			if (u != null) operations.Add(u);
		}

		public void Undo(Drawing drw)
		{
			for (int i = operations.Count - 1; i >= 0; i--)
			{
				operations[i].Undo(drw);
			}
		}

		public void Redo(Drawing drw)
		{
			for (int i = 0; i < operations.Count; i++)
			{
				operations[i].Redo(drw);
			}
		}

		public int NumOperations { get { return operations.Count; } }
		public string Name { get { return name; } set { name = value; } }
	}
}
