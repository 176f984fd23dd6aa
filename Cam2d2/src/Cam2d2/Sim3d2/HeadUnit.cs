using System;
using System.Collections.Generic;
using System.Drawing;
using DALVEREX.Genamo;
using devDept;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;


namespace Cam2d2.Sim3d2
{
    /// <summary>
    /// A HeadUnit object is a small part of the machine that moves separately.
    /// </summary>
    public class HeadUnit
    {
        public string Name; //Name of the unit
        public UnitFlags Flags; //Settings for this unit
        public Color Color; //Color to draw the unit. This value is only used if no block or a 2D block is given.
        public Block Block; //Block of the unit. 2D or 3D.
        public SimBlockRef BlockRef; //Block reference in which the unit is inserted.
        public Point3D RotPos; //Position of rotation if unit is rotating or translating. Ignored depending on flags.
        /// <summary>
        /// Filled from the block of BlockRef. It is not copied by the copy constructor, so a copied
        /// unit starts with empty triangle lists.
        /// </summary>
        public List<Triangle3d> Triangles = new List<Triangle3d>();	//triangles of the blockref, as extracted from the block of the blockref
        public GeometryGrid3d<Triangle3d> TrianglesGrid = new GeometryGrid3d<Triangle3d>();

        /// <summary>
        /// Constructor with no block information.
        /// </summary>
        /// <param name="name">Name of the unit.</param>
        /// <param name="flags">Flags with general information. See UnitFlags.</param>
        /// <param name="rotpos">Position of rotation, if applicable.</param>
        /// <param name="color">Color of the unit.</param>
        public HeadUnit(string name, UnitFlags flags, Point3D rotpos, Color color)
        {
            Name = name;
            Flags = flags;
            Color = color;
            RotPos = rotpos;
        }

        /// <summary>
        /// Constructing a HeadUnit given a Head Definition Unit.
        /// Useful for bevel heads.
        /// </summary>
        /// <param name="hu">The head definition unit.</param>
        public HeadUnit(HeadDefinitionUnit hu)
        {
            // Jet units all get the same fixed name instead of the name from the definition.
            Name = hu.Jet ? ad.ajm.fub() : hu.Name;
            Color = hu.Color;
            RotPos = new Point3D(hu.RotationPos.x, hu.RotationPos.y, hu.RotationPos.z);
            // Each definition setting turns on one flag. The axis settings are mutually exclusive,
            // so at most one axis flag is set.
            Flags = UnitFlags.None;
            if (hu.CutOn)
                Flags |= UnitFlags.Cuton;
            if (hu.NoCollision)
                Flags |= UnitFlags.NoCollision;
            if (hu.PosRot)
                Flags |= UnitFlags.PosRot;
            if (hu.Axis == HeadAxis.Major)
                Flags |= UnitFlags.Major;
            if (hu.Axis == HeadAxis.Minor1)
                Flags |= UnitFlags.Minor;
            if (hu.Axis == HeadAxis.Minor2)
                Flags |= UnitFlags.Minor2;
            if (hu.Axis == HeadAxis.Minor3)
                Flags |= UnitFlags.Minor3;
            if (hu.Axis == HeadAxis.Minor4)
                Flags |= UnitFlags.Minor4;
            if (hu.Axis == HeadAxis.Minor5)
                Flags |= UnitFlags.Minor5;
            if (hu.Axis == HeadAxis.Minor6)
                Flags |= UnitFlags.Minor6;
            if (hu.Axis == HeadAxis.SubMinor)
                Flags |= UnitFlags.SubMinor;
            if (hu.Linear1)
                Flags |= UnitFlags.LinearAxis1;
            if (hu.Rotation1)
                Flags |= UnitFlags.RotationAxis1;
        }

        /// <summary>
        /// Shares the Block with the source unit but creates a new block reference from the same
        /// block name and clones the rotation position. The source unit must have a BlockRef, or
        /// this throws.
        /// </summary>
        public HeadUnit(HeadUnit hu)
        {
            Name = hu.Name;
            Flags = hu.Flags;
            Color = hu.Color;
            Block = hu.Block;
            BlockRef = new SimBlockRef(hu.BlockRef.BlockName);
            RotPos = (Point3D)hu.RotPos.Clone();
        }
    }
}
