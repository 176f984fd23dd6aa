/*
 * Carries the state that rendering passes from one step to the next while entities are
 * regenerated: the drawing, the world scale, dimension settings, stipple position, block colour,
 * line type and weight inheritance, and the inverse block transform. The first two constructors
 * start a new pass from a drawing or a painter, and the copy constructor gives nested block
 * painters their own instance to change.
 */
using System.Drawing.Imaging;
using Turtle;
using DALVEREX.Genamo;
using DALVEREX.DORROTRA.CAD;

namespace DALVEREX.DORROTRA
{
    public class RegenData
    {
        public RegenData(Drawing drawing)
        {
            this.Drawing = drawing;
            // World units per canvas unit are the inverse of the view transform's ax scale: with
            // ax = 4, WorldScale is 0.25. If ax is 0, the double division gives infinity.
            WorldScale = 1.0 / drawing.CurrentViewTransform.ax;
            this.ScaledDimensionSettings = drawing.GetDimensionSettings(true);
        }
        /// <summary>
        /// for regening the scaled dimensions while Drawing.GetCurrentCanvasUnitScale()==Drawing.GetInitialCanvasUnitScale()
        /// </summary>
        public RegenData(Drawing drawing, Painter usedForScaling)
        {
            this.Drawing = drawing;
            this.WorldScale = 1/ usedForScaling.Transform.ax;
            this.ScaledDimensionSettings =  drawing.GetDimensionSettings(true);
        }
        /// <summary>
        /// Copies the rendering state field by field. The block matrix is rebuilt through the
        /// Matrix2d constructor only when the source has one; otherwise it stays null.
        /// </summary>
        public RegenData(RegenData rd)
        {
            this.StipplePos = rd.StipplePos;
            this.StippleParam = rd.StippleParam;
            this.BlockColorIndex = rd.BlockColorIndex;
            this.LineWeightScale = rd.LineWeightScale;
            this.LineTypeScale = rd.LineTypeScale;
            this.BlockLineType = rd.BlockLineType;
            this.BlockLineTypeID = rd.BlockLineTypeID;
            parentinsert = rd.parentinsert;
            ForPlotting = rd.ForPlotting;
            this.WorldScale = rd.WorldScale;
            if (rd.blockmatrix != null)
            {
                this.blockmatrix = new Matrix2d(rd.blockmatrix);
            }
            else
            {
                blockmatrix = null;
            }
            this.FlattenAccuracy = rd.FlattenAccuracy;
            this.Fill = rd.Fill;
            this.ScaledDimensionSettings = rd.ScaledDimensionSettings;
        }

        public Drawing Drawing;
        public int StipplePos;
        public double StippleParam;
        public int BlockColorIndex = CadColor.Foreground;
        public LineWeightID BlockLineWeightIndex = LineWeightID.LW0_00;
        public LineTypeID BlockLineTypeID = LineTypeID.Continuous;

        public LinkListNode<LineType> BlockLineType;

        public double LineWeightScale = 1.0;
        public double LineTypeScale = 1.0;
        public double FlattenAccuracy = 0.2;
        public bool Fill = true;
        /// <summary>
        /// set by block painters to reflect the block insert entity that they are regening
        /// </summary>
        public EntityInsert parentinsert;
        public bool ForPlotting;
        /// <summary>
        /// Readonly, so it keeps the value set by the constructor for the whole pass, including in
        /// copies.
        /// </summary>
        public readonly double WorldScale;
        public CAD.DimensionSettings ScaledDimensionSettings;
        /// <summary>
        /// inverse transform of the block insert that handled this regen
        /// </summary>
        public Matrix2d blockmatrix;
    }
}
