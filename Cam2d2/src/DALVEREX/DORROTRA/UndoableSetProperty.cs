/*
 * Records a change to a named property of a VariableSpace. Undo writes the old value back and Redo
 * writes the new one, both through RawSetProperty with the stored name. olddata and newdata are
 * public fields, so a caller can change them after construction.
 */
using System;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
	internal class UndoableSetProperty : IUndoable
	{
		private VariableSpace holder;
		private string propname;
		public object olddata;
		public object newdata;

		public UndoableSetProperty(VariableSpace varspace, string propertyname, object oldvalue, object newvalue)
		{
			this.holder = varspace;
			this.propname = propertyname;
			this.olddata = oldvalue;
			this.newdata = newvalue;
		}

		#region IUndoable Members

		public void Do(Drawing drw) { throw new Exception("Not Implemented"); }
		public void Undo(Drawing drw) { holder.RawSetProperty(propname, olddata); }
		public void Redo(Drawing drw) { holder.RawSetProperty(propname, newdata); }

		#endregion
	}
}
