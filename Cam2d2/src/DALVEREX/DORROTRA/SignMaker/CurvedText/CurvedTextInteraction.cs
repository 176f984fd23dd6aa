/*
 * Interactive text entry along a polyline, with a CurvedTextWriter doing the writing. The
 * constructor sets the height and the current font, left-justified. Activation opens a character
 * map form and deactivation disposes of it. The form feeds characters into OnKeyPress, the same
 * path as typed keys. OnKeyDown lets only a few control keys reach the base handler. OnKeyPress
 * turns the remaining characters into adds and deletes on the writer, and the caret is redrawn on
 * every temporary-graphics paint.
 */
using DALVEREX.Genamo;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.DORROTRA.CAD;
using System;
using DALVEREX.DORROTRA.SignMaker.FontTracer;

namespace DALVEREX.DORROTRA.SignMaker.CurvedText
{
	public class CurvedTextInteraction : InputPoint
	{
		public CurvedTextInteraction(Drawing drw, Poly2d basePoly, Point2d basePoint, double height) : base(null, GetPointFlags.None, null)
		{
			this.writer = new CurvedTextWriter(drw, basePoly, basePoint);
			writer.SetHeight(height);
			writer.SetFont(CadAPI.Variables.CurrentFont, TextJustify.Left, TextJustify.Left);
		}
		
		public override void GetCmdOptions(List<CmdOption> res)
		{
			var menuToggleFont = new CmdOption(selectFontId, LTF.SelectFont, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(UID.CurvedTextSelectFont));
			var menuToggleCharMap = new CmdOption(charMapToggle, LTF.CharacterMap, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx(UID.CurvedTextCharMap));
			res.Add(menuToggleFont);
			res.Add(menuToggleCharMap);
			res.Add(null);
			base.GetCmdOptions(res);
		}
		
		public override void OnCmdOption(CmdOption opt)
		{
			if (opt.ID == selectFontId) {
				// CharMapForm が立ち上がっている状態で Font を変更しようとすると
				// CharMapForm が固まってしまうので、その場合は入力を無視します。
				if (charmapform.Visible) return;
				var f = new SelectFontForm(CadAPI.Variables.CurrentFont);
				if (f.ShowDialog() == DialogResult.OK) {
					CoreAPI.EchoLine(CoreAPI.NotifyString(f.SelectedFont.Name));
					SetCurrentFont(f.SelectedFont.FontID);
				}
			} else if (opt.ID == charMapToggle) {
				// Only hides or shows the form; it stays alive until OnActivate(false) disposes of
				// it.
				charmapform.Visible = !charmapform.Visible;
			} else {
				base.OnCmdOption(opt);
			}
		}

		public override void OnActivate(bool active)
		{
			if (active) {
				// Passing OnKeyPress as the callback makes a character chosen in the map go
				// through the same filtering as a typed key.
				charmapform = new CharMapForm(OnKeyPress, CadAPI.Variables.CurrentFont);
				charmapform.Left = 10;
				charmapform.Top = 10;
				CoreAPI.EchoLine(MakePrompt(LTF.EnterText, null));
			} else {
				charmapform.Dispose();
			}
		}

		protected override void OnPaintTempGraphics(XORDrawer s)
		{
			writer.DrawCaret(s);
			base.OnPaintTempGraphics(s);
		}

		public override void OnKeyDown(KeyEventArgs ke)
		{
			if (ke.KeyCode == Keys.Space) {
				// スペースキーはキー入力に含んでください。
				// これにより、文字入力のインタラクティブを開始できます。
				return;
			}

			// Every other key, letters included, is kept from the base handler, so text keys are
			// not taken as commands.
			if (IsSpecialKeyEvent(ke))
				base.OnKeyDown(ke);
		}

		static bool IsSpecialKeyEvent(KeyEventArgs ke)
		{
			bool b1 = ke.Control && (ke.KeyCode == Keys.F || ke.KeyCode == Keys.M); // Font と Map
			bool b2 = (ke.KeyCode == Keys.Return || ke.KeyCode == Keys.Enter);     // enter
			bool b3 = (ke.KeyCode == Keys.Escape);                                 // escape
			return b1 || b2 || b3;
		}

		public override void OnKeyPress(char c)
		{
			// Drops characters typed with Ctrl held, so the Ctrl+F and Ctrl+M shortcuts do not
			// insert text.
			if (CoreAPI.IsControlDown())
				return;

			if (c == (char) 27 || c == '\n' || c == '\r')
				return;         // Esc, Enter
			else if (c == (char) 8)
				DelChar(); // Backspace
			else if (c == '\t')
				for (int i = 0; i < 4; i++)
					AddChar(' ');
			else {
				AddChar(c);
			}
		}

		void SetCurrentFont(string fontid)
		{
			writer.SetFont(fontid, TextJustify.Left, TextJustify.Left);
			// Storing the font globally makes the next curved-text session start with it, because
			// the constructor and OnActivate both read CurrentFont.
			CadAPI.Variables.CurrentFont = fontid;
			// charmapform is created in OnActivate, so this must run while the interaction is
			// active.
			charmapform.SetFont(fontid);
		}

		void AddChar(char ch)
		{
			writer.AddChar(ch);
		}

		void DelChar()
		{
			writer.DelChar();
		}

		CharMapForm charmapform;
		CurvedTextWriter writer;

		static readonly string charMapToggle = UID.CurvedTextCharMapToggle;
		static readonly string selectFontId = UID.CurvedTextSelectFontToggle;
	}
}
