/*
 * Computes a tile outline and the insertion points for repeating it over a rectangle. The
 * constructor copies sizes and the pattern from TileMakerInput and builds the outline once: a
 * hexagon sized from the tile height, or a rectangle. GetInsPoints sets up an InsPointGenerator
 * with a grid pattern, a step vector that includes the joint and a tile vector, generates points
 * for the rectangle's size at the origin, and then shifts them to the rectangle's corner. Hexagon
 * layouts also get a base point offset and steps built from the hexagon's A, B and C measures.
 */
using DALVEREX.Genamo;
using System.Collections.Generic;

namespace DALVEREX.DORROTRA.SignMaker.TileMaker.Internal
{
    public class TileMakerEngine
    {
        private readonly TileMakerInput.Pattern pattern;
        private readonly double tilewidth;
        private readonly double tileheight;
        private readonly double jointsize;
        private readonly List<Point2d> poly;

        public TileMakerEngine(TileMakerInput input)
        {
            tilewidth = input.TileWidth;
            tileheight = input.TileHeight;
            jointsize = input.JointSize;
            pattern = input.TilePattern;
            poly = ComputePolygon();
        }

        private List<Point2d> ComputePolygon()
        {
            if (pattern == TileMakerInput.Pattern.Hexagons)
            {
                return GetHexagonShape();
            }
            return GetRectangleShape();
        }

        public List<Point2d> GetPolygon()
        {
            return poly;
        }

        private List<Point2d> GetHexagonShape()
        {
            return HexagonCreator.Generate(tileheight);
        }

        /// <summary>
        /// Rectangle corners counter-clockwise from the origin, e.g. (0,0), (300,0), (300,300),
        /// (0,300) for the defaults.
        /// </summary>
        private List<Point2d> GetRectangleShape()
        {
            return new List<Point2d>
            {
                Point2d.Origo,
                new Point2d(tilewidth, 0),
                new Point2d(tilewidth, tileheight),
                new Point2d(0, tileheight)
            };
        }

        /// <summary>
        /// For example, xmin 100, ymin 50, xmax 1100, ymax 650 generates points for a 1000 × 600
        /// area and then moves each one by (100, 50).
        /// </summary>
        public List<Point2d> GetInsPoints(double xmin, double ymin, double xmax, double ymax)
        {
            List<Point2d> tmp = GeneratePointsInRectangle(xmax - xmin, ymax - ymin);
            TranslatePoints(xmin, ymin, tmp);
            return tmp;
        }

        private static void TranslatePoints(double xmin, double ymin, List<Point2d> pts)
        {
            foreach (var pt in pts)
            {
                // Each point is moved in place, so the list returned by the generator is the one
                // returned to the caller.
                pt.Translate(xmin, ymin);
            }
        }

        private List<Point2d> GeneratePointsInRectangle(double width, double height)
        {
            InsPointGenerator generator = GetInsPointGenerator();
            return generator.GenerateInsPoints(new Vector2d(width, height));
        }

        private InsPointGenerator GetInsPointGenerator()
        {
            InsPointGenerator generator = new InsPointGenerator(GetInsPointGeneratorPattern(),
                                                                GetInsPointStepVector(),
                                                                GetInsPointTileVector());
            if (pattern == TileMakerInput.Pattern.Hexagons)
            {
                // Hexagon layouts start A to the left in x.
                generator.BasePointOffset = new Vector2d(-ComputeHexagonA(), 0);
            }
            return generator;
        }

        private Vector2d GetInsPointTileVector()
        {
            if (pattern == TileMakerInput.Pattern.Hexagons)
            {
                return GetInsPointHexagonTileVector();
            }
            return new Vector2d(tilewidth, tileheight);
        }

        private Vector2d GetInsPointStepVector()
        {
            if (pattern == TileMakerInput.Pattern.Hexagons)
            {
                return GetInsPointHexagonStepVector();
            }
            // The step adds the joint to each tile size, e.g. 300 × 300 with joint 5 steps by
            // (305, 305).
            return new Vector2d(tilewidth + jointsize, tileheight + jointsize);
        }

        private Vector2d GetInsPointHexagonStepVector()
        {
            double c = ComputeHexagonC();
            double a = ComputeHexagonA();
            double b = ComputeHexagonB();

            // With C = 2A, the x step is 6A + 2B. The y step is half the tile height plus half the
            // joint, e.g. 152.5 for height 300 and joint 5.
            return new Vector2d(2 * a + 2 * b + 2 * c, tileheight / 2 + jointsize / 2);
        }

        private double ComputeHexagonB()
        {
            // B is the joint size times cos 30°, e.g. 5 × 0.866 ≈ 4.33.
            return jointsize * System.Math.Cos(30 * System.Math.PI / 180);
        }

        private double ComputeHexagonA()
        {
            return HexagonCreator.ComputeA(tileheight);
        }

        private Vector2d GetInsPointHexagonTileVector()
        {
            return new Vector2d(ComputeHexagonC() * 2, tileheight);
        }

        private double ComputeHexagonC()
        {
            return ComputeHexagonA() * 2;
        }

        /// <summary>
        /// JaggedTileGrid and Hexagons both fall through to the JaggedGrid default.
        /// </summary>
        private InsPointGenerator.Pattern GetInsPointGeneratorPattern()
        {
            InsPointGenerator.Pattern inspattern = InsPointGenerator.Pattern.JaggedGrid;
            if (pattern == TileMakerInput.Pattern.TileGrid)
            {
                inspattern = InsPointGenerator.Pattern.Grid;
            }
            else if (pattern == TileMakerInput.Pattern.JaggedTileGridThird)
            {
                inspattern = InsPointGenerator.Pattern.JaggedGridThird;
            }
            return inspattern;
        }
    }
}
