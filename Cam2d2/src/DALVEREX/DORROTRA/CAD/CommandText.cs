/*
 * Implements text entry. Execute asks for a base point and a height, then creates an empty text
 * entity that the user fills by typing. Each press of Return starts a new line, one line spacing
 * below the last along the text angle, and takes on that line's angle, height and justification.
 * InputText edits the live entity key by key and redraws a caret after its last character.
 * TextBasePoint adds a font option that changes the font used for new text.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	public class CommandText : IUserCommand
	{
		public void GetCommandInfo( out string name, out string unique_id, ref ShortCutEx shortkey )
		{
			name=LTF.Text;
			unique_id="TEXT";
		}

		public void Execute()
		{
			Drawing drw=CoreAPI.GetDrawingOrExcept();
			CoreAPI.UnselectAll();

			Point2d bp;

				TextBasePoint bptp=new TextBasePoint();
				CoreAPI.Echo( bptp.MakePrompt( LTF.SpecifyBasePoint, null ) );

				if( bptp.Activate() == InputResult.OK ) {
					
				bp = bptp.SelectedPoint;
					double height;

					if( CoreAPI.GetDist( out height, bp, LTF.SpecifyHeight, CadAPI.Variables.TextHeight, null ) != InputResult.Cancel ) {

						EntityText et=new EntityText( CadAPI.Variables.CurrentFontText, CadAPI.Str_EmptyString, bp, 0.0, height );

						double linespacingdist=et.GetLineSpacing() * height;
						LinkListNode<Entity> etn=drw.AddEntity( et );
						InputText it=new InputText( drw, et );
						while( it.Activate() != InputResult.Cancel ) {
							// new line
							int prevlength=et.Text.Length;
							// A line that is empty or only spaces is removed. If it was truly
							// empty, the height is saved and typing ends; if it held only spaces,
							// a new line still starts.
							if( et.Text.TrimEnd().Length == 0 ) {
								drw.EraseEntity( etn );
								if( prevlength == 0 ) {
									CadAPI.Variables.TextHeight=et.Height;
									et=null;
									break;
								}
							}

							linespacingdist=et.GetLineSpacing() * et.Height;
							// Moves the base point perpendicular to the text angle, on the side of
							// angle minus 90 degrees, which is straight down when the angle is 0.
							bp=bp.Polar( et.Angle - Math.PI * 0.5, linespacingdist );

							et=new EntityText( CadAPI.Variables.CurrentFontText, CadAPI.Str_EmptyString, bp, et.Angle, et.Height, et.XJustify, et.YJustify, 0 );
							etn=drw.AddEntity( et );

							it=new InputText( drw, et );
						}
						// After Cancel or a break, the last used height becomes the default for
						// the next run.
						if( et != null )
							CadAPI.Variables.TextHeight=et.Height;

						// A trailing line left empty or only spaces when the user cancels is also
						// removed.
						if( et != null && et.Text.TrimEnd().Length == 0 ) {
							// last text was empty, delete
							drw.EraseEntity( etn );
						}
					}
				}
		}
	}

	class TextBasePoint : InputPoint
	{

		public TextBasePoint() : base( null, GetPointFlags.None, null )
		{
		}

		public override void GetCmdOptions( List<CmdOption> res )
		{
			res.Add( new CmdOption( LTF.CommandTextFont, LTF.SelectFont, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx( ShortKeys.CommandTextSelectFont ) ) );
			res.Add( null );
			base.GetCmdOptions( res );
		}

		public override void OnCmdOption( CmdOption opt )
		{
			if( opt.ID == LTF.CommandTextFont ) {
				if( !CoreAPI.SetBusyCode( LTF.Busy_General ) ) return;
				SelectFontForm f=new SelectFontForm( CadAPI.Variables.CurrentFontText );
				if( f.ShowDialog() == System.Windows.Forms.DialogResult.OK ) {
					CoreAPI.EchoLine( CoreAPI.NotifyString( f.SelectedFont.Name ) );
					CoreAPI.Echo( MakePrompt( LTF.SpecifyBasePoint, null ) );
					CadAPI.Variables.CurrentFontText=f.SelectedFont.FontID;
				}
			} else
				base.OnCmdOption( opt );
		}

		protected override void OnMouseDown( Point2d pos )
		{
			// The base class sets SelectedPoint first, and then the chosen point is echoed.
			base.OnMouseDown( pos );
			CoreAPI.EchoLine( Format.PointToString( CoreAPI.CurrentDrawing, SelectedPoint, false ) );
		}
	}


	class InputText : InputPoint
	{
		EntityText et;
		Drawing drw;
		Point2d cursor;

		public InputText( Drawing drw, EntityText et ) : base( null, GetPointFlags.None, null )
		{
			this.et=et;
			this.drw=drw;
			// Until the text changes, the caret sits at the base point; UpdateText moves it after
			// that.
			cursor=et.BasePoint;
		}

		public override void OnActivate( bool active )
		{
			if( active )
				CoreAPI.Echo( MakePrompt( LTF.EnterText, null ) );
			base.OnActivate( active );
		}

		public override void GetCmdOptions( List<CmdOption> res )
		{
			res.Add( new CmdOption( LTF.CommandTextAngle, LTF.Angle, null, CommandOptionFlag.RightMenu, null ) );
			res.Add( new CmdOption( LTF.CommandTextHeight, LTF.Height, null, CommandOptionFlag.RightMenu, null ) );
			res.Add( new CmdOption( LTF.CommandTextXToggle, LTF.ToggleXJustify, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx( ShortKeys.CommandTextXToggle ) ) );
			res.Add( new CmdOption( LTF.CommandTextYToggle, LTF.ToggleYJustify, null, CommandOptionFlag.RightMenu | CommandOptionFlag.Console, new ShortCutEx( ShortKeys.CommandTextYToggle ) ) );
			res.Add( new CmdOption( LTF.CommandTextCharMap, LTF.CharacterMap, null, CommandOptionFlag.RightMenu, null ) );
		}

		public override void OnCmdOption( CmdOption opt )
		{
			if( opt.ID == LTF.CommandTextAngle ) {
				CoreAPI.EchoLine( CoreAPI.NotifyString( LTF.Angle ) );
				double a;
				if( CoreAPI.GetAngle( out a, et.BasePoint, LTF.SpecifyAngle, 0.0, null ) != InputResult.Cancel ) {
					et.Angle=a;
					UpdateText();
				}
				CoreAPI.Echo( MakePrompt( LTF.EnterText, null ) );
			} else if( opt.ID == LTF.CommandTextHeight ) {
				CoreAPI.EchoLine( CoreAPI.NotifyString( LTF.Height ) );
				double h;
				if( CoreAPI.GetDist( out h, et.BasePoint, LTF.SpecifyHeight, et.Height, null ) != InputResult.Cancel ) {
					et.Height=h;
					UpdateText();
				}
				CoreAPI.Echo( MakePrompt( LTF.EnterText, null ) );
			} else if( opt.ID == LTF.CommandTextXToggle ) {
				string[] names=new string[] { LTF.Left, LTF.Right, LTF.Center };
				// Cycles the value 0, 1, 2, 0, and the names array is read at the new value. For
				// example, 0 becomes 1 and echoes the second name.
				et.XJustify=(TextJustify)(((int)et.XJustify + 1)
					% 3);
				CoreAPI.EchoLine( CoreAPI.NotifyString( names[(int)et.XJustify] ) );
				UpdateText();
				CoreAPI.Echo( MakePrompt( LTF.EnterText, null ) );
			} else if( opt.ID == LTF.CommandTextYToggle ) {
				string[] names=new string[] { LTF.Bottom, LTF.Top, LTF.Center };
				et.YJustify=(TextJustify)(((int)et.YJustify + 1)
					% 3);
				CoreAPI.EchoLine( CoreAPI.NotifyString( names[(int)et.YJustify] ) );
				UpdateText();
				CoreAPI.Echo( MakePrompt( LTF.EnterText, null ) );
			} else if( opt.ID == LTF.CommandTextCharMap )
				using( CharMapForm cmapf=new CharMapForm( OnKeyPress, CadAPI.Variables.CurrentFontText ) ) {
					cmapf.ShowDialog();
				}
		}

		/// <summary>
		/// Left empty so that mouse clicks don't pick a point and end the input; only Return or
		/// Cancel ends it.
		/// </summary>
		protected override void OnMouseDown( Point2d pos )
		{
		}

		protected override void OnPaintTempGraphics( XORDrawer s )
		{
			// The caret is a line as long as the text height, drawn at angle plus 90 degrees from
			// the caret point.
			Point2d e=cursor.Polar( et.Angle + Math.PI * 0.5, et.Height );
			s.DrawWorldLine( cursor, e );
			base.OnPaintTempGraphics( s );
		}

		public override void OnKeyDown( System.Windows.Forms.KeyEventArgs ke )
		{
			if( ke.KeyCode == System.Windows.Forms.Keys.Space ) {
				et.Text+=CadAPI.Str_SpaceString;
				UpdateText();
			} else if( ke.KeyCode == System.Windows.Forms.Keys.Return ) {
				if( et.Text.Length > 0 )
					CoreAPI.EchoLine( CoreAPI.NotifyString( et.Text ) );
				else
					CoreAPI.EchoLine( CadAPI.Str_EmptyString );
				// Setting the result to OK ends this Activate call; Execute then starts the next
				// line.
				InputResult=InputResult.OK;	// done
			} else if( ke.KeyCode == System.Windows.Forms.Keys.Back ) {
				if( et.Text.Length > 0 ) {
					et.Text=et.Text.Substring( 0, et.Text.Length - 1 );
					UpdateText();
				}
			} else
				base.OnKeyDown( ke );
		}

		/// <summary>
		/// Uncaching comes first so that LowLeft and DX are worked out from the edited text. The
		/// caret is then placed DX along the text angle from the lower-left corner.
		/// </summary>
		private void UpdateText()
		{
			et.Uncache();
			cursor=et.LowLeft.Polar( et.Angle, et.DX );
			CoreAPI.UpdateGFX( UpdateGFXMode.Redraw );
		}

		public override void OnKeyPress( char c )
		{
			// Characters typed while Control is held without Alt are ignored.
			if( CoreAPI.IsControlDown() && !CoreAPI.IsAltDown() ) {
			} else if( c == 27 || c == '\n' || c == Convert.ToChar(13) || c == '\t' || c == Convert.ToChar(8) || c == (' ')) {
				// do nothing
			} else {
				// Escape, newline, carriage return, tab, backspace and space are not added here,
				// because space, Return and backspace are handled in OnKeyDown.
				et.Text=et.Text + c;
				UpdateText();
			}
		}
	}
}
