using System.Linq;
using DALVEREX.Genamo;
using ImageTracer;
using Xunit;
using DALVEREX.DORROTRA.DB;
using DALVEREX.DORROTRA.DB.Internal;
using DALVEREX.DORROTRA.SignMaker.TileMaker.Internal;

namespace Tests.Tools
{
    /// <summary>
    /// The image tracer (CommandImageTracer on a picture's dark pixels): outlines of the set
    /// pixels, outer ones counter-clockwise, holes clockwise.
    /// </summary>
    public class ImageTracerTests
    {
        [Fact]
        public void SquareWithHoleGivesOutlineAndHole()
        {
            var grid = new BitGrid(20, 20);
            for (int x = 2; x < 12; x++)
                for (int y = 3; y < 13; y++)
                    grid[x, y] = !(x >= 5 && x < 9 && y >= 6 && y < 10);
            Region2d raw, fitted;
            Tracer.Trace(grid, out raw, out fitted, new TracerSettings());
            Assert.Equal(new[] { -16.0, 100.0 }, raw.Polys.Select(p => p.SignedArea).OrderBy(a => a).ToArray());
            Assert.Equal(2, fitted.Polys.Count);
        }
    }
}

namespace Tests.Tools
{
    /// <summary>
    /// Organizer records in the local SQLite file or on the MySQL server (MariaDB on this machine,
    /// started by .ci/run): the program's SQL text (QueryBuilder, QueryBuilderMYSQL), run and read
    /// back as rows (Sql, SqlMYSQL, Result, Row).
    /// </summary>
    public class OrganizerDatabaseTests
    {
        const string Server = "Server=127.0.0.1;Port=3306;Database=organizer;Uid=dorrotra;Pwd=dorrotra;";
        const string Table = "ToolsTestDrawings";

        static SqlMYSQL NewTable(ConnectionMYSQL con)
        {
            var sql = new SqlMYSQL(con);
            sql.Run("DROP TABLE IF EXISTS " + Table);
            sql.Run(QueryBuilderMYSQL.CreateTable(Table, "ID INT AUTO_INCREMENT PRIMARY KEY", "PartName TEXT", "Quantity INT", "Thickness DOUBLE"));
            return sql;
        }

        [Fact]
        public void RecordIsSavedAndReadBackUnchanged()
        {
            using (var con = new ConnectionMYSQL(Server))
            {
                SqlMYSQL sql = NewTable(con);
                // Quotes and backslashes must survive the literal escaping.
                sql.Run(QueryBuilderMYSQL.Insert(Table, "PartName", @"Flange 'A' \ 2", "Quantity", 7, "Thickness", 2.5));
                int id = sql.LastInsertId();
                Row row = sql.Run("SELECT * FROM " + Table + " WHERE ID = " + id).ToRows()[0];
                Assert.Equal(@"Flange 'A' \ 2", row.AsString("PartName"));
                Assert.Equal(7, row.AsInt("Quantity"));
                Assert.Equal(2.5, row.AsDouble("Thickness"));
            }
        }

        [Fact]
        public void UpdateAndDeleteTouchOnlyTheRecordNamed()
        {
            using (var con = new ConnectionMYSQL(Server))
            {
                SqlMYSQL sql = NewTable(con);
                sql.Run(QueryBuilderMYSQL.Insert(Table, "PartName", "a", "Quantity", 1));
                int first = sql.LastInsertId();
                sql.Run(QueryBuilderMYSQL.Insert(Table, "PartName", "b", "Quantity", 2));
                sql.Run(QueryBuilderMYSQL.Update(Table, "ID = " + first, new object[] { "Quantity", 5 }));
                Assert.Equal("a:5 b:2", string.Join(" ", sql.Run("SELECT * FROM " + Table + " ORDER BY ID").ToRows().ConvertAll(r => r.AsString("PartName") + ":" + r.AsInt("Quantity"))));
                sql.Run(QueryBuilderMYSQL.Delete(Table, first));
                Assert.Equal("b", sql.Run("SELECT * FROM " + Table).ToRows()[0].AsString("PartName"));
            }
        }
        [Fact]
        public void RecordIsSavedAndReadBackInTheLocalFile()
        {
            // Without a server the organizer is a SQLite file (Debian's libsqlite3, mapped in Cam2d2.dll.config).
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tools-organizer-test.mdb");
            System.IO.File.Delete(file);
            using (var con = new Connection(file))
            {
                var sql = new Sql(con);
                sql.Run(QueryBuilder.CreateTable("Drawings", "ID INTEGER PRIMARY KEY", "PartName", "Quantity", "Thickness"));
                sql.Run(QueryBuilder.Insert("Drawings", "PartName", "Flange 'A'", "Quantity", 7, "Thickness", 2.5));
                Row row = sql.Run("SELECT * FROM Drawings WHERE ID = " + sql.LastInsertId()).ToRows()[0];
                Assert.Equal("Flange 'A' 7 2.5", row.AsString("PartName") + " " + row.AsInt("Quantity") + " " + row.AsDouble("Thickness"));
            }
        }
    }
}

namespace Tests.Tools
{
    /// <summary>
    /// The tile maker's layout (CommandTileMaker, just behind its licence check): one tile outline
    /// and its insertion points over the picked rectangle.
    /// </summary>
    public class TileMakerTests
    {
        static string Points(TileMakerEngine engine, double x1, double y1, double x2, double y2)
        {
            return string.Join(" ", engine.GetInsPoints(x1, y1, x2, y2).Select(p => p.x + "," + p.y));
        }

        [Fact]
        public void GridCoversTheRectangleWithJointsBetweenTiles()
        {
            var engine = new TileMakerEngine(new TileMakerInput { TileWidth = 300, TileHeight = 300, JointSize = 5 });
            Assert.Equal("0,0 300,0 300,300 0,300", string.Join(" ", engine.GetPolygon().Select(p => p.x + "," + p.y)));
            // 610 by 610: two tiles a row, 305 apart; the last 5 at the far sides are joint.
            Assert.Equal("100,50 405,50 100,355 405,355", Points(engine, 100, 50, 710, 660));
        }

        [Fact]
        public void JaggedGridShiftsEverySecondRowByHalfAStep()
        {
            var input = new TileMakerInput();
            input.TilePattern = TileMakerInput.Pattern.JaggedTileGrid;
            var engine = new TileMakerEngine(input);
            Assert.Equal("100,50 405,50 -52.5,355 252.5,355 557.5,355", Points(engine, 100, 50, 710, 660));
        }
    }
}
