/*
 * Represents a named block: a linked list of entities attached to a drawing. Entities are replaced
 * through an undo record on that drawing, and the block name is saved to and loaded from XML. On
 * load, the stored name is swapped for one produced by CoreAPI.GenerateBlockName, and the mapping
 * from the old name to the new one is recorded.
 */
using System;
using System.Xml;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA
{
    public class BlockDefinition : IDrawingXmlIO
    {
        String name;
        Drawing drawing;

        protected LinkList<Entity> entities = new LinkList<Entity>();

        internal BlockDefinition() { }
        public BlockDefinition(String name)
        {
            // The name must not be null, because Trim is called on it. A name equal to one special
            // value is replaced outright, while another special value gets a new GUID appended, so
            // each such block ends up with a distinct name.
            if (name.Trim() == ad.ajm.dkb())
                name = ad.ajm.fyc();

            // otherwise create a unique block object
            else if (name == ad.ajm.ffg())
                name = ad.ajm.ffg() + Guid.NewGuid().ToString();

            this.name = name;
        }

        public override string ToString()
        {
            // Name is null here only when the internal constructor was used and ReadFromXml has
            // not run yet.
            return name ?? ad.ajm.xku();
        }

        public LinkList<Entity> Entities
        {
            get
            {
                return entities;
            }
        }

        public bool Anonymous
        {
            get
            {
                // This reads the first character, so the name must be non-empty.
                return name[0] == '*';
            }
        }

        public Entity ReplaceEntity(LinkListNode<Entity> oldent, Entity newent)
        {
            // Replacing an entity with itself returns early, so no event or undo step is recorded.
            if (ReferenceEquals(oldent.Data, newent))
                return newent;

            // The event fires and the cache is cleared before the swap, and the undo step is
            // applied and then recorded, so it can be reverted.
            if (Drawing != null)
            {
                SystemEvents.TriggerOnReplaceEntity(drawing as Drawing, oldent, newent);
                this.Entities.Modified = true;
                // is should remove all references containing this object
                oldent.Data.Uncache();
                UndoableReplaceEntity undo = new UndoableReplaceEntity(oldent, newent);
                undo.Do(this.Drawing);
                this.Drawing.RecordUndo(undo);
                this.Drawing.Modified = true;
            }
            else
            {
                throw new Exception(ad.ajm.xkv());
            }
            return newent;
        }

        public String Name
        {
            get
            {
                return this.name;
            }
        }

        public Drawing Drawing
        {
            get
            {
                return this.drawing;
            }

            set
            {
                this.drawing = value;
            }
        }

        public void WriteToXml(DIGWriterData wd, ref XmlNode where)
        {
            int rid;
            where = wd.CreateFIDObject(wd.Blocks, ad.ajm.kxk(), this, out rid);

            // A null node means nothing was created, so the name is not written.
            if (where == null)
                return;

            wd.WriteString(where, ad.ajm.eju(), this.name);
        }

        public void ReadFromXml(DIGReaderData rd, XmlNode where)
        {
            name = rd.ReadString(where, ad.ajm.eju());
            // The stored name is kept as an alias key, mapped to the name generated for this
            // drawing.
            String new_name = CoreAPI.GenerateBlockName(rd.Drawing, this.name);
            CoreAPI.DefineBlockAlias(this.name, new_name);
            name = new_name;
        }
    }
}
