/*
 * Gathers the results for one layout number: placed parts with their transforms and tool settings,
 * sheets with their counts, and geometry paths sorted into four lists. AddPart appends to Parts,
 * PartMatrix, GroupNr, ToolNr and TorchDist together, so index i in each list describes the same
 * placed part. AddSheet keeps Sheets and SheetMultiplicity aligned the same way. GetTools relies
 * on that alignment when it reads the lists back.
 */
using DALVEREX.Genamo;
using System.Collections.Generic;
using Turtle;

namespace NestCNSMelbelia
{
    class SolutionSheet
    {
        public Extents2d Extents;
        public int Layout;        
        public List<SheetProperties> Sheets = new List<SheetProperties>();
        public List<PartProperties> Parts = new List<PartProperties>();
        /// <summary>
        /// Adding to these lists directly instead of through AddPart breaks the index alignment
        /// that GetTools depends on.
        /// </summary>
        public List<Matrix2d> PartMatrix = new List<Matrix2d>();
        public List<int> GroupNr = new List<int>();
        public List<int> ToolNr = new List<int>();
        public List<double> TorchDist = new List<double>();
        public int Quantity;
        public List<int> SheetMultiplicity = new List<int>();
        public List<GFXPath> PartPaths = new List<GFXPath>();
        public List<GFXPath> SheetPaths = new List<GFXPath>();
        public List<GFXPath> CommonPaths = new List<GFXPath>();
        public List<GFXPath> OtherPaths = new List<GFXPath>();

        public SolutionSheet (int layout)
            {
            Layout = layout;
            }

        internal void AddPart (PartProperties pp, Matrix2d m, int tool_group, int tool_nr, double tool_dist)
            {
            Parts.Add(pp);
            PartMatrix.Add(m);
            GroupNr.Add(tool_group);
            ToolNr.Add(tool_nr);
            TorchDist.Add(tool_dist);
            }

        internal void AddSheet (SheetProperties sheetProperties, int p)
            {
            Sheets.Add(sheetProperties);
            SheetMultiplicity.Add(p);
            }

        internal void AddSheetPath (GFXPath res_sheet)
            {
            SheetPaths.Add(res_sheet);
            }

        internal void AddCommonPath (GFXPath c)
            {
            CommonPaths.Add(c);
            }

        internal void AddOtherPath (GFXPath c)
            {
            OtherPaths.Add(c);
            }

        internal void AddPartPath (GFXPath gFXPath)
            {
            PartPaths.Add(gFXPath);
            }

        internal void AddExtents (Extents2d bb)
            {
            // Replaces any earlier extents rather than merging them, so the last call wins.
            Extents = bb;
            }

        internal List<int> GetTools(int group)
            {
            List<int> res = new List<int>();
            // Bounded by Parts.Count, which matches GroupNr and ToolNr only when every part came
            // in through AddPart.
            for(int i = 0; i < Parts.Count; i++)
                {
                if(GroupNr[i] == group)
                    {
                    res.Add(ToolNr[i]);
                    }                
                }
            // Duplicates are kept. For example, groups [1,2,1] with tools [5,3,2] give GetTools(1)
            // = [2,5], and an unknown group gives an empty list.
            res.Sort();
            return res;
            }
        }
    }
