/*
 * Holds one drawing's data and its undo history. Block, layer and line-type lists and the
 * variables object live in a dictionary keyed by DVN names, which typed properties cast back out.
 * Editing methods apply a change, record an IUndoable into the pending undo group through
 * RecordUndo, and set Modified, which raises the modify event. UndoStep(name) closes the pending
 * group, pushes it onto the undo list (trimmed to SystemVariables.UndoSteps) and clears redo; Undo
 * and Redo move steps between the two lists. The constructor must register the lists before adding
 * anything, and it adds model space first so that ModelSpace, the first block, refers to it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;
using System.Xml.Serialization;

namespace DALVEREX.DORROTRA
{
	/// <summary>
	/// The base of all CAD information.
	/// Normally only one drawing is loaded at a time but the system supports multiple
	/// open drawings.
	/// </summary>
	public class Drawing
	{
        // current undo session

        UndoStep currentundo = null;

		/// <summary>
		/// Oldest step at index 0, newest at the end. For redolist, the last entry is the most
		/// recently undone step.
		/// </summary>
		readonly System.Collections.Generic.List<UndoStep> undolist = new System.Collections.Generic.List<UndoStep>();
		readonly System.Collections.Generic.List<UndoStep> redolist = new System.Collections.Generic.List<UndoStep>();

        /// <summary>
        /// Log book
        /// </summary>
        public readonly System.Collections.Generic.List<string> LogBook = new System.Collections.Generic.List<string>();

        /// <summary>
        /// String values kept outside DrawingVariables. SetTempVar with null deletes a key instead
        /// of storing null.
        /// </summary>
        System.Collections.Generic.Dictionary<string, string> tempvariables 
            = new System.Collections.Generic.Dictionary<string, string>();

        /// <summary>
        /// Cached entity list sorted by Z, rebuilt on demand by DrawOrder.
        /// </summary>
        LinkList<Entity> draworder = null;

        /// <summary>
        /// Static, so it counts DrawOrder rebuilds across all drawings together.
        /// </summary>
        static int tmpcnt = 0;

        public LinkList<Entity> DrawOrder
        {
            get
            {
                // Rebuilds on first use or when the model-space entity list reports a change. Undo
                // and Redo set that flag to force a rebuild. The flag is then cleared, so repeated
                // reads return the same cached list.
                if ((draworder == null) || ModelSpace.Data.Entities.Modified)
                {
                    draworder = new LinkList<Entity>();
                    foreach (Entity ent in ModelSpace.Data.Entities)
                    {
                        draworder.AddLast(ent);
                    }


                    // Ascending Z, so entities with lower Z come first in the list.
                    draworder.Sort(delegate(Entity a, Entity b)
                    {
                        return a.Z.CompareTo(b.Z);
                    });
                    // This resets only the entity list's own flag. The drawing's Modified state is
                    // untouched.
                    ModelSpace.Data.Entities.Modified = false;
                    tmpcnt++;
                }

                return draworder;
            }
        }

        /// <summary>
        /// Is the drawing associated with a file (either by saving it first
        /// or because it is loaded)?
        /// </summary>
        public bool FileNameNotEmpty
        {
            get
            {
                // Both null and an empty string count as having no file.
                return ((FileName != null) && (FileName != String.Empty));
            }
        }

        /// <summary>
        /// Gets/sets whether the drawing has modifications since last save.
        /// </summary>
        public bool Modified
        {
            get
            {
                return modified;
            }
            // Only setting true raises the event and sets ever_modified. Setting false, for
            // example after a save, leaves EverModified true.
            set
            {
                modified = value;
                if (value)
                {
                    SystemEvents.TriggerOnModifyDrawing(this);
                    ever_modified = true;
                }
            }
        }

        /// <summary>
        /// Used when prompting the user whether
        /// to save the previous blank template when user is opening a new drawing.
        /// </summary>
        public bool EverModified
        {
            get
            {
                return ever_modified;
            }
            // Clearing EverModified also clears modified, directly and without raising any event.
            set
            {
                ever_modified = value;
                if (!value)
                {
                    modified = false;
                }
            }
        }

        bool modified;
        bool ever_modified;

        public Turtle.Transform2 CurrentViewTransform =
            Turtle.Transform2.Identity;

        /// <summary>
        /// Text information stored with the drawing.
        /// </summary>
        public string GlobalTextInfo = String.Empty;

        public void ShowDrawingNote()
        {
            // The button list pairs each label with its result, so OK yields "ok" and Cancel
            // yields an empty string.
            GuppyGUI.Util.Dialog dialog
                = new GuppyGUI.Util.Dialog(LTF.Note + ": " + this.FileName,
                    GuppyGUI.DecorationFlags.CloseButton, new string[]{LTF.OK, "ok", LTF.Cancel, ""});
            dialog.Width = 1024;
            dialog.Height = 538;

            using (var d = dialog)
            {
                GuppyGUI.Memo note_memo = new GuppyGUI.Memo(d.Contents);
                note_memo.Value = Variables.Note;
                note_memo.ExpandX = true;
                note_memo.ExpandY = true;
                GuppyGUI.Toggle showonopen = new GuppyGUI.Toggle(d.Contents, LTF.ShowOnOpen, false);
                showonopen.Checked = Variables.ShowNoteOnOpen;

                object result = d.ShowModal();
                // Only OK writes the note and the flag back. A null result casts to null and is
                // treated like Cancel.
                if ((string)result == "ok")
                {
                    Variables.Note = note_memo.Value;
                    Variables.ShowNoteOnOpen = showonopen.Checked;
                }

            }
        }

        /// <summary>
        /// Temporary variables.
        /// </summary>
        public bool HasTempVar(string key)
        {
            return tempvariables.ContainsKey(key);
        }

        /// <summary>
        /// Returns _default for a missing key, so a key cannot be told apart from a stored value
        /// equal to _default without calling HasTempVar.
        /// </summary>
        public string GetTempVar(string key, string _default)
        {
            if (!HasTempVar(key))
            {
                return _default;
            }
            return tempvariables[key];
        }

        /// <summary>
        /// An empty string is stored as a real value. Only null removes the key.
        /// </summary>
        public void SetTempVar(string key, string value)
        {
            if (value == null)
            {
                // value null is interpreted as 'do not have var'
                if (HasTempVar(key))
                {
                    tempvariables.Remove(key);
                }
                return;
            }
            tempvariables[key] = value;
        }

        /// <summary>
        /// One flag per colour index. AddColor reads an entry to skip colours that are already
        /// present.
        /// </summary>
        readonly bool[] colors = new bool[256 + 2];

        /// <summary>
        /// Keyed by DVN names. The typed properties below cast entries from it, so a missing key
        /// throws KeyNotFoundException and an entry of another type throws InvalidCastException.
        /// </summary>
        System.Collections.Generic.Dictionary<string, object> drawingobjects
            = new System.Collections.Generic.Dictionary<string, object>();


        // frequently used items

        LinkListNode<LineType> continous;
        /// <summary>
        /// The frequently used nodes are set once in the constructor and are not updated if those
        /// items are later replaced or erased.
        /// </summary>
        LinkListNode<Layer> layer0;
        LinkListNode<LineType> ltbyblock;
        LinkListNode<LineType> ltbylayer;

        public LinkListNode<LineType> Continuous
        {
            get
            {
                return continous;
            }
        }
        public LinkListNode<Layer> Layer0
        {
            get
            {
                return layer0;
            }
        }
        public LinkListNode<LineType> LineTypeByBlock
        {
            get
            {
                return ltbyblock;
            }
        }
        public LinkListNode<LineType> LineTypeByLayer
        {
            get
            {
                return ltbylayer;
            }
        }

        public LinkList<LineType> LineTypes
        {
            get
            {
                return (LinkList<LineType>)drawingobjects[DVN.LINE_TYPE_LIST];
            }
        }
        public LinkList<Layer> Layers
        {
            get
            {
                return (LinkList<Layer>)drawingobjects[DVN.LAYER_LIST];
            }
        }
        public LinkList<BlockDefinition> Blocks
        {
            get
            {
                return (LinkList<BlockDefinition>)drawingobjects[DVN.BLOCK_LIST];
            }
        }

        public bool[] ColorTable
        {
            get
            {
                return colors;
            }
        }

        /// <summary>
        /// Depends on the model-space block staying first in Blocks, as the constructor arranges.
        /// </summary>
        public LinkListNode<BlockDefinition> ModelSpace
        {
            get
            {
                return Blocks.First;
            }
        }

        public RegenData CreateRegenData()
        {
            return new RegenData(this);
        }

        /// <summary>
        /// Returns a sorted copy and leaves the linked list alone. List.Sort is not stable, so
        /// entities with equal Z may come out in any order.
        /// </summary>
        List<Entity> ZSort(LinkList<Entity> entities)
        {
            var list = entities.ToList();
            list.Sort(delegate(Entity e1, Entity e2)
            {
                return e1.Z.CompareTo(e2.Z);
            });

            return list;
        }

		/// <summary>
		/// Create an empty new drawing including one empty block.
		/// </summary>
		public Drawing()
		{
			// The lists and variables must be registered before any Add call, because AddBlock,
			// AddLineType and AddLayer read them through the properties.
			AddDrawingObject(DVN.BLOCK_LIST, new LinkList<BlockDefinition>());
			AddDrawingObject(DVN.LAYER_LIST, new LinkList<Layer>() );
			AddDrawingObject(DVN.LINE_TYPE_LIST, new LinkList<LineType>());
			AddDrawingObject(DVN.AUX_LINE_TYPE_LIST, new LinkList<LineType>() );
			AddDrawingObject(DVN.VARIABLES, new DrawingVariables(this));

			// Added first so that ModelSpace, which returns Blocks.First, refers to this block.
			BlockDefinition ms = new BlockDefinition("MODEL_SPACE");
			AddBlock(ms);

			ltbylayer = AddLineType(
                new LineType( DVN.LINE_TYPE_BYLAYER , LTF.ByLayer, null, true));
			ltbyblock = AddLineType(new LineType( DVN.LINE_TYPE_BYBLOCK, LTF.ByBlock, null, true));
            LineType tmp = (new LineType(DVN.LINE_TYPE_CONTINUOUS, LTF.Continuous, null, true));
			continous = AddLineType(tmp);

            // Set before layer 0 is added. At that point AddLayer sees a ByLayer current line type
            // and gives any layer without a line type Continuous. The next line sets Continuous
            // explicitly anyway.
            Variables.CurrentLineType = ltbylayer;

			layer0 = AddLayer(new Layer( DVN.LAYER_ZERO, CadColor.Foreground));

			layer0.Data.LineType = continous;

			Variables.CurrentLayer = layer0;

			// Registers ByLayer, ByBlock and colours 1 to 7, each through the undo-recording
			// AddColor.
			AddColor(CadColor.ByLayer);
			AddColor(CadColor.ByBlock);
			for ( int i=1 ; i<8 ; ++i )
			{
				AddColor(i);
			}

			SystemEvents.TriggerOnNewDrawing(this);

			// Every Add call above recorded undo operations and set Modified, which raised modify
			// events. The undo history is cleared and both fields are reset directly, so a new
			// drawing starts clean and never counts as edited.
			ClearUndo();
			modified = false;
			ever_modified = false;
        }

		/// <summary>
		/// Uncaches and removes every entity and then all blocks, with no undo record and no
		/// Modified change. Afterwards ModelSpace has no block to return.
		/// </summary>
		internal void EraseAllEntitesAndBlocks()
		{
			foreach ( BlockDefinition bd in Blocks )
			{
				foreach ( Entity e in bd.Entities )
				{
					e.Uncache();
				}
				bd.Entities.Clear();
			}

			Blocks.Clear();
		}

	    /// <summary>
	    /// Null strings are ignored, so LogBookToString never meets one.
	    /// </summary>
	    public void Log(string str)
	    {
	    	if ( str == null ) { return; }
            LogBook.Add( str );  
	    }

        /// <summary>
        /// Turn Drawing.LogBook list of strings into a single string.
        /// </summary>
        public string LogBookToString()
        {
            System.Text.StringBuilder sb = new StringBuilder();
            foreach (string item in LogBook)
            {
                sb.AppendLine(item);
            }

            return sb.ToString();
        }


        /// <summary>
        /// Get current dimension settings of the drawing.
        /// </summary>
        public DALVEREX.DORROTRA.CAD.DimensionSettings GetDimensionSettings(bool scaled)
        {
            // With scaled true, every length is multiplied by DIMDimensionScaling and
            // DimensionScaling becomes 1.0, so the factor is not applied twice. For example, a
            // text height of 2.5 with scaling 4 gives 10 and a scaling of 1. With scaled false,
            // the raw lengths and the factor are returned. Colours, layer, value scaling and
            // decimal places are never scaled.
            DALVEREX.DORROTRA.CAD.DimensionSettings res = new DALVEREX.DORROTRA.CAD.DimensionSettings ();

            DrawingVariables vars = Variables;

            double scale;

            if (scaled)
            {
                scale = vars.DIMDimensionScaling;
            }
            else
            {
                scale = 1.0;
            }

            // copy the fields

            res.LineColor = vars.DIMLineColor;
            res.TextColor = vars.DIMTextColor;
            res.SuppressZeroes = vars.DIMSupressZeroes;
            res.TextHeight = vars.DIMTextHeight * scale;
            res.TextGap = vars.DIMTextGap * scale;
            res.WitnessLineExtension = vars.DIMWitnessLineExtension * scale;
            res.WitnessLineOffset = vars.DIMWitnessLineOffset * scale;
            res.Layer = vars.DIMLayer;
            res.ValueScaling = vars.DIMValueScaling;
            res.DecimalPlaces = vars.DIMDecimalPlaces;
            res.AngularDecimalPlaces = vars.DIMAngularDecimalPlaces;            
            res.ArrowLength = vars.DIMArrowLength * scale;
            res.FirstDimensionSnap = vars.DIMFirstDimensionSnap * scale;
            res.AdjacentDimensionSnap = vars.DIMAdjacentDimensionSnap * scale;


            if (scaled)
            {
                res.DimensionScaling = 1.0;
            }
            else
            {
                res.DimensionScaling = vars.DIMDimensionScaling;
            }
            
            
            return res;
        }

        // write to drawing
        public void SetDimensionSettings(DALVEREX.DORROTRA.CAD.DimensionSettings res)
        {
            // Copies every field back, including DimensionScaling, without recording undo or
            // setting Modified. Writing back a scaled result stores the multiplied lengths with a
            // scaling of 1.
            DrawingVariables vars = Variables;

            vars.DIMLineColor = res.LineColor;
            vars.DIMTextColor = res.TextColor;
            vars.DIMSupressZeroes = res.SuppressZeroes;
            vars.DIMTextHeight = res.TextHeight;
            vars.DIMTextGap = res.TextGap;
            vars.DIMWitnessLineExtension = res.WitnessLineExtension;
            vars.DIMWitnessLineOffset = res.WitnessLineOffset;
            vars.DIMLayer = res.Layer;
            vars.DIMValueScaling= res.ValueScaling;
            vars.DIMDecimalPlaces = res.DecimalPlaces;
            vars.DIMAngularDecimalPlaces = res.AngularDecimalPlaces;
            vars.DIMArrowLength = res.ArrowLength;
            vars.DIMFirstDimensionSnap = res.FirstDimensionSnap;
            vars.DIMAdjacentDimensionSnap = res.AdjacentDimensionSnap;
            vars.DIMDimensionScaling = res.DimensionScaling;

        }


	    /// <summary>
	    /// Overwrites any existing entry under the same id and sets Modified. No undo is recorded.
	    /// </summary>
	    public void AddDrawingObject(string id, object obj)
		{
			drawingobjects[id] = obj;
			Modified = true;
		}

		/// <summary>
		/// MAIN ADD LINETYPE METHOD. This is always called by other AddLineType methods.
		/// This is the only step of making a new line type other than ctor().
		/// </summary>
	    public LinkListNode<LineType> AddLineType(LineType lt)
		{
			// Returns null for null input and throws if the line type already belongs to a
			// drawing. Unlike AddLayer and AddBlock, names are not compared.
			if ( lt == null ) { return null; }
			if ( lt.Drawing != null )
			{
				throw new Exception("Linetype is already in another drawing!" );
			}
			LinkListNode<LineType> ret = this.LineTypes.AddLast(lt);
			Modified = true;

			// record undo info
			ret.Data.Drawing = this;
			UndoableAddLineType ul = new UndoableAddLineType(ret);
			RecordUndo(ul);
			return ret;

		}

		/// <summary>
		/// Name sensitive. If name exists already, an exception is thrown.
		/// </summary>
        public LinkListNode<Layer> AddLayer(Layer layer)
		{
			// Fails with an exception on a duplicate name rather than reusing the existing layer.
			return AddLayer( layer, false);
		}

        /// <summary>
        /// If useexisting=true, this method will not return a fresh new layer but 
        /// the existing layer with the matching name. 
        /// </summary>
        public LinkListNode<Layer> AddLayer(Layer layer, bool useexisting)
        {
            if (layer == null) { return null; }

            // A missing line type is filled in before the duplicate check, so the passed layer is
            // changed even when the existing layer is returned or an exception follows.
            if (layer.LineType == null)
            {
                if (Variables.CurrentLineType.Data.Name == DVN.LINE_TYPE_BYLAYER)
                {
                    layer.LineType = Continuous;
                }
                else
                {
                    layer.LineType = Variables.CurrentLineType;
                }
            }

            // The name match is exact and case-sensitive.
            LinkListNode<Layer> res = LayerByName(layer.Name);
            if (res != null)
            {
                if (useexisting) { return res; }
                throw new Exception("Layer " + layer.Name + " already exists.");
            }
            res = Layers.AddLast(layer);
            res.Data.Drawing = this;
            Modified = true;
            UndoableAddLayer ul = new UndoableAddLayer(res);
            RecordUndo(ul);
            return res;
        }

		/// <summary>
		/// Colors are secretly just a list that does not 
		/// save the color data structure but a boolean.
		/// </summary>
        public int AddColor(int colorindex)
		{
			// The accepted range is 0 through CadColor.ByBlock inclusive. A colour already present
			// returns at once, with no undo record and no Modified change.
			if ( colorindex < 0 ||  colorindex > CadColor.ByBlock )
			{
				throw new Exception( "Colorindex out of range: " + colorindex );
			}

			if (colors[colorindex])
			{
				return colorindex;
			}

			UndoableAddColor ac = new UndoableAddColor(colorindex);
			ac.Do(this);
			RecordUndo(ac);
			Modified = true;

			return colorindex;
		}



		/// <summary>
		/// Drops the pending group and both lists. Modified is left as it is.
		/// </summary>
		public void ClearUndo()
		{
			this.currentundo = null;
			this.redolist.Clear();
			this.undolist.Clear();
		}

		public LinkListNode<BlockDefinition> AddBlock(BlockDefinition blk)
		{
			// The block must be unowned and its name unused (compared exactly). Drawing is
			// assigned before the block joins the list.
			if ( blk.Drawing != null )
			{
				throw new Exception( "Block already in another drawing.");
			}
			if ( this.BlockByName(blk.Name) != null )
			{
				throw new Exception( "Block " + blk.Name + " already exists in drawing." );
			}
			blk.Drawing = this;
			LinkListNode<BlockDefinition> ret = Blocks.AddLast(blk);
			UndoableAddBlock ua = new UndoableAddBlock(ret);
			this.RecordUndo(ua);
			Modified = true;
			return ret;
		}

        /// <summary>
        /// Operations collect in the pending group until UndoStep closes it. The group is created
        /// on first use.
        /// </summary>
        public void RecordUndo(IUndoable u)
        {
            if (currentundo == null)
            {
                currentundo = new UndoStep();
            }
            currentundo.AddOperation(u);
        }

		/// <summary>
		/// Does nothing when no operation was recorded, so empty steps never reach the undo list. A
		/// null undoname throws at Clone.
		/// </summary>
		public void UndoStep(string undoname)
		{
            if (currentundo == null) { return; }
            if (currentundo.NumOperations == 0) { return; }
            currentundo.Name = (string)undoname.Clone();
            undolist.Add(currentundo);

			// Drops the oldest steps first. With UndoSteps at 50, pushing a 51st step removes the
			// step at index 0. A limit of zero or less empties the list.
			while (undolist.Count > CoreAPI.SystemVariables.UndoSteps)
			{
				undolist.RemoveAt(0);
			}

            currentundo = new UndoStep();
            // A new edit invalidates the undone steps, so redo history is discarded here.
            redolist.Clear();
		}

		public bool CanUndo
		{
			get
			{
				return (undolist.Count > 0);
			}
		}
		public bool CanRedo
		{
			get
			{
				return (redolist.Count > 0);
			}
		}

		/// <summary>
		/// Returns null when there is nothing to undo. Both Modified flags are set first, which
		/// forces DrawOrder to rebuild. The step is moved to the redo list and then reverted, and
		/// the browser panel is notified.
		/// </summary>
		public string Undo()
		{
			if (undolist.Count <= 0)
			{
				return null;
			}

            ModelSpace.Data.Entities.Modified = true;
            Modified = true;

			UndoStep us = undolist[undolist.Count - 1];
			undolist.RemoveAt(undolist.Count - 1);
            redolist.Add(us);
			us.Undo(this);
            Cam2d2.DockedBrowser.TriggerOnPartChange(null);

			return us.Name;
		}

		/// <summary>
		/// Mirrors Undo: the newest undone step moves back onto the undo list, is reapplied, and
		/// its name is returned.
		/// </summary>
		public string Redo()
		{
			if (redolist.Count <= 0) { return null; }
            ModelSpace.Data.Entities.Modified = true;
            Modified = true;

			UndoStep us = redolist[redolist.Count - 1];
			redolist.RemoveAt(redolist.Count - 1);
			undolist.Add(us);
			us.Redo(this);
            Cam2d2.DockedBrowser.TriggerOnPartChange(null);

			return us.Name;
		}

		/// <summary>
		/// UndoableEraseEntity.Redo performs the erase before the operation is recorded. With an
		/// empty list an operation is still recorded, but Modified is not set.
		/// </summary>
		public void EraseEntities(List<LinkListNode<Entity>> todel)
		{
            var ue = new UndoableEraseEntity(todel);
            ue.Redo(this);
            RecordUndo(ue);

            foreach (var item in todel)
            {
                SystemEvents.TriggerOnEraseEntity(this, item);
                Modified = true;
                item.Data.Uncache();
            }
		}

		public void EraseEntity(LinkListNode<Entity> ent)
		{
            var entities = new List<LinkListNode<Entity>>();
            entities.Add(ent);
            EraseEntities(entities);
		}

		/// <summary>
		/// Only layers owned by this drawing can be erased. The operation is applied, recorded, and
		/// the drawing is marked modified. EraseBlock and EraseLineType below follow the same
		/// steps.
		/// </summary>
		public void EraseLayer(LinkListNode<Layer> l)
		{
			if (l.Data.Drawing != this)
			{
				throw new Exception("Layer not in this Drawing.");
			}

            UndoableEraseLayer ue = new UndoableEraseLayer(l);
            ue.Do(this);
            RecordUndo(ue);

			Modified = true;
		}
		public void EraseBlock(LinkListNode<BlockDefinition> bd)
		{
			if (bd.Data.Drawing != this)
			{
				throw new Exception("Block not in this Drawing.");
			}

            UndoableEraseBlock ue = new UndoableEraseBlock(bd);
            ue.Do(this);
            RecordUndo(ue);

			Modified = true;
		}

		public void EraseLineType(LinkListNode<LineType> l)
		{
			if (l.Data.Drawing != this)
			{
				throw new Exception("LineType not in this Drawing.");
			}

            UndoableEraseLineType ue = new UndoableEraseLineType(l);
            ue.Do(this);
            RecordUndo(ue);

			Modified = true;
		}

		/// <summary>
		/// Only model-space entities are checked. Returns true if at least one was deselected.
		/// </summary>
		public bool UnselectAll()
		{
			bool have_selected_entity = false;
            foreach (Entity item in ModelSpace.Data.Entities)
            {
                if (item.Selected)
                {
                    item.Selected = false;
                    have_selected_entity = true;
                }
            }
			return have_selected_entity;
		}

		/// <summary>
		/// A linear scan by node reference through model space only, so entities in other blocks
		/// are never found.
		/// </summary>
		public bool Contains(LinkListNode<Entity> ent)
		{
			LinkListNode<Entity> ptr = ModelSpace.Data.Entities.First;
			while (ptr != null)
			{
				if ((object)ptr == (object)ent)
				{
					return true;
				}
				ptr = ptr.Next;
			}
			return false;
		}

		/// <summary>
		/// The first layer whose name matches exactly (case-sensitive), or null. It behaves the
		/// same as LayerByName.
		/// </summary>
		public LinkListNode<Layer> FindLayer(string name)
		{
			LinkListNode<Layer> ret = Layers.First;
			while (ret != null)
			{
				if (ret.Data.Name == name)
				{
					return ret;
				}
				ret = ret.Next;
			}
			return null;
		}

		/// <summary>
		/// Also used by AddBlock to reject duplicate names.
		/// </summary>
		public LinkListNode<BlockDefinition> BlockByName(string name)
		{
			LinkListNode<BlockDefinition> ret = Blocks.First;
			while (ret != null)
			{
				if (ret.Data.Name == name)
				{
					return ret;
				}
				ret = ret.Next;
			}
			return null;
		}

		public LinkListNode<Layer> LayerByName(string name)
		{
			LinkListNode<Layer> ret = Layers.First;
			while (ret != null)
			{
				if (ret.Data.Name == name)
				{
					return ret;
				}
				ret = ret.Next;
			}
			return null;
		}

		public LinkListNode<LineType> LinetypeByName(string name)
		{
			LinkListNode<LineType> ret = LineTypes.First;
			while (ret != null)
			{
				if (ret.Data.Name == name)
				{
					return ret;
				}
				ret = ret.Next;
			}
			return null;
		}

		/// <summary>
		/// Throws if the entity already has a block. Defaults and the owning block are set before
		/// the add event fires, so handlers see a fully filled entity.
		/// </summary>
		public LinkListNode<Entity> AddEntity(LinkListNode<BlockDefinition> blockiter, Entity ent)
		{
			BlockDefinition block = blockiter.Data;
			if (ent.Block != null)
			{
				throw new Exception("Already in other block!" );
			}
			LinkListNode<Entity> ret = block.Entities.AddLast( ent );

            // record the AddEntity command in the undo step.
            UndoableAddEntity ua = new UndoableAddEntity(ret, blockiter);
            RecordUndo(ua);

			Modified = true;

			SetDefaultsAsNeeded(ent);

			ent.Block = blockiter;

			SystemEvents.TriggerOnAddEntity(this, ret);

			return ret;
		}

		/// <summary>
		/// Fills unset line type, layer, colour (the CadColor.CurrentColor marker), line weight,
		/// line type id and scale from the drawing's current variables. Values that are already set
		/// are kept.
		/// </summary>
		internal void SetDefaultsAsNeeded(Entity ent)
		{
			if (ent.LineType == null)
			{
				ent.LineType = Variables.CurrentLineType;
			}
			if (ent.Layer == null)
			{
				ent.Layer = Variables.CurrentLayer;
			}
			if (ent.Color == CadColor.CurrentColor)
			{
				ent.Color = Variables.CurrentColor;
			}

			if (ent.LineWeightID == LineWeightID.Undefined)
			{
				ent.LineWeightID = Variables.CurrentLineWeight;
			}

			// LineTypeID.Undefined and a scale of 0 or less mean not set and are replaced by the current
			// values.
			if (ent.LineTypeID == LineTypeID.Undefined)
			{
				ent.LineTypeID = this.Variables.CurrentLineTypeID;
			}
			if (ent.LineTypeScale <= 0)
			{
				ent.LineTypeScale = Variables.CurrentLineTypeScale;
			}
		}

		public void ReplaceLayer(LinkListNode<Layer> oldlayer, Layer newlayer)
		{
			UndoableReplaceLayer ul = new UndoableReplaceLayer(oldlayer, newlayer);
			ul.Do(this);
			RecordUndo(ul);
			Modified = true;
		}

		/// <summary>
		/// The new block is claimed by this drawing before the replacement is applied and recorded.
		/// </summary>
		public void ReplaceBlock(LinkListNode<BlockDefinition> oldblock, BlockDefinition newblock)
		{
			newblock.Drawing = this;
			UndoableReplaceBlock ul = new UndoableReplaceBlock(oldblock, newblock);
			ul.Do(this);
			RecordUndo(ul);
			Modified = true;
		}

		public void ReplaceLineType(LinkListNode<LineType> oldltype, LineType newltype)
		{
			UndoableReplaceLineType ul = new UndoableReplaceLineType(oldltype, newltype);
			ul.Do(this);
			RecordUndo(ul);
			Modified = true;
		}

		/// <summary>
		/// Adds the entity to model space.
		/// </summary>
		public LinkListNode<Entity> AddEntity(Entity ent)
		{
			return AddEntity(ModelSpace, ent);
		}


		public DrawingVariables Variables
		{
			get
			{
				return (DrawingVariables)drawingobjects[DVN.VARIABLES];
			}
		}

        /// <summary>
        /// Null or empty means the drawing is unsaved. CommandNew assigns a generated name here,
        /// and CommandOpen assigns the loaded path and compares against it when switching drawings.
        /// </summary>
        public string FileName;

        public Dictionary<string, object> DrawingObjects
        {
            get
            {
                return drawingobjects;
            }
        }

        public int CurrentRedrawID;

        public string DisplayExtraInfo;

        internal string AutoSaveName;

        internal List<LinkListNode<Entity>> PreviousSelection;

        /// <summary>
        /// The font of texts that come without one (the text style new drawings start with).
        /// </summary>
        public static readonly string DefaultTextStyle = "Simplex";

        /// <summary>
        /// The attribute that holds an object's file id in a written drawing.
        /// </summary>
        public const string XmlNodeID = "fid";
    }
}
