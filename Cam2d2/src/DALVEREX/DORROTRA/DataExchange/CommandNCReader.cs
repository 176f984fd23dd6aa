using System;
using System.IO;
using System.Windows.Forms;
using System.Text;
using Turtle;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;

namespace DALVEREX.DORROTRA.DataExchange
{
	/// <summary>
	/// Interface allowing the use of NC sample code as a loadable command.
	/// </summary>
	public class CommandNCReader : IUserCommand
	{
		/// <summary>
		/// All vectors are relative to this point
		/// </summary>
		public static DALVEREX.Genamo.Point2d ZeroPoint;

		private bool position_form;
		private int form_x;
		private int form_y;

		/// =======================================================================

		/// <summary>
		/// Name of command envoked from a menu.
		/// </summary>
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			// hier der Name, der im Menu erscheinen soll
			name = LTF.NCReader;

			// Jeder Command braucht eine unique ID, sonst funktioniert das Command-Caching nicht. Neue ID mit tools/guidgen
			unique_id = ad.ajm.yev();
		}

		/// <summary>
		/// Actual code to execute the command.
		/// </summary>
		public void Execute()
		{
			// The toolpath is saved before any dialog opens, so a refusal here leaves the drawing
			// untouched.
			if(!CoreAPI.SaveToolpath(ad.ajm.jye())) return; // There is unsaved geometry. This command might change it, so we do this first.

			using(UserConfig uc = new UserConfig(ad.ajm.qdw(), false, false))
			{
				// Init the Dialog
				OpenFileDialog openFileDialog1 = new OpenFileDialog();
				openFileDialog1.FileName = uc.String(ad.ajm.yew(), ad.ajm.dkb());
				openFileDialog1.InitialDirectory = uc.String(ad.ajm.qlu(), ad.ajm.dkb());

				// Ask user for point and return cancel if user cancels.
				if(CoreAPI.GetPoint(out ZeroPoint, DefaultPoint, LTF.SpecifyPoint, null, null, GetPointFlags.SetLastPoint) == InputResult.Cancel) return;
				// Remembering the picked point makes it the default for the next run of the
				// command.
				DefaultPoint = new Point2d(ZeroPoint);

				// If user cancels the dialog, return.
				if(openFileDialog1.ShowDialog() != DialogResult.OK) return;
				string[] lines = File.ReadAllLines(openFileDialog1.FileName, Encoding.Default);

				FileInfo NCFile = new FileInfo(openFileDialog1.FileName);

				// The byte length of the file, not the line count, is passed on as the progress
				// total.
				int passes = (int) NCFile.Length; // for progress bar

				// Detect the NC dialect.
				INCParser parser = DetectParser(lines);

				// The form receives the lines, the chosen parser and the zero point; the move
				// table it builds is read back through NCReaderForm.Program.
				using(NCReaderForm frm = new NCReaderForm(lines, parser, ZeroPoint, passes, openFileDialog1.FileName))
				{
					// Position form like last time
					if(position_form)
					{
						frm.StartPosition = FormStartPosition.Manual;
						frm.Left = form_x;
						frm.Top = form_y;
						using(UserConfig fc = new UserConfig(ad.ajm.qeb(), false, false))
						{
							// Saved width and height are restored only from the second run on,
							// when position_form is set.
							int savedw = fc.Int(ad.ajm.fjp(), frm.Size.Width);
							int savedh = fc.Int(ad.ajm.qec(), frm.Size.Height);
							frm.Size = new System.Drawing.Size(savedw, savedh);
						}
					}
					else
					{
						// On the first run the form is placed at the top-left corner of the
						// working area of the screen that holds the main window.
						frm.StartPosition = FormStartPosition.Manual;
						var screenCenter = Screen.FromControl(Program.MainForm).WorkingArea;
						frm.Left = screenCenter.Left;
						frm.Top = screenCenter.Top;
					}
					position_form = true;

					// The redraw handler is hooked here so the preview is painted while the
					// non-modal input is active.
					SystemEvents.OnRedrawWorld += SystemEvents_OnRedrawWorld;

					InputNCReaderForm rf = new InputNCReaderForm(frm);
					rf.Activate();

					if(frm.AddArcs)
					{
						// Geometry is added only after the input loop returns, using the move
						// table the form left behind.
						foreach(NCLine line in NCReaderForm.Program)
						{
							// Rapid moves are skipped unless the operator enables them; cutting
							// moves are always added.
							if(!line.Rapid || frm.AddRadpids) // operator might turn off rapid addition
							{
								if(line.Arc != null) AddArc(line.Arc, line.RGB);
								// ExtraArc holds the second half of a full circle, so both parts
								// must be added to keep the circle closed.
								if(line.ExtraArc != null) AddArc(line.ExtraArc, line.RGB);
							}
						}
					}

					form_x = frm.Left;
					form_y = frm.Top;
				}
				CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);

				uc[ad.ajm.qlu()] = Path.GetDirectoryName(openFileDialog1.FileName);
				uc[ad.ajm.yew()] = Path.GetFileName(openFileDialog1.FileName);
				// Clearing the table makes the redraw and mouse handlers return early once the
				// command is over.
				NCReaderForm.Program = null;
			}
		}

		/// <summary>
		/// Add a line to the GFX canvas. Must be linear or arc.
		/// </summary>
		/// <param name="arc"></param>
		/// <param name="color"></param>
		void AddArc(Arc2d arc, int color)
		{
			if(arc == null) return;
			if(arc.Linear)
			{
				Line2d line = Line2d.CreateFromArc(arc);
				CadAPI.AddLine(line, color);
			}
			else
			{
				CadAPI.AddArc(arc, color);
			}
		}

		/// <summary>
		/// A file is treated as ESSI if it holds at least 4 lines that are plain integers.
		/// </summary>
		/// <param name="lines"></param>
		/// <returns></returns>
		bool IsEssiFile(string[] lines)
		{
			// Four integer-only lines are enough to tell ESSI from ISO; the scan stops as soon as
			// the fourth is found.
			int int_count = 0; // all we're looking for here is a signature.
			foreach(string line in lines)
			{
				int i;
				if(int.TryParse(line, out i))
				{
					int_count++;
					if(int_count >= 4) return true;
				}
			}
			return false;
		}

		INCParser DetectParser(string[] lines)
		{
			if(IsEssiFile(lines))
			{
				return new ESSIMachine();
			}
			return new ISOMachine();
		}

		/// Fields ===============================================================
		public static int RedrawColorPosition = 0;
		private static DALVEREX.Genamo.Point2d DefaultPoint = new DALVEREX.Genamo.Point2d();
		/// <summary>
		/// Last drawn cutting point.
		/// </summary>
		internal static DALVEREX.Genamo.Point2d CurrentToolPos = null;

		/// Redraw program on WorldRedraw Event ================================
		void SystemEvents_OnRedrawWorld(object sender, RedrawEventArgs e)
		{
			// Program is not showing.
			if(NCReaderForm.Program == null) return;

			// Draw lines, make endpoint of last arc the heat cutting point.
			Point2d CuttingPoint = null;
			for(int x = 0; x < NCReaderForm.Program.Count; x++)
			{
				NCLine Line = NCReaderForm.Program[x];
				if(Line.Arc != null)
				{
					Arc2d arc = Line.Arc;
					// The marker starts at the first arc's start so it is shown even when nothing
					// is cut yet.
					if(CuttingPoint == null) CuttingPoint = arc.Start;

					int color;
					// Draw portion of line where cut has passed in its own color
					if(x <= RedrawColorPosition)
					{
						color = ColorUtil.DORROTRAIntToRGB(Line.RGB);
						CuttingPoint = arc.End;
					}
					else
					{
						color = 0x777777;
					}

					int linewidth = 0;
					// Only the selected move is drawn thick, so the current position stands out.
					if(x == RedrawColorPosition) linewidth = 3;
					e.painter.LineWidth = linewidth;

					e.painter.Color = color;

					e.painter.DrawArcT(arc.X1, arc.Y1, arc.X2, arc.Y2, arc.Bulge);

					Arc2d Positioning = Line.ExtraArc;
					if(Positioning != null) e.painter.DrawArcT(Positioning.X1, Positioning.Y1, Positioning.X2, Positioning.Y2, Positioning.Bulge);
				}
			}

			// Draw the little heat cutter point.
			if(CuttingPoint == null) return;

			e.painter.LineWidth = 2;
			e.painter.Color = 0xffffff;
			e.painter.DrawMarkT(CuttingPoint.x, CuttingPoint.y, MarkType.Square, 8);

			// The last cut end point is kept for other code to read.
			CurrentToolPos = CuttingPoint;
		}
	}

	/// <summary>
	/// Non-Modal Forms.
	/// </summary>
	class InputNCReaderForm : InputNonModalDialog
	{
		NCReaderForm form;

		/// <summary>
		/// Create the Form.
		/// </summary>
		/// <param name="frm">The NC reader form.</param>
		public InputNCReaderForm(Form frm) : base(frm)
		{
			form = frm as NCReaderForm;
		}

		/// Collect More Input ===================================================
		/// <summary>
		/// Override this to do any catching of key events
		/// </summary>
		/// <param name="ke"></param>
		public override void OnKeyDown(KeyEventArgs ke)
		{
			form.NCReaderForm_KeyDown(null, ke);
			base.OnKeyDown(ke);
		}

		/// <summary>
		/// Override this to pick points from the view
		/// </summary>
		/// <param name="pos"></param>
		protected override void OnMouseDown(Point2d pos)
		{
			// Safety.
			if(NCReaderForm.Program == null) return;

			// Try to find the arc in the list nearest to the clicked position.
			int newpos = -1;
			for(int x = 0; x < NCReaderForm.Program.Count; x++)
			{
				// Find Radial arcs (the user only sees arcs)
				Arc2d arc = NCReaderForm.Program[x].Arc;
				if(arc == null) continue;
				// Treat any arc as the closest if there is nothing yet.
				// Or keep the closest.
				if(newpos < 0 || arc.Distance(pos) < NCReaderForm.Program[newpos].Arc.Distance(pos))
				{
					newpos = x;
				}
			}

			// Clicking the already selected move does nothing, which avoids a useless redraw.
			if(newpos < 0 || newpos == CommandNCReader.RedrawColorPosition) return;

			// Set the new position as the point cut so far
			CommandNCReader.RedrawColorPosition = newpos; // Sets the GFX highlight position

			// Setting the list selection keeps the list in step with the highlighted move.
			form.listBox1.SelectedIndex = newpos;

			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
		}
	}
}
