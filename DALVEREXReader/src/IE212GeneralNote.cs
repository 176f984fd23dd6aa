/*
 * Reads an IGES general note (entity 212) as a list of text strings and renders each string as
 * glyph outlines. Each string carries its box size, font, slant, rotation, mirroring and
 * placement. ToRegion lays out the glyphs from FontManager in local coordinates and stretches
 * horizontal text to the box width. It then applies mirroring, rotation and position, and finally
 * projects all strings together through ProjectionMatrix(trans).
 */
using System;
using System.Collections.Generic;
using System.Text;
using DALVEREX.Genamo;

namespace DALVEREXReader
{
    /// <summary>
    /// One string of a general note; Position and Z give the string's start point.
    /// </summary>
    public class IGESTextData
    {
        public string Text;
        public int NumChars;
        public double BoxWidth,BoxHeight;
        public int FontCode;
        public double SlantAngle;
        public double RotationAngle;
        public MirrorFlag MirrorFlag;
        public bool Vertical;
        public Point2d Position;
        public double Z;
    }

    [IGESEntityType(212)]
    public class IE212GeneralNote : IGESEntity
    {
        List<IGESTextData> TextData;

        internal override bool SetParameters(Parameters par)
        {
            TextData = new List<IGESTextData>();

            // Each string takes twelve parameters in this order: character count, box width, box
            // height, font code, slant, rotation, mirror flag, vertical flag, start x, y, z, and
            // the text itself.
            int numstrings = par.GetInt(1);

            int pc = 2;

            for (int i = 0; i < numstrings; i++)
            {
                IGESTextData tdat = new IGESTextData();

                tdat.NumChars = par.GetInt(pc++);
                tdat.BoxWidth = par.GetReal(pc++);
                tdat.BoxHeight = par.GetReal(pc++);
                tdat.FontCode = par.GetInt(pc++,1);
                tdat.SlantAngle = par.GetReal(pc++);
                tdat.RotationAngle = par.GetReal(pc++);
                tdat.MirrorFlag = (MirrorFlag)par.GetInt(pc++);
                tdat.Vertical = (par.GetInt(pc++) != 0);
                tdat.Position = new Point2d();
                tdat.Position.x = par.GetReal(pc++);
                tdat.Position.y = par.GetReal(pc++);
                tdat.Z = par.GetReal(pc++);
                tdat.Text = par.GetString(pc++);

                TextData.Add(tdat);
            }
            return true;
        }

        public override Region2d ToRegion(Matrix3d trans, double acc)
        {
            Region2d res = new Region2d();

            foreach (IGESTextData td in TextData)
            {
                Region2d candrawm = new Region2d();
                double x = 0;
                double y = 0;
                
                // Horizontal text leaves a gap of one tenth of the box height after each
                // character's width. Vertical text moves down one and a half box heights per
                // character.
                double space;
                if (!td.Vertical)
                    space = td.BoxHeight*0.1;
                else
                    space = td.BoxHeight * 1.5;

                for (int i = 0; i < td.Text.Length; i++)
                {
                    char c = td.Text[i];
                    Region2d chr;
                    double charwidth=0;

                    chr = FontManager.DecodeCharacter(c, td.BoxHeight, td.SlantAngle, ref charwidth, td.FontCode);
                    

                    // Characters that FontManager cannot decode are skipped without advancing, and
                    // glyph polylines without edges are dropped.
                    if (chr != null)
                    {
                        chr.Translate(x, y);

                        for (int j = 0; j < chr.Count; j++)
                        {
                            Poly2d p = chr[j];
                            if (p.EdgeCount > 0)
                                candrawm.Add(p);
                        }

                        if (!td.Vertical)
                            x += charwidth + space;
                        else
                            y -= space;
                    }
                }

                // A string with no drawable glyphs adds nothing.
                if (candrawm.Count == 0)
                    continue;
                
                double xscale = 1;
                double yscale = 1;
                
                // Horizontal text is stretched so that the total advance x equals BoxWidth. Three
                // characters of width 1 at height 2 advance 3·(1 + 0.2) = 3.6, so a box 7.2 wide
                // gives xscale 2.
                if (!td.Vertical)
                    xscale = td.BoxWidth / x;
                if (td.MirrorFlag == MirrorFlag.YAxis) 
                    xscale = -xscale;
                else if (td.MirrorFlag == MirrorFlag.XAxis)
                    yscale = -yscale;

                // The local transform is built as scaling (which includes the mirroring), then
                // rotation only when it is non-zero, then translation to the start point.
                Matrix2d sh = Matrix2d.CreateScaling(xscale, yscale);
                if (Math.Abs(td.RotationAngle) > 1e-6)
                    sh *= Matrix2d.CreateRotation(td.RotationAngle);
                sh *= Matrix2d.CreateTranslation(td.Position.x, td.Position.y);
                candrawm.Transform(sh);
                res.Polys.AddRange(candrawm.Polys);
            }

            Matrix2d projmat = ProjectionMatrix(trans);
            res.Transform(projmat);            
            return res;
        }
    }
}
