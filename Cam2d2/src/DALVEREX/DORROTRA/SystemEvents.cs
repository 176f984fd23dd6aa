/*
 * Defines the argument classes and a static hub that raises application-wide notifications. These
 * cover new, activated and modified drawings, entity add, erase and replace, clipboard copy and
 * paste, DIG reading and writing, redraws, startup, shutdown and unit changes. Each internal
 * Trigger method returns at once when there are no subscribers; otherwise it builds a fresh args
 * object and invokes the handlers. The redraw and back-buffer triggers first reset the painter and
 * set its transform to the drawing's current view. The paste, copy and entity notifications are
 * public delegate fields rather than events, so any code can invoke them or replace every
 * subscriber with a plain assignment.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DALVEREX.Genamo;
using Turtle;

namespace DALVEREX.DORROTRA
{
	/// <summary>
	/// Drawing is assigned by TriggerOnNewDrawing after construction, not through a constructor.
	/// </summary>
	public class NewDrawingEventArgs : System.EventArgs
	{
		public Drawing Drawing;
	}
	
	public class ActivateDrawingEventArgs : System.EventArgs
	{
		public Drawing Drawing;
	}
	
	public class ModifyDrawingEventArgs : System.EventArgs
	{
		public Drawing Drawing;
	}
	
	public class PasteEventArgs : System.EventArgs
	{
		/// <summary>
		/// A paste subscriber sets Handled to true to stop TriggerOnPaste from calling the
		/// subscribers after it.
		/// </summary>
		public bool Handled;
		public IDataObject DataObject;
		public PasteEventArgs(IDataObject datobj) {DataObject = datobj;}
	}
	
	public class CopyEventArgs : System.EventArgs
	{
		/// <summary>
		/// The entity list, drawing and CopyBitmap flag are passed through unchanged from
		/// TriggerOnCopy; this class only carries them.
		/// </summary>
		public List<LinkListNode<Entity>> Entities;
		public Drawing Drawing;
		/// <summary>
		/// Dataobject can be modified arbitrarily in the event subscribers.
		/// </summary>
		public DataObject DataObject;
		public bool CopyBitmap;
		public CopyEventArgs(Drawing drw, List<LinkListNode<Entity>> ents, DataObject datobj, bool copy_bitmap) {
			Drawing = drw;
			Entities = ents;
			DataObject = datobj;
			CopyBitmap = copy_bitmap;
		}
	}
	
	public class ReplaceEntityEventArgs : System.EventArgs
	{
		public Drawing Drawing;
		/// <summary>
		/// OldEntity is the node still held in the drawing's list, while NewEntity is a bare entity
		/// with no node yet.
		/// </summary>
		public LinkListNode<Entity> OldEntity;
		public Entity NewEntity;
		public ReplaceEntityEventArgs(Drawing drw, LinkListNode<Entity> oldent, Entity newent) {
			Drawing = drw;
			OldEntity = oldent;
			NewEntity = newent;
		}
	}

	public class EraseEntityEventArgs : System.EventArgs
	{
		public Drawing Drawing;
		public LinkListNode<Entity> Deleted;
		public EraseEntityEventArgs(Drawing drw, LinkListNode<Entity> deleted) {
			Drawing = drw;
			Deleted = deleted;
		}
	}

	public class AddEntityEventArgs : System.EventArgs
	{
		public Drawing Drawing;
		public LinkListNode<Entity> Added;
		public AddEntityEventArgs(Drawing drw, LinkListNode<Entity> added) {
			Drawing = drw;
			Added = added;
		}
	}

	public class WriteDIGVariablesEventArgs : System.EventArgs
	{
		public DIGWriterData WriterData;
		public Drawing Drawing;
		public WriteDIGVariablesEventArgs(DIGWriterData wd, Drawing drw)
		{
			WriterData = wd;
			Drawing = drw;
		}
	}

	public class WriteDIGDrawingObjectsEventArgs : System.EventArgs
	{
		public DIGWriterData WriterData;
		public Drawing Drawing;
		/// <summary>
		/// LimitEnts comes unchanged from the caller of TriggerOnWriteDIGDrawingObjects, and
		/// nothing here checks it for null.
		/// </summary>
		public List<LinkListNode<Entity>> LimitEnts;
		public WriteDIGDrawingObjectsEventArgs(DIGWriterData wd, Drawing drw, List<LinkListNode<Entity>> limitents)
		{
			WriterData = wd;
			Drawing = drw;
			LimitEnts = limitents;
		}
	}

	public class WriteDIGUserDataEventArgs : System.EventArgs
	{
		public DIGWriterData WriterData;
		public Drawing Drawing;
		public WriteDIGUserDataEventArgs(DIGWriterData wd, Drawing drw)
		{
			WriterData = wd;
			Drawing = drw;
		}
	}

	public class ReadDIGVariablesEventArgs : System.EventArgs
	{
		public DIGReaderData ReaderData;
		public Drawing Drawing;
		public ReadDIGVariablesEventArgs(DIGReaderData d, Drawing drw)
		{
			ReaderData = d;
			Drawing = drw;
		}
	}

	public class ReadDIGDrawingObjectsEventArgs : System.EventArgs
	{
		public DIGReaderData ReaderData;
		public Drawing Drawing;
		public ReadDIGDrawingObjectsEventArgs(DIGReaderData d, Drawing drw)
		{
			ReaderData = d;
			Drawing = drw;
		}
	}

	public class ReadDIGUserDataEventArgs : System.EventArgs
	{
		public DIGReaderData ReaderData;
		public Drawing Drawing;
		public ReadDIGUserDataEventArgs(DIGReaderData d, Drawing drw)
		{
			ReaderData = d;
			Drawing = drw;
		}
	}

	public class RedrawEventArgs : System.EventArgs
	{
		/// <summary>
		/// Drawer wraps the same painter, and a new XORDrawer is built for every args object.
		/// </summary>
		public Painter painter;
		public XORDrawer Drawer;
		public RedrawEventArgs(Painter p)
		{
			painter = p;
			Drawer = new XORDrawer(p);
		}
	}
	
	public class PainterEventArgs : System.EventArgs
	{
		public readonly Painter Painter;
		public PainterEventArgs(Painter p) {Painter = p;}
	}

	public static class SystemEvents
	{
		/// <summary>
		/// Because this is a field and not an event, outside code can assign to it and replace
		/// every subscriber, or invoke it directly without TriggerOnPaste.
		/// </summary>
		public static EventHandler<PasteEventArgs> OnPaste;

		public static EventHandler<ReplaceEntityEventArgs> OnReplaceEntity;
		public static EventHandler<AddEntityEventArgs> OnAddEntity;
		public static EventHandler<EraseEntityEventArgs> OnEraseEntity;
		public static EventHandler<CopyEventArgs> OnCopy;
		
		public static event EventHandler<NewDrawingEventArgs> OnNewDrawing;
		internal static void TriggerOnNewDrawing(Drawing drw)
		{
			// With no subscribers the event is null, so no args object is created.
			if (OnNewDrawing != null)
			{
				NewDrawingEventArgs arg = new NewDrawingEventArgs();
				arg.Drawing = drw;
				// The sender is null; handlers find the drawing only in the args.
				OnNewDrawing(null, arg);
			}
		}
		
		public static event EventHandler<ActivateDrawingEventArgs> OnActivateDrawing;
		internal static void TriggerOnActivateDrawing(Drawing drw)
		{
			if (OnActivateDrawing != null)
			{
				ActivateDrawingEventArgs arg = new ActivateDrawingEventArgs();
				arg.Drawing = drw;
				OnActivateDrawing(null, arg);
			}
		}
		
		public static event EventHandler<ModifyDrawingEventArgs> OnModifyDrawing;
		internal static void TriggerOnModifyDrawing(Drawing drw)
		{
			if (OnModifyDrawing != null)
			{
				ModifyDrawingEventArgs arg = new ModifyDrawingEventArgs();
				arg.Drawing = drw;
				OnModifyDrawing(null, arg);
			}
		}

		public static event EventHandler<WriteDIGVariablesEventArgs> OnWriteDIGVariables;
		public static event EventHandler<WriteDIGDrawingObjectsEventArgs> OnWriteDIGDrawingObjects;
		public static event EventHandler<WriteDIGUserDataEventArgs> OnWriteDIGUserData;

		public static event EventHandler<ReadDIGVariablesEventArgs> OnReadDIGVariables;
		public static event EventHandler<ReadDIGDrawingObjectsEventArgs> OnReadDIGDrawingObjects;
		public static event EventHandler<ReadDIGUserDataEventArgs> OnReadDIGUserData;
		
		public static event EventHandler<RedrawEventArgs>  OnRedrawWorld;
		public static event EventHandler<RedrawEventArgs>  OnRedrawOverlay;
		public static event EventHandler<PainterEventArgs> OnModifyBackBuffer;
		public static event EventHandler<EventArgs>        OnCommandFinished;
		public static event EventHandler<EventArgs>        OnEscapePressed;
		
		internal static void TriggerOnRedrawWorld(Painter p, Drawing drw)
		{
			if (OnRedrawWorld != null)
			{
				// The reset happens once, before all handlers run, and they share the one painter;
				// a handler that changes attributes therefore passes those changes on to the next
				// handler in the list.
				p.ResetAttributes();
				p.Transform = drw.CurrentViewTransform;
				RedrawEventArgs args = new RedrawEventArgs(p);
				// In the redraw, back-buffer, command-finished and unit-change triggers the
				// drawing is the sender, while most other triggers pass null.
				OnRedrawWorld(drw, args);
			}
		}

		internal static void TriggerOnRedrawOverlay(Painter p, Drawing drw)
		{
			if (OnRedrawOverlay != null)
			{
				p.ResetAttributes();
				p.Transform = drw.CurrentViewTransform;
				RedrawEventArgs args = new RedrawEventArgs(p);
				OnRedrawOverlay(drw, args);
			}
		}

		internal static void TriggerOnEscapePressed()
		{
			if (OnEscapePressed != null) OnEscapePressed(null, new EventArgs());
		}

		internal static void TriggerOnCommandFinished(Drawing drw)
		{
			if (OnCommandFinished != null) OnCommandFinished(drw, new EventArgs());
		}
		
		/// <summary>
		/// Triggered on every modification of the pixel content of the Backbuffer.
		/// </summary>
		internal static void TriggerOnModifyBackBuffer(Painter p, Drawing drw)
		{
			if (OnModifyBackBuffer != null)
			{
				p.ResetAttributes();
				p.Transform = drw.CurrentViewTransform;
				PainterEventArgs args = new PainterEventArgs(p);
				OnModifyBackBuffer(drw, args);
			}
		}

		/// <summary>
		/// This lets a caller skip preparing a back-buffer event when nobody is listening.
		/// </summary>
		internal static bool NeedModifyBackBufferEvent {
			get {
				return OnModifyBackBuffer != null;
			}
		}
		
		internal static void TriggerOnWriteDIGVariables(DIGWriterData wd, Drawing drw)
		{
			if (OnWriteDIGVariables != null)
			{
				WriteDIGVariablesEventArgs args = new WriteDIGVariablesEventArgs(wd, drw);
				OnWriteDIGVariables(null, args);
			}
		}

		internal static void TriggerOnWriteDIGDrawingObjects(DIGWriterData wd, Drawing drw, List<LinkListNode<Entity>> limitents)
		{
			if (OnWriteDIGDrawingObjects != null)
			{
				WriteDIGDrawingObjectsEventArgs args = new WriteDIGDrawingObjectsEventArgs(wd, drw, limitents);
				OnWriteDIGDrawingObjects(null, args);
			}
		}

		internal static void TriggerOnWriteDIGUserData(DIGWriterData wd, Drawing drw)
		{
			if (OnWriteDIGUserData != null)
			{
				WriteDIGUserDataEventArgs args = new WriteDIGUserDataEventArgs(wd, drw);
				OnWriteDIGUserData(null, args);
			}
		}

		/// <summary>
		/// The parameter is named wd but holds reader data, not writer data.
		/// </summary>
		internal static void TriggerOnReadDIGVariables(DIGReaderData wd, Drawing drw)
		{
			if (OnReadDIGVariables != null)
			{
				ReadDIGVariablesEventArgs args = new ReadDIGVariablesEventArgs(wd, drw);
				OnReadDIGVariables(null, args);
			}
		}

		internal static void TriggerOnReadDIGDrawingObjects(DIGReaderData wd, Drawing drw)
		{
			if (OnReadDIGDrawingObjects != null)
			{
				ReadDIGDrawingObjectsEventArgs args = new ReadDIGDrawingObjectsEventArgs(wd, drw);
				OnReadDIGDrawingObjects(null, args);
			}
		}

		internal static void TriggerOnReadDIGUserData(DIGReaderData wd, Drawing drw)
		{
			if (OnReadDIGUserData != null)
			{
				ReadDIGUserDataEventArgs args = new ReadDIGUserDataEventArgs(wd, drw);
				OnReadDIGUserData(null, args);
			}
		}

		public static event EventHandler<EventArgs>  OnSystemStartup;
		internal static void TriggerOnSystemStartup()
		{
			if (OnSystemStartup != null)
			{
				EventArgs arg = new EventArgs();
				OnSystemStartup(null, arg);
			}
		}
		
		public static event EventHandler<EventArgs>  OnSystemShutdown;
		internal static void TriggerOnSystemShutdown()
		{
			if (OnSystemShutdown != null)
			{
				EventArgs arg = new EventArgs();
				OnSystemShutdown(null, arg);
			}
		}
		
		public static event EventHandler<EventArgs> OnUnitSystemChanged;
		internal static void TriggerOnUnitSystemChanged(Drawing drw)
		{
			if (OnUnitSystemChanged != null)
			{
				EventArgs arg = new EventArgs();
				OnUnitSystemChanged(drw, arg);
			}
		}
		internal static void TriggerOnPaste(IDataObject dataobj)
		{
			if (OnPaste != null) {
				PasteEventArgs e = new PasteEventArgs(dataobj);
				// The invocation list is walked by hand so the loop can stop early. For example,
				// with three subscribers where the second sets Handled, the third is never called.
				// DynamicInvoke wraps any exception a handler throws in a
				// TargetInvocationException.
				foreach (Delegate d in OnPaste.GetInvocationList()) {
					d.DynamicInvoke(null, e);
					if (e.Handled) break;
				}
			}
		}
		internal static void TriggerOnReplaceEntity(Drawing drw, LinkListNode<Entity> oldent, Entity newent)
		{
			if (OnReplaceEntity != null) {
				ReplaceEntityEventArgs e = new ReplaceEntityEventArgs(drw, oldent, newent);
				// Unlike TriggerOnCopy, this trigger passes the drawing as the sender.
				OnReplaceEntity(drw, e);
			}
		}
		
		internal static void TriggerOnAddEntity(Drawing drw, LinkListNode<Entity> added)
		{
			if (OnAddEntity != null) OnAddEntity(drw, new AddEntityEventArgs(drw, added));
		}

		internal static void TriggerOnEraseEntity(Drawing drw, LinkListNode<Entity> deleted)
		{
			if (OnEraseEntity != null) {
				EraseEntityEventArgs e = new EraseEntityEventArgs(drw, deleted);
				OnEraseEntity(drw, e);
			}
		}
		
		internal static void TriggerOnCopy(Drawing drw, List<LinkListNode<Entity>> ents, DataObject dataobj, bool copy_bitmap)
		{
			if (OnCopy != null) {
				CopyEventArgs e = new CopyEventArgs(drw, ents, dataobj, copy_bitmap);
				// Subscribers may change the DataObject inside the args, and the caller keeps its
				// own reference to that object, so it sees those changes.
				OnCopy(null, e);
			}
		}
		
		/// <summary>
		/// Also call this after CoreAPI.NewDrawing().
		/// </summary>
		public static void ClearDrawingEventHandlers()
		{
			// Only the three painter-related events are cleared here; the file, entity, paste,
			// copy and system subscribers stay attached.
			OnRedrawWorld = null;
			OnModifyBackBuffer = null;
			OnRedrawOverlay = null;
			// the picture should also be forced to redraw:
			CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
		}
	}
}
