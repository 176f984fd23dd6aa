namespace NestCNSMelbelia
{
    using System.Collections.Generic;
    using DALVEREX.Genamo;
    using DALVEREX.DORROTRA;

    /// <summary>
    /// One engine solution: its figures for the result list and one SolutionSheet per physical
    /// sheet, which AddToDrawing places in the drawing.
    /// </summary>
    class Solution
    {
        public string Name;
        public CNS.Solution CNSSolution;
        public string Ratio, LastWidth, LastHeight;
        public int Layouts, Sheets, Parts, Fillers, totparts;
        public List<SolutionSheet> SheetSolutions = new List<SolutionSheet>();

        public Solution(string name, CNS.Solution solution)
        {
            Name = name;
            CNSSolution = solution;
        }

        public void AddSheetSolution(SolutionSheet s)
        {
            SheetSolutions.Add(s);
        }

        /// <summary>
        /// Puts each solution sheet in the drawing: the first use of a sheet nests on the sheet
        /// itself, every further use on a copy of it set gap to the right of the last one. The parts
        /// are copies of their part entities moved by their matrices (and the copy's offset).
        /// Each sheet adds to es a list of the sheet node followed by its part nodes. redraw and
        /// softRedraw refresh the view afterwards (the LISP caller passes neither).
        /// </summary>
        public void AddToDrawing(double gap, bool redraw, bool softRedraw, List<List<object>> es)
        {
            Dictionary<SheetProperties, int> used = new Dictionary<SheetProperties, int>();
            Dictionary<SheetProperties, double> right = new Dictionary<SheetProperties, double>();
            foreach (SolutionSheet ss in SheetSolutions)
            {
                SheetProperties sp = ss.Sheets[0];
                int k;
                used.TryGetValue(sp, out k);
                used[sp] = k + 1;
                if (!right.ContainsKey(sp)) right[sp] = sp.bborig.Right;
                Vector2d pos;
                LinkListNode<Entity> sheetnode;
                if (k < sp.Copies.Count)
                {
                    pos = sp.Positions[k];
                    sheetnode = sp.Copies[k];
                }
                else
                {
                    pos = new Vector2d(right[sp] + gap - sp.bborig.Left, 0);
                    right[sp] += gap + sp.bborig.Width;
                    Entity sc = sp.n.Data.Copy();
                    sc.Transform(Matrix2d.CreateTranslation(pos.x, pos.y));
                    sheetnode = CoreAPI.AddEntity(CoreAPI.CurrentDrawing, sc);
                    sp.Positions.Add(pos);
                    sp.Copies.Add(sheetnode);
                }
                List<object> added = new List<object> { sheetnode };
                for (int i = 0; i < ss.Parts.Count; i++)
                {
                    // A flipped part becomes a mirrored part definition (TransformConvert), as the
                    // part keeps no mirroring in its matrix.
                    List<Entity> placed = new List<Entity>();
                    ss.Parts[i].partnode.Data.TransformConvert(ss.PartMatrix[i] * Matrix2d.CreateTranslation(pos.x, pos.y), placed);
                    foreach (Entity e in placed)
                        added.Add(CoreAPI.AddEntity(CoreAPI.CurrentDrawing, e));
                }
                es.Add(added);
            }
            if (redraw) CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
            else if (softRedraw) CoreAPI.UpdateGFX(UpdateGFXMode.SoftRedraw);
        }
    }
}
