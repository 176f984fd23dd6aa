/*
 * Records that a color index was switched on in the drawing's color table, so that it can be
 * switched off and back on.
 */
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
	internal class UndoableAddColor : IUndoable
	{
		private int index;
		private bool valid;

		public UndoableAddColor(int colorindex)
		{
			// Indexes below 0 or above CadColor.ByBlock are replaced by CadColor.Foreground, so
			// each table access below uses an index within 0..CadColor.ByBlock.
			if (colorindex < 0 || colorindex > CadColor.ByBlock)
				this.index = CadColor.Foreground;
			else
				this.index = colorindex;

			this.valid = false;
		}

		public void Do(Drawing drw)
		{
			// If the entry was already true, valid stays false, so Undo and Redo leave alone a
			// color that existed before this step.
			if (!drw.ColorTable[this.index])
			{
				drw.ColorTable[this.index] = true;
				valid = true;
			}
		}

		public void Undo(Drawing drw)
		{
			if (this.valid) drw.ColorTable[this.index] = false;
		}

		public void Redo(Drawing drw)
		{
			if (this.valid) drw.ColorTable[this.index] = true;
		}
	}
}
