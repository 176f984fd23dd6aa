/*
 * Defines the base every entity class extends, with public fields filled from the two directory
 * lines, a parameter hook whose false result marks the entity unsupported, and the attribute
 * registering a class under its type number.
 */
using System;

namespace DALVEREXReader
{
    public abstract class IGESEntity
    {
        public IGESDB Database;

        public int ParameterData;
        public int Structure;
        public int LineFontPattern;
        public int Level;
        public BlankStatus BlankStatus;
        public Dependency Dependency;
        public Usage Usage;
        public Hirearchy Hirearchy;
        public int View;
        public int Transform;
        public int LabelDisplay;

        public int LineWeight;
        public int Color;
        public int Form;
        public string Label;
        public int Subscript;

        internal abstract bool SetParameters(Parameters par);

        public virtual DALVEREX.Genamo.Region2d ToRegion(DALVEREX.Genamo.Matrix3d trans, double acc)
        {
            return null;
        }

        protected DALVEREX.Genamo.Matrix2d ProjectionMatrix(DALVEREX.Genamo.Matrix3d m3d)
        {
            // Keeps the upper-left 2×2 block and the first two entries of row 3, dropping every z
            // term.
            return new DALVEREX.Genamo.Matrix2d(m3d[0, 0], m3d[0, 1], m3d[1, 0], m3d[1, 1], m3d[3, 0], m3d[3, 1]);
        }
    }

    public class IGESEntityTypeAttribute : Attribute
    {
        public int EntityType;

        public IGESEntityTypeAttribute(int enttype)
        {
            this.EntityType = enttype;
        }
    }
}
