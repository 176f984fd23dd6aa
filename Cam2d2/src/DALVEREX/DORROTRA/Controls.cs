/*
 * Defines user commands that either open an external target with Process.Start or change which
 * part of the current drawing is shown. Each class reports its display name, id and sometimes a
 * shortcut through GetCommandInfo, and does its work in Execute. The view commands work out a
 * target world rectangle, either from points the user picks or from the rectangle now visible, and
 * all hand it to CommandZoomExtents.AnimateTo. CommandPan and CommandZoom also expose static
 * helpers that other commands and callers can use without prompting.
 */
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Windows.Forms;
using System.Windows.Media.Media3D;
using ad;
using AForge;
using DALVEREX;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.Properties;
using TXTextControl;
using static System.Net.Mime.MediaTypeNames;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.TrackBar;

namespace DALVEREX.DORROTRA
{
	internal class CommandServiceCenter : IUserCommand
	{
		/// <summary>
		/// The shortkey parameter is passed by ref, so a command that does not assign it, like this
		/// one, leaves the caller's value as it was.
		/// </summary>
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.System;
			unique_id = ajm.xfl();
		}

		public void Execute()
		{
			// A Local license that is not a trial opens one target directly; any other case opens
			// a different target with the machine's LockID appended to it.
			if (CoreAPI.DALVEREXLicense.dab() && CoreAPI.DALVEREXLicense.czy() == LicenseSystem.MyLicenseType.Local && !CoreAPI.TrialLicense) { Process.Start(ajm.xfm()); return; }
			Process.Start(ajm.xfn() + CoreAPI.LockID());
		}
	}

	internal class CommandBugpad : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = ajm.xfo();
			unique_id = ajm.xfp();
			shortkey = new ShortCutEx(ajm.wzp());
		}

		public void Execute()
		{
			Process.Start(ajm.xfq());
		}
	}

	internal class CommandSifter : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = ajm.xfr();
			unique_id = ajm.xfs();
			shortkey = new ShortCutEx(ajm.xft());
		}

		public void Execute()
		{
			Process.Start(ajm.xfu());
		}
	}

	internal class CommandPan : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortcut)
		{
			name = LTF.Pan;
			unique_id = ajm.xfv();
		}

		public void Execute()
		{
			CommandPan.Apply();
		}

		/// <summary>
		/// Does nothing if the user cancels either prompt; otherwise it pans with the 400 ms
		/// animation.
		/// </summary>
		public static void Apply()
		{
			Vector2d panVector = CommandPan.GetPanVector();
			if (panVector is null)
			{
				return;
			}
			CommandPan.Pan(panVector, 400.0);
		}

		/// <summary>
		/// Takes the world rectangle now visible, translates it by the vector and animates to it,
		/// so the zoom level stays the same and only the position changes.
		/// </summary>
		public static void Pan(Vector2d panvector, double milliseconds = 400.0)
		{
			Extents2d extents2d = DirectDrawUtil.VisibleWorldRect(CoreAPI.CurrentDrawing);
			extents2d.Translate(panvector);
			CommandZoomExtents.AnimateTo(extents2d, milliseconds);
		}

		private static Vector2d GetPanVector()
		{
			Point2d panvector;
			if (CoreAPI.GetPoint(out panvector, null, LTF.SpecifyBasePoint, null, null, GetPointFlags.SetLastPoint) == InputResult.Cancel) { return null; }
			Point2d panvector2;
			// While the second point is picked, an XOR line is drawn from the base point to the
			// cursor as feedback.
			PaintDelegate paintDelegate = delegate (XORDrawer s) { s.DrawWorldLine(panvector, s.TrackingPoint); };
			if (CoreAPI.GetPoint(out panvector2, null, LTF.SpecifyPoint, paintDelegate, null, GetPointFlags.SetLastPoint) == InputResult.Cancel) { return null; }
			// The vector is the base point minus the second point, so picking (10,10) and then
			// (30,10) gives (-20,0) and the visible rectangle is translated by that amount.
			return panvector - panvector2;
		}

		/// <summary>
		/// One pan step is 40% of the visible height; a view 100 units tall gives 40.
		/// </summary>
		internal static double PanUnit()
		{
			Extents2d extents2d = DirectDrawUtil.VisibleWorldRect(CoreAPI.CurrentDrawing);
			return extents2d.Height / 2.5;
		}
	}

	internal class CommandZoom : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortcut)
		{
			name = LTF.Zoom;
			unique_id = ajm.xfw();
		}

		private static double Lerp(double min, double max, double frac)
		{
			return min + (max - min) * frac;
		}

		private static double Fraction(double min, double max, double value)
		{
			// A zero-width range makes this divide by zero, which for doubles gives infinity or
			// NaN instead of throwing.
			return (value - min) / (max - min);
		}

		/// <summary>
		/// Zoompercent is the new size as a percentage of the old one, so 50 halves the width and
		/// height and 200 doubles them.
		/// </summary>
		private static Extents2d ComputeZoomedInViewport(double zoompercent, Extents2d from, Point2d zoomat)
		{
			double scale = zoompercent / 100.0;
			double left;
			double right;
			CommandZoom.ComputeForOneDimension(from.Left, from.Right, zoomat.x, from.Width * scale, out left, out right);
			double bottom;
			double top;
			CommandZoom.ComputeForOneDimension(from.Bottom, from.Top, zoomat.y, from.Height * scale, out bottom, out top);
			return new Extents2d(left, bottom, right, top);
		}

		/// <summary>
		/// Places a span of tosize so the point at keeps the same relative position it had in the
		/// old span. Example: old 0..100, at 50, tosize 50 gives half 25, lowest 25, highest 75,
		/// fraction 0.5, centre 50, so the result is 25..75. With at 0 the fraction is 0, the
		/// centre is 25 and the result is 0..50. When zooming out, lowest is larger than highest,
		/// and the same formula still holds.
		/// </summary>
		private static void ComputeForOneDimension(double frommin, double frommax, double at, double tosize, out double tomin, out double tomax)
		{
			double half = tosize / 2.0;
			double lowest = frommin + half;
			double highest = frommax - half;
			double fraction = CommandZoom.Fraction(frommin, frommax, at);
			double centre = CommandZoom.Lerp(lowest, highest, fraction);
			tomin = centre - half;
			tomax = centre + half;
		}

		private static Extents2d ComputeZoomedOutViewport(double zoompercent, Extents2d fromViewport, Point2d zoomat)
		{
			// Adds the percentage to 100, so passing 100 gives 200% and doubles the view; for
			// 0..100 about 50 the result is -50..150.
			return CommandZoom.ComputeZoomedInViewport(100.0 + zoompercent, fromViewport, zoomat);
		}

		public static void TestZoom()
		{
			Extents2d extents2d = new Extents2d(0.0, 0.0, 100.0, 50.0);
			Extents2d extents2d2 = CommandZoom.ComputeZoomedInViewport(50.0, extents2d, new Point2d(50.0, 25.0));
			_ = extents2d2.Width;
			_ = extents2d2.Height;
			extents2d = new Extents2d(0.0, 0.0, 100.0, 50.0);
			Extents2d extents2d3 = CommandZoom.ComputeZoomedInViewport(50.0, extents2d, new Point2d(50.0, 25.0));
			_ = extents2d3.Left;
			_ = extents2d3.Right;
			_ = extents2d3.Top;
			_ = extents2d3.Bottom;
			extents2d = new Extents2d(0.0, 0.0, 100.0, 50.0);
			Extents2d extents2d4 = CommandZoom.ComputeZoomedInViewport(50.0, extents2d, new Point2d(0.0, 0.0));
			_ = extents2d4.Left;
			_ = extents2d4.Right;
			_ = extents2d4.Top;
			_ = extents2d4.Bottom;
			extents2d = new Extents2d(0.0, 0.0, 100.0, 50.0);
			Extents2d extents2d5 = CommandZoom.ComputeZoomedInViewport(50.0, extents2d, new Point2d(100.0, 0.0));
			_ = extents2d5.Left;
			_ = extents2d5.Right;
			extents2d = new Extents2d(0.0, 0.0, 100.0, 50.0);
			Extents2d extents2d6 = CommandZoom.ComputeZoomedOutViewport(100.0, extents2d, new Point2d(50.0, 25.0));
			_ = extents2d6.Width;
			_ = extents2d6.Height;
			extents2d = new Extents2d(0.0, 0.0, 100.0, 50.0);
			Extents2d extents2d7 = CommandZoom.ComputeZoomedOutViewport(100.0, extents2d, new Point2d(0.0, 50.0));
			_ = extents2d7.Left;
			_ = extents2d7.Right;
			_ = extents2d7.Top;
			_ = extents2d7.Bottom;
		}

		public void Execute()
		{
			// Keeps asking for zoom points until the user cancels, so several zooms can be chained
			// in one run of the command.
			while (true)
			{
				string prompt = LTF.ClickToZoomIn + ajm.ecb() + LTF.HoldControlToZoomOut + ajm.ecc();
				Point2d zoompoint;
				if (CoreAPI.GetPoint(out zoompoint, null, prompt, null, null, GetPointFlags.SetLastPoint) == InputResult.Cancel) { return; }
				// Holding Control while clicking zooms out about the point; otherwise the view
				// zooms in.
				if (!CoreAPI.IsControlDown()) { CommandZoom.ZoomIn(zoompoint); }
				else { CommandZoom.ZoomOut(zoompoint); }
			}
		}
		/// <summary>
		/// Doubles the visible size about the point, with a short 100 ms animation.
		/// </summary>
		public static void ZoomOut(Point2d zoompoint) { Extents2d from = DirectDrawUtil.VisibleWorldRect(CoreAPI.CurrentDrawing); CommandZoomExtents.AnimateTo(CommandZoom.ComputeZoomedOutViewport(100.0, from, zoompoint), 100.0); }
		public static void ZoomIn(Point2d zoompoint)
		{
			Extents2d visibleWorldRect = DirectDrawUtil.VisibleWorldRect(CoreAPI.CurrentDrawing);
			// Halves the visible width and height about the clicked point, so that point stays in
			// place on screen.
			Extents2d extents = CommandZoom.ComputeZoomedInViewport(50.0, visibleWorldRect, zoompoint);
			CommandZoomExtents.AnimateTo(extents, 100.0);
		}
	}

	public class CommandZoomOut : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.Zoom;
			unique_id = ajm.xfx();
		}

		public void Execute()
		{
			// Both step commands return early when no drawing is open, then zoom about the
			// cursor's world position with no prompt.
			if (CoreAPI.CurrentDrawing == null) { return; }
			CommandZoom.ZoomOut(CoreAPI.CursorWorldPosition);
		}
	}

	public class CommandZoomIn : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.Zoom;
			unique_id = ajm.xfy();
		}

		public void Execute()
		{
			if (CoreAPI.CurrentDrawing == null) { return; }
			CommandZoom.ZoomIn(CoreAPI.CursorWorldPosition);
		}
	}

	internal class CommandZoomWindow : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortcut)
		{
			name = LTF.ZoomWindow;
			unique_id = ajm.xfz();
		}

		public void Execute()
		{
			Point2d start;
			if (CoreAPI.GetPoint(out start, null, LTF.SpecifyPoint, null, null, GetPointFlags.SetLastPoint) == InputResult.Cancel) { return; }
			Point2d end;
			// A rubber-band rectangle from the first corner to the cursor is XOR-drawn while the
			// opposite corner is picked.
			PaintDelegate paintDelegate = delegate (XORDrawer s) { s.DrawWorldRectangle(start.x, start.y, s.TrackingPoint.x, s.TrackingPoint.y); };
			if (CoreAPI.GetPoint(out end, null, LTF.SpecifyOppositeCorner, paintDelegate, null, GetPointFlags.SetLastPoint) == InputResult.Cancel) { return; }
			CommandZoomExtents.AnimateTo(new Extents2d(start, end), 400.0);
		}
	}

	internal class CommandZoomObject : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortcut)
		{
			name = LTF.ZoomObject;
			unique_id = ajm.xga();
		}

		public void Execute()
		{
			LinkListNode<Entity> tgtNode;
			if (CoreAPI.SelectEntity(out tgtNode, LTF.SelectObject, null, null) != InputResult.OK) { return; }
			CommandZoomObject.Apply(tgtNode);
		}

		/// <summary>
		/// Returns false and leaves the view as it is when the entity's extents are not valid.
		/// </summary>
		public static bool Apply(LinkListNode<Entity> e)
		{
			Extents2d extents = e.Data.Extents;
			if (!extents.Valid) { return false; }
			// A box thinner than 1e-06 in either direction is offset by 1.0 first, because scaling
			// a near-zero size by 1.05 would leave it near zero.
			if (extents.Width < 1E-06 || extents.Height < 1E-06) { extents.Offset(1.0); }
			// Growing the box by 5% about its centre leaves a small margin around the object.
			extents.Scale(1.05, extents.Center);
			CommandZoomExtents.AnimateTo(extents, 400.0);
			return true;
		}
	}

	internal class CommandToggleFullscreen : IUserCommand
	{
		public void GetCommandInfo(out string name, out string unique_id, ref ShortCutEx shortkey)
		{
			name = LTF.ToggleFullscreen;
			unique_id = ajm.xgb();
		}

		public void Execute()
		{
		}
	}
}
