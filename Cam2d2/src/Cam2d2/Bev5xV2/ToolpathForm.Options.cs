/*
 * Turns the toolpath form's option controls into changes on the toolpath of the item selected in
 * listBox1. Most handlers write one control's value into that toolpath's Settings and then call
 * Recalculate, usually followed by UpdateRapids. The shared skiprecalc flag suppresses that
 * recalculation, so several controls can be filled in a row with a single recalculation at the
 * end, as button19_Click does. GetCurves runs an interactive pick loop that takes a contour,
 * restarts it near the picked point, pairs it with its connected contour and removes both from the
 * pool, recording them for undo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;
using System.Reflection;
using System.Management;

using DALVEREX.Genamo;
using DALVEREX.DORROTRA;

using devDept.Eyeshot;
using devDept.Eyeshot.Translators;
using devDept.Graphics;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Control;
using System.Text;


namespace Cam2d2.Bev5xV2
{
	public partial class ToolpathForm : NonModalForm, DALVEREX.DORROTRA.IHelpIDOverride
	{
		#region -- Windows Designer		

		/// <summary>
		/// Returns true only when both a selected contour and a connected partner were found and
		/// taken out of curves; false covers Accept, Back, a miss, an open contour, no partner and
		/// any exception, with isundo telling Back apart.
		/// </summary>
		private bool GetCurves(out devDept.Geometry.Point3D selpt, out int cidx, List<ICurve> curves, out EntityContour top, out EntityContour bot, out EntityContour sub, List<Segment3D> cons, 
			Point3D firstpt, out bool isundo, List<List<ICurve>> undo = null)
		{
			// Out parameters get values up front so every early return below leaves them assigned.
			isundo = false;
			sub = null;
            top = bot = null;
            try
			{
				List<ICurve> ncurves = new List<ICurve>();

				// With firstpt given, only contours starting at the same Z as firstpt can be
				// picked; with null, every curve is offered.
				foreach( ICurve contour in curves )
				{
					if( firstpt == null )
                    {
						ncurves.Add( contour );
                    }
					else if( Calc.Equals( contour.StartPoint.Z, firstpt.Z ) )
                    {
						ncurves.Add( contour );
                    }
				}

				EventOption e_back = new EventOption( "Back", LTF.Back, new ShortKey( Keys.Back, false, false, false ) );
				EventOption e_width = new EventOption( "Width", LTF.Width, new ShortKey( Keys.D, false, false, false ) );

				// The pick offers Accept plus Width, and Back replaces Width whenever there is
				// something to undo.
				List<EventOption> events = BevAPI.ConvertToList( Event3d5x.Accept, e_width );

				if( undo != null && undo.Count > 0 )
                {
					events = BevAPI.ConvertToList( Event3d5x.Accept, e_back );
				}

				EventOption outev;
				// Choosing Width asks for the bridge width, stores it and asks for the point
				// again; cancelling that input ends the whole call with false.
				while( true )
				{
					selpt = BevAPI.GetPointOnCurve( LTF.SpecifyPoint, null, null, out outev, out cidx, events, ncurves.ToArray() );

					if( outev == e_width )
                    {
						if( 
							CoreAPI.GetDoubleDist(
								ref BridgeWidth, 
								LTF.Width,
								0.001 ) != InputResult.OK
						)
							return false;
						else
                        {
							using( UserConfig userconfig = new UserConfig( "Options", false, false ) )
							{
								userconfig["BridgeWidth"] = BridgeWidth;
							}
						}

					}
					else
                    {
						break;
                    }

				}	//	while( true )




				// Undo entries are inserted at index 0, so taking undo[0] restores the most
				// recently removed pair to the pool.
				if( outev == e_back )
                {
					List<ICurve> last = undo[0];
					undo.RemoveAt( 0 );
	
					curves.AddRange( last );
					isundo = true;
					return false;
                }
				else if( outev == Event3d5x.Accept )
                {
					return false;
                }
				else if( cidx < 0 )
                {
					return false;
                }
				else
				{
					ICurve selcrv = ncurves[cidx];

					top = selcrv as EntityContour;	// selected;

					// The copy is closed and restarted rather than the pool's own entity, so the
					// original in curves stays unchanged.
					sub = new EntityContour( top );
					BevAPI.CloseCurve( sub, 0.01 );
					
					if( sub.IsClosed )
					{
						List<Point3D> endpts = new List<Point3D>();
						foreach( ICurve s in sub.CurveList )
						{
							endpts.Add( s.EndPoint );
						}

						// When the cursor is within half the pick box of a segment end point, the
						// start snaps to that corner instead of the raw picked point.
						Point3D snapped = BevAPI.Snap( endpts, BevAPI.Viewport.currentMousePos, BevAPI.Viewport.PickBoxSize / 2 );
						if( snapped != null )
                        {
							selpt = snapped;
                        }
						// The parameter of the closest point becomes the new start, so the closed
						// contour begins where the user clicked; open contours are rejected.
						sub.ClosestPointTo( selpt, out double prm );
						sub = sub.SetStart( prm );
					}
					else
                    {
						return false;
                    }


					sub.Regen( 0.1 );

					// top is rebuilt from the restarted copy, while selcrv still refers to the
					// pool entry that must be removed below.
					top = new EntityContour( sub );

					// A negative index means no contour in curves links to top through the
					// segments in cons.
					int otherindex = FindConnectedContour( top, cons, curves );

					if( otherindex < 0 )
					{
						return false;
					}
					else
					{
						bot = curves[otherindex] as EntityContour;

                        if (undo != null)
                        {
	                        // Each undo entry holds the partner first and the selected curve
	                        // second; Back adds both back together.
	                        List<ICurve> undolist = new List<ICurve>();
	                        undolist.Add( curves[otherindex] );
	                        undolist.Add( selcrv );
	                        undo.Insert( 0, undolist );
						}
						
						// The partner is removed first because it is addressed by index, and
						// removing selcrv first could shift that index.
						curves.Remove( curves[otherindex] );
						curves.Remove( selcrv );

						return true;
					}
				}
			}
			catch
			{
				// Any failure during picking or geometry work ends the selection as if nothing was
				// chosen.
				selpt = null;
                cidx = 0;
				return false;
            }
		}

		private void FlipWindup_CheckedChanged(object sender, EventArgs e)
		{
			if( listBox1.SelectedItem == null )
				return;

			EntityToolPath tp = ((ToolpathItem)listBox1.SelectedItem).tp;

			if( tp == null )
				return;

			// Only the setting changes here; no recalculation follows.
			tp.Settings.ToggleStart = FlipWindup.Checked;
		}

		private void Attributes_SelectedIndexChanged(object sender, EventArgs e)
		{
			// While skiprecalc is set, combo changes made by code are not written back to the
			// toolpath.
			if( skiprecalc )
				return;

			if( listBox1.SelectedItem == null )
				return;

			EntityToolPath tp = ((ToolpathItem)listBox1.SelectedItem).tp;

			if( tp == null )
				return;

			// The list draws the attribute, so the item's area is invalidated and redrawn through
			// ListBox.OnDrawItem.
			tp.Settings.Attribute = Attributes.Text;
			
			listBox1.Invalidate( listBox1.GetItemRectangle( listBox1.SelectedIndex ) );
		}

		private void button16_Click(object sender, EventArgs e)
		{
			string newstr = "";

			if( InputStringForm.Show( LTF.Attribute, "", ref newstr, false, false, false ) )
			{
				// Semicolons become commas before the lookup, so the stored and searched text
				// always agree; an existing entry is selected instead of added twice.
				newstr = newstr.Replace( ';', ',' );
				int index = Attributes.Items.IndexOf( newstr );
				if( index < 0 )
					index = Attributes.Items.Add( newstr );

				Attributes.SelectedIndex = index;
			}
		}

		private void button15_Click(object sender, EventArgs e)
		{
			int sel = Attributes.SelectedIndex;

			if( sel >= 0 && Attributes.Text != "" )
			{
				Attributes.Items.RemoveAt( sel );

				// After deleting the last item the selection moves back one: with 3 items and
				// index 2 removed, sel 2 is not below the new count 2 and becomes 1; emptying the
				// list leaves -1 and nothing selected.
				if( sel >= Attributes.Items.Count )
					sel--;

				if( sel >= 0 )
					Attributes.SelectedIndex = sel;
			}
		}

		private void SixAxisAutomaticRotation_CheckedChanged(object sender, EventArgs e)
		{
			if( listBox1.SelectedItem == null )
				return;

			EntityToolPath tp = ((ToolpathItem)listBox1.SelectedItem).tp;

			if( tp == null )
				return;

			// The manual rotation index can be edited only when neither automatic rotation nor
			// SixAxis is checked.
			SixAxisRotationIndex.Enabled = !SixAxisAutomaticRotation.Checked && !SixAxis.Checked;

			tp.Settings.SixAxisAutomaticRotation = SixAxisAutomaticRotation.Checked;
			if( !skiprecalc )
			{
				Recalculate();
				UpdateRapids();
			}
		}

		private void SixAxisRotationIndex_Validated(object sender, EventArgs e)
		{
			if( listBox1.SelectedItem == null )
				return;

			EntityToolPath tp = ((ToolpathItem)listBox1.SelectedItem).tp;

			if( tp == null )
				return;

			tp.Settings.SixAxisRot = SixAxisRotationIndex.Value;
			if( !skiprecalc )
			{
				Recalculate();
				UpdateRapids();
			}
		}

		private void SixAxisToCenter_CheckedChanged(object sender, EventArgs e)
		{
			if( listBox1.SelectedItem == null )
				return;

			EntityToolPath tp = ((ToolpathItem)listBox1.SelectedItem).tp;

			if( tp == null )
				return;

			tp.Settings.SixAxisToCenter = SixAxisToCenter.Checked;

			if( !skiprecalc )
			{
				Recalculate();
				UpdateRapids();
			}
		}

		private void button17_Click(object sender, EventArgs e)
		{
			// Moving focus to panel1 lets a control still being edited raise its Validated handler
			// before the standoffs are reset.
			panel1.Focus();

			// Holding Ctrl clears every connection's standoff; otherwise each is computed from the
			// machine's standoff settings, converted from degrees to radians, and that
			// connection's tool tilt.
			bool ctrl = CoreAPI.IsControlDown();

			if( listBox1.SelectedItem == null )
				return;

			EntityToolPath tp = ((ToolpathItem)listBox1.SelectedItem).tp;

			if( tp == null )
				return;

			foreach( ConnectionVector cv in tp.GetBlock( null ).Connections )
			{
				if( ctrl )
                {
					cv.Standoff = 0;
                }
				else
                {
	                cv.Standoff = Calc.GetStandoffDist( mac.StandoffStartAngle * BevAPI.DegToRad, mac.HeadMaxTilt * BevAPI.DegToRad, mac.StandoffDistance, cv.ToolTilt );
                }
			}

			if( !skiprecalc )
			{
				Recalculate();
				UpdateRapids();
			}
		}


		private void TiltStandoff_CheckedChanged(object sender, EventArgs e)
		{
			if( listBox1.SelectedItem == null )
				return;

			EntityToolPath tp = ((ToolpathItem)listBox1.SelectedItem).tp;

			if( tp == null )
				return;

			// This option recalculates but does not call UpdateRapids.
			tp.Settings.TiltedStandoff = TiltedStandoff.Checked;
			if( !skiprecalc )
			{
				Recalculate();
			}
		}

		private void NoSpeedRamping_CheckedChanged(object sender, EventArgs e)
		{
			if( listBox1.SelectedItem == null )
				return;

			EntityToolPath tp = ((ToolpathItem)listBox1.SelectedItem).tp;

			if( tp == null )
				return;

			// Only the setting changes here; no recalculation follows.
			tp.Settings.NoSpeedRamping = NoSpeedRamping.Checked;
		}

		private void LeadinRadius_Validated(object sender, EventArgs e)
		{
			if( listBox1.SelectedItem == null )
				return;

			EntityToolPath tp = ((ToolpathItem)listBox1.SelectedItem).tp;

			if( tp == null )
				return;

			tp.Settings.Leads.LeadinRadius = LeadinRadius.Value;
			if( !skiprecalc )
			{
				Recalculate();
				UpdateRapids();
			}
		}

		private void LeadoutRadius_Validated(object sender, EventArgs e)
		{
			if( listBox1.SelectedItem == null )
				return;

			EntityToolPath tp = ((ToolpathItem)listBox1.SelectedItem).tp;

			if( tp == null )
				return;

			tp.Settings.Leads.LeadoutRadius = LeadoutRadius.Value;
			if( !skiprecalc )
			{
				Recalculate();
				UpdateRapids();
			}
		}

		private void button18_Click(object sender, EventArgs e)
		{
			ReverseToolpath();
		}

		private void toolTip1_Popup(object sender, PopupEventArgs e)
		{
			// The translated text is set with the handler detached, so a Popup raised while the
			// text changes does not run this handler again.
			toolTip1.Popup -= new System.Windows.Forms.PopupEventHandler( this.toolTip1_Popup );

			toolTip1.SetToolTip( e.AssociatedControl, Translator.GetString( toolTip1.GetToolTip( e.AssociatedControl ) ) );

			toolTip1.Popup += new System.Windows.Forms.PopupEventHandler( this.toolTip1_Popup );
		}

		private void button19_Click(object sender, EventArgs e)
		{
			if( listBox1.SelectedItem == null )
				return;

			EntityToolPath tp = ((ToolpathItem)listBox1.SelectedItem).tp;

			if( tp == null )
				return;

			LeadForm lead = new LeadForm( LeadType.External, mac.Type, true, 0 );

			if( lead.ShowDialog() == System.Windows.Forms.DialogResult.OK )
			{
				// skiprecalc keeps the control handlers fired by these assignments from
				// recalculating; the settings are then written directly and recalculated once.
				skiprecalc = true;

				Leadin.Value = lead.selectedlead.InLength;
				Leadout.Value = lead.selectedlead.OutLength;
				LeadinRadius.Value = lead.selectedlead.InRadius;
				LeadoutRadius.Value = lead.selectedlead.OutRadius;

				// A preset with nonzero overcut turns overcut on, but a zero overcut never turns
				// it off.
				if( !UseOvercut.Checked && lead.selectedlead.Overcut != 0 )
					UseOvercut.Checked = true;

				Overcut.Value = lead.selectedlead.Overcut;
				Piercing.SelectedPiercingType = lead.selectedlead.Piercing;

				skiprecalc = false;

				tp.Settings.Overcut = lead.selectedlead.Overcut;
				tp.Settings.UseOvercut = UseOvercut.Checked;
				tp.Settings.Leads.Leadin = Leadin.Value;
				tp.Settings.Leads.Leadout = Leadout.Value;
				tp.Settings.Leads.LeadinRadius = LeadinRadius.Value;
				tp.Settings.Leads.LeadoutRadius = LeadoutRadius.Value;

				// Lead angles are applied only when the toolpath has a kerf; otherwise a message
				// is shown, while the lengths, radii and overcut set above still take effect.
				if( tp.Settings.Kerf != KerfType.None )
				{
					tp.SetLeadInAngle( lead.selectedlead.InAngle );
					tp.SetLeadOutAngle( lead.selectedlead.OutAngle );
				}
				else
				{
					System.Windows.Forms.MessageBox.Show( LTF.lat );
				}

				Recalculate();
				UpdateRapids();
			}
		}
		#endregion

		protected override void Dispose( bool disposing )
		{
			// components holds the designer-created components and may be null when none were
			// created.
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
	}
}
