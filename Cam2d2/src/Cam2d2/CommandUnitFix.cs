/*
 * Entities in every block definition are rescaled between inches and millimetres after a Yes/No
 * prompt. Parts are handled separately: each shared part definition is scaled only once per run,
 * and each placement is moved so that its origin lands on the scaled position.
 */
using DALVEREX.DORROTRA;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;

using System.Windows.Forms;
using System.Collections.Generic;

namespace Cam2d2
{
	public class CommandUnitFix
	{
		/// <summary>
		/// Holds the part definitions already scaled in this run, so that several placements of one
		/// definition do not scale it repeatedly; it is cleared at the start of each Execute.
		/// </summary>
		private readonly HashSet<object> scaledDefinitions = new HashSet<object>();
		#region IUserCommand Members

		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.UnitFix;
			unique_id = "_unit_fix";
		}

		public void Execute()
		{
			// Metric drawings are scaled from inches to millimetres by 25.4, and other drawings
			// from millimetres to inches by 1/25.4.
			bool metric = CoreAPI.CurrentDrawing.Variables.UnitSystem == UnitSystem.Metric;
			string fromUnit = "mm";
			double fac = 1 / 25.4;

			if (metric)
			{
				fromUnit = "Inches";
				fac = 25.4;
			}

			// Any answer other than Yes cancels before anything is changed.
			if (System.Windows.Forms.MessageBox.Show(LTF.Scale + fromUnit + "?", System.Windows.Forms.Application.ProductName, System.Windows.Forms.MessageBoxButtons.YesNo) != System.Windows.Forms.DialogResult.Yes)
				return;

			Matrix2d mat = Matrix2d.CreateScaling(fac);
			scaledDefinitions.Clear();

			foreach (BlockDefinition block in CoreAPI.CurrentDrawing.Blocks)
				foreach (Entity e in block.Entities)
					if (e is EntityPart)
						ScalePart(e as EntityPart, mat);
					else
						e.Transform(mat);
		}

		private void ScalePart(EntityPart part, Matrix2d mat)
		{
			// HashSet.Add returns false for a definition that is already present, so only its
			// first placement scales the shared geometry.
			if (scaledDefinitions.Add(part.Part.Part))
			{
				part.Part.Part.Original.Transform(mat);
				foreach (PartPoly pp in part.Part.Part.Geometry)
					pp.Transform(mat);
			}

			// Maps the local origin through the placement matrix to find where the part sits,
			// scales that point, and adds the difference as a translation. For example, an origin
			// at (10,0) with factor 25.4 moves to (254,0), a shift of 244.
			Point2d newpoint = new Point2d(0, 0);
			newpoint.Transform(part.Matrix);
			Point2d oldpoint = new Point2d(newpoint);

			newpoint.Transform(mat);
			part.Matrix = part.Matrix * Matrix2d.CreateTranslation(newpoint.x - oldpoint.x, newpoint.y - oldpoint.y);
			// Called on the part, its instance and its definition, all three of which were changed
			// above.
			part.Uncache();
			part.Part.Uncache();
			part.Part.Part.Uncache();
		}

		#endregion
	}
}
