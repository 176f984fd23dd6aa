/*
 * Wraps a set of entities as a block registered in the shared viewport, and places a block
 * reference to that block which carries fixture parameters. One Create clones arbitrary entities,
 * paints them a fixed blue and flags the result as a user fixture. The other Create clones the
 * entities computed in a FixtureProp and copies its position lists and parameters. The block must
 * be added to BevAPI.Viewport under its name before the reference is built, because the reference
 * and GetBlock find it only by that name. Clone copies the lists and parameters, and
 * double-clicking opens the fixture editor only for fixtures that are not user fixtures.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using Transformation = devDept.Geometry.Transformation;

namespace Cam2d2.Bev5xV2
{
    class FixtureBlock : Block
    {
        /// <summary>
        /// A fresh GUID string for each block, used as its key in the viewport, so every created
        /// fixture gets a distinct block name.
        /// </summary>
        public string BlockName = Guid.NewGuid().ToString();

    }

    class EntityFixture : BlockReference, ISupportDoubleClick
    {
        /// <summary>
        /// These lists are filled element by element in Clone and Create, so each fixture owns its
        /// own list instances and editing one fixture's positions never changes another's.
        /// </summary>
        public List<double> xpos = new List<double>();
        public List<double> ypos = new List<double>();
        public EntityFixture(Transformation t, string blockname) : base(t, blockname)
        {
            RegenMode = regenType.RegenAlways;
        }
        public EntityFixture(BlockReference tp, Bev5xViewport vp) : base(tp)
        {
            var block = vp.Blocks[this.BlockName]; 
        }
        public EntityFixture(BlockReference b) : base(b)
        {
            RegenMode = regenType.RegenAlways;
        }
        /// <summary>
        /// The copy is built through the BlockReference copy constructor and then gets the lists
        /// and parameters below; no new block is added to the viewport here.
        /// </summary>
        public override object Clone()
        {
            // The new instance starts with empty position lists, so the values are appended one by
            // one.
            var retval = new EntityFixture(this);
            foreach (var x in xpos)
            {
                retval.xpos.Add(x);
            }
            foreach (var y in ypos)
            {
                retval.ypos.Add(y);
            }
            retval.Thickness = this.Thickness;
            retval.HoldersX = this.HoldersX;
            retval.HoldersY = this.HoldersY;
            retval.Slots = this.Slots;
            retval.SlotLength = this.SlotLength;
            retval.InternalHeight = this.InternalHeight;
            retval.BaseOffX = this.BaseOffX;
            retval.BaseOffY = this.BaseOffY;
            retval.CutoutOffX = this.CutoutOffX;
            retval.CutoutOffY = this.CutoutOffY;
            retval.CutoutUse = this.CutoutUse;
            retval.ExternalHeight = this.ExternalHeight;
            retval.InternalEdgeX = this.InternalEdgeX;
            retval.InternalEdgeY = this.InternalEdgeY;
            retval.ExternalEdgeX = this.ExternalEdgeX;
            retval.ExternalEdgeY = this.ExternalEdgeY;
            retval.ExternalGap = this.ExternalGap;
            retval.InternalGap = this.InternalGap;
            retval.ExternalClamp = this.ExternalClamp;
            retval.InternalClamp = this.InternalClamp;
            retval.SlotGap = this.SlotGap;
            retval.ToolDiameter = this.ToolDiameter;
            retval.UserFixture = this.UserFixture; 
            return retval;
        }
        /// <summary>
        /// Each entity is cloned so the caller's entities keep their own color, regen mode and
        /// material.
        /// </summary>
        public static EntityFixture Create(List<Entity> ents)
        {
            var block = new FixtureBlock();
            foreach (var ent in ents)
            {
                var clone = ent.Clone() as Entity;
                clone.ColorMethod = colorMethodType.byEntity;
                clone.Color = Color.FromArgb(68, 138, 255);
                clone.RegenMode = regenType.RegenAlways;
                clone.MaterialName = null;
                if(clone is Brep)
                {
                    // Brep faces are given the same color as well, so the faces of a solid match
                    // the entity color.
                    foreach(var face in (clone as Brep).Faces)
                    {
                        face.Color = Color.FromArgb(68, 138, 255);
                    }
                }
                block.Entities.Add(clone); 
            }
            // The block is registered before the reference is created, because the reference
            // resolves its geometry by the block name.
            BevAPI.Viewport.Add(block, block.BlockName); 
            // With the identity transformation the fixture appears at the entities' own
            // coordinates, and UserFixture = true makes OnDoubleClick skip the editor.
            var retval =  new EntityFixture(new Transformation(1), block.BlockName) { UserFixture = true, ColorMethod = colorMethodType.byEntity, Color = Color.FromArgb(68, 138, 255), MaterialName = null };
            return retval;
        }
        /// <summary>
        /// Clones the entities in prop.calc without recoloring them; UserFixture keeps its default
        /// of false, so a double-click on this fixture opens the editor.
        /// </summary>
        internal static EntityFixture Create(FixtureProp prop)
        {
            var block = new FixtureBlock();
            foreach (var ent in prop.calc)
            {
                var clone = ent.Clone() as Entity;
                clone.RegenMode = regenType.RegenAlways;
                block.Entities.Add(clone);
            }
            BevAPI.Viewport.Add(block, block.BlockName);
            var retval = new EntityFixture(new Transformation(1), block.BlockName);
            foreach (var x in prop.xpos)
            {
                retval.xpos.Add(x);
            }
            foreach (var y in prop.ypos)
            {
                retval.ypos.Add(y);
            }
            retval.Thickness = prop.Thickness;
            retval.HoldersX = prop.HoldersX;
            retval.HoldersY = prop.HoldersY;
            retval.Slots = prop.Slots;
            retval.SlotLength = prop.SlotLength;
            retval.InternalHeight = prop.InternalHeight;
            retval.BaseOffX = prop.BaseOffX;
            retval.BaseOffY = prop.BaseOffY;
            retval.CutoutOffX = prop.CutoutOffX;
            retval.CutoutOffY = prop.CutoutOffY;
            retval.CutoutUse = prop.CutoutUse;
            retval.ExternalHeight = prop.ExternalHeight;
            retval.InternalEdgeX = prop.InternalEdgeX;
            retval.InternalEdgeY = prop.InternalEdgeY;
            retval.ExternalEdgeX = prop.ExternalEdgeX;
            retval.ExternalEdgeY = prop.ExternalEdgeY;
            retval.ExternalGap = prop.ExternalGap;
            retval.InternalGap = prop.InternalGap;
            retval.ExternalClamp = prop.ExternalClamp;
            retval.InternalClamp = prop.InternalClamp;
            retval.SlotGap = prop.SlotGap;
            retval.ToolDiameter = prop.ToolDiameter;
            return retval;
        }
        public FixtureBlock GetBlock()
        {
            // The as cast yields null when the block stored under this name is not a FixtureBlock.
            return BevAPI.Viewport.Blocks[this.BlockName] as FixtureBlock;
        }
        #region Properties
        public bool UserFixture { get; set; }
        /// <summary>
        /// These parameters are copied one by one in Clone and in Create(FixtureProp); a property
        /// added here must be added to both, or copies and created fixtures will keep its default
        /// value.
        /// </summary>
        public double Thickness { get; set; }
        public int HoldersX { get; set; }
        public int HoldersY { get; set; }
        public SlotMode Slots { get; set; }
        public int SlotLength { get; set; }
        public double InternalHeight { get; set; }
        public double BaseOffX { get; set; }
        public double BaseOffY { get; set; }
        public double CutoutOffX { get; set; }
        public double CutoutOffY { get; set; }
        public bool CutoutUse { get; set; }
        public double ExternalHeight { get; set; }
        public double InternalEdgeX { get; set; }
        public double InternalEdgeY { get; set; }
        public double ExternalEdgeX { get; set; }
        public double ExternalEdgeY { get; set; }
        public double ExternalGap { get; set; }
        public double InternalGap { get; set; }
        public bool ExternalClamp { get; set; }
        public bool InternalClamp { get; set; }
        public double SlotGap { get; set; }
        public double ToolDiameter { get; set; }



        #endregion

        /// <summary>
        /// User fixtures return at once, so only fixtures built from a FixtureProp run the edit
        /// command.
        /// </summary>
        public void OnDoubleClick()
        {
            if (UserFixture == true)
                return;
            BevAPI.MainForm.RunCommand("b5xEditFixture");
        }
    }
}
