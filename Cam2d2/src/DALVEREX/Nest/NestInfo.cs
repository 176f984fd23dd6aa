/*
 * Collects the inputs for one nesting run. These are the spacing and tool-count settings,
 * direction, start corner, grid size and accuracy, plus the parts, sheets and obstacles to place.
 */
using System.Collections.Generic;

namespace DALVEREX.Nest {
    /// <summary>
    /// Class containing information used by nesting.
    /// </summary>
    public class NestInfo {
        public double PartDistance;
        public double ToolDistance;

        public double MinToolDistance;
        public double MaxToolDistance;

        public int MinTools = 1;
        public int MaxTools = 1;

        public NestDirection Direction = NestDirection.Auto;
        public MultipleToolType ToolType;

        public StartCorner Corner;

        public List<NestPartInfo> Parts = new List<NestPartInfo>();
        public List<Cam2d2.EntitySheet> Sheets = new List<Cam2d2.EntitySheet>();
        public List<DALVEREX.Genamo.Region2d> Obstacles = new List<DALVEREX.Genamo.Region2d>();

        public double GridSize = 1;
        public double Accuracy = 0.5;

        /// <summary>
        /// Set the grid size here, before any part is added, because AddPart passes it to each part
        /// to fix that part's flattening tolerance.
        /// </summary>
        public NestInfo(double gridsize) {
            GridSize = gridsize;
        }

        public void AddPart(Cam2d2.EntityPart prt) {
            Parts.Add(new NestPartInfo(prt, GridSize));
        }

        public void AddSheet(Cam2d2.EntitySheet s) {
            // A sheet is stored as a copy made through the EntitySheet constructor, while
            // obstacles are added as given.
            Sheets.Add(new Cam2d2.EntitySheet(s));
        }

        public void AddObstacle(DALVEREX.Genamo.Region2d r) {
            Obstacles.Add(r);
        }
    }
}
