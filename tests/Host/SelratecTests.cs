/*
 * Exercises the add-in library API against the program's live global state. Each test makes a
 * fresh current drawing with API.NewDrawing or InputDriver.NewCamDrawing, then calls the draw,
 * query and info functions that add-ins use. It checks the entities those calls leave in
 * CoreAPI.CurrentDrawing's model space. Loaded libraries, registered commands and parametric
 * shapes stay in CoreAPI between tests, so the add-in tests look entries up by unique id or name
 * and take the last match. The class belongs to the "Program" xUnit collection, so it does not run
 * in parallel with other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cam2d2;
using DALVEREX.DORROTRA;
using DALVEREX.DORROTRA.CAD;
using DALVEREX.Genamo;
using SELRATEC;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// The add-in library (SELRATEC) as add-ins call it inside the running program.
    /// </summary>
    [Collection("Program")]
    public class SelratecTests
    {
        /// <summary>
        /// API.NewDrawing replaces the current drawing, and the API draw calls add to whatever
        /// drawing is current, so returning CoreAPI.CurrentDrawing lets the caller count exactly
        /// what its own calls added.
        /// </summary>
        static Drawing NewDrawing()
        {
            API.NewDrawing();
            return CoreAPI.CurrentDrawing;
        }

        /// <summary>The add-in built beside the tests (tests/AddIn), as its maker ships it.</summary>
        static string AddInFile() => Path.Combine(Path.GetDirectoryName(typeof(SelratecTests).Assembly.Location), "TestAddIn.dll");

        [Fact]
        public void AnAddInLoadedAsTheProgramLoadsAppsRegistersItsCommandAndParametricPart()
        {
            string path = AddInFile();
            // The file is the one built beside the test assembly, so every entry registered by
            // this load carries this same path.
            Assert.True(CoreAPI.LoadAPILibrary(path));

            // Last picks the newest registration, since an earlier test in the same run may have
            // loaded this file too.
            DllAPIInfo cmd = CoreAPI.DllCallbacks.Last(d => d.UniqueId == "selratec-test.line");
            Assert.Equal(path, cmd.File);
            // Run as CommandRunApp runs a loaded app, behind its licence check.
            var app = new LoadedApp(cmd.File, cmd.Name, "", cmd.Img, true, true, cmd.Callback, cmd.UniqueId);
            // The drawing is made before the callback runs, because the command draws into
            // whatever drawing is current at that moment.
            Drawing drw = NewDrawing();
            app.Callback();
            // Single fails if the command drew nothing or more than one entity.
            Assert.IsType<EntityLine>(drw.ModelSpace.Data.Entities.Single());

            // The parametric part registered by the same load is found by name and must point back
            // at the loaded file.
            ParamShape part = CoreAPI.ParametricShapes.Last(s => s.Name == "Plate");
            Assert.Equal(path, part.dllfile);
            // A repeated parameter name: the last definition wins.
            Assert.Equal(40, part.Params["width"]);
            // The type code registered for height is kept as the add-in declared it.
            Assert.Equal("D", part.Types["height"]);
            // Generate builds the part from its default parameters; with the winning width of 40
            // its one shape spans 40 by 50, compared to six decimals.
            Extents2d ext = part.Generate().Single().Extents;
            Assert.Equal(40, ext.Width, 6);
            Assert.Equal(50, ext.Height, 6);
        }

        [Fact]
        public void AnAddInLoadedAgainOffersItsParametricPartOnce()
        {
            // The apps are loaded again at each reload of the app list (ReloadCustomApps).
            string path = AddInFile();
            Assert.True(CoreAPI.LoadAPILibrary(path));
            Assert.True(CoreAPI.LoadAPILibrary(path));
            // Assert.Single with a filter fails if the second load added another shape from this
            // path, so a reload must replace the part rather than add a copy.
            Assert.Single(CoreAPI.ParametricShapes, s => s.dllfile == path);
        }

        [Fact]
        public void DrawCallsAddEntitiesThatTheEditAndQueryCallsWorkOn()
        {
            Drawing drw = NewDrawing();
            // The last argument 1 is what GetColor reads back below; the returned handles are
            // plain objects that the other API calls take.
            object line = API.DrawLine(0, 0, 10, 0, 1);
            object circle = API.DrawCircle(0, 0, 5);
            Assert.Equal(2, drw.ModelSpace.Data.Entities.Count);
            Assert.Equal(1, API.GetColor(line));
            Assert.False(API.IsPart(line));
            Assert.False(API.IsSheet(circle));

            // Moving the line from (0,0)-(10,0) by (5,2) puts it at (5,2)-(15,2), so its extents
            // start at left 5 and bottom 2.
            Assert.True(API.Translate(line, 5, 2));
            Extents2d ext = API.Extents(line);
            Assert.Equal(5, ext.Left, 6);
            Assert.Equal(2, ext.Bottom, 6);
            // The extents of a list join its members: the moved line ends at x 15 and the circle
            // of radius 5 at the origin at x 5, so the right edge is 15.
            Assert.Equal(15, API.Extents(new List<object> { line, circle }).Right, 6);

            API.SetXData(circle, "k", "v");
            Assert.Equal("v", API.GetXData(circle, "k"));
            // The third argument is returned when the entity has no value under the key; the "k"
            // set on the circle does not show on the line.
            Assert.Equal("d", API.GetXData(line, "k", "d"));

            Assert.True(API.Delete(line));
            Assert.Equal(1, drw.ModelSpace.Data.Entities.Count);
            // Handles that are not drawing nodes are refused.
            Assert.False(API.Translate("not an entity", 1, 1));
            // A circle is not a part, so there is no part info for it.
            Assert.Null(API.GetPartInfo(circle));
        }

        [Fact]
        public void SheetInfoReadsAndWritesASheetInTheDrawing()
        {
            Drawing drw = NewDrawing();
            // The sheet is a 1000 by 500 rectangle; the last argument 10 comes back as the sheet's
            // collar width.
            var sheet = new EntitySheet("S1", new Region2d(new Poly2d[] { new Extents2d(0, 0, 1000, 500).ToPoly() }), 10);
            object node = CoreAPI.AddEntity(drw, sheet);
            object part = API.DrawRectangle(2000, 0, 2100, 100);

            Assert.True(API.IsSheet(node));
            SheetInfo info = API.GetSheetInfo(node);
            Assert.Equal("S1", info.Name);
            // 1000 × 500 = 500000 square drawing units come back as 0.5, so the area is reported
            // scaled by 1e-6.
            Assert.Equal(0.5, info.Area, 6);
            Assert.Equal(10, info.CollarWidth);
            // A rectangle drawn with DrawRectangle is not a sheet, so GetSheetInfo returns null
            // for it.
            Assert.Null(API.GetSheetInfo(part));

            info.Name = "S2";
            info.UseClampZones = true;
            // SetSheetInfo writes the fields back onto the sheet entity the info was read from;
            // the two calls check that a false clamp-zone flag is written as well as a true one.
            Assert.True(API.SetSheetInfo(info));
            info.UseClampZones = false;
            Assert.True(API.SetSheetInfo(info));
            Assert.Equal("S2", sheet.Name);
            // Clamp zones are switched off again as they were switched on.
            Assert.False(sheet.UseClampZones);
            // The rectangle at x 2000 to 2100 lies outside the 0 to 1000 sheet, so no part is
            // reported inside it.
            Assert.Empty(API.GetPartsInsideSheet(node));
        }

        [Fact]
        public void PartInfoOfAnAddedPartIsWrittenBackWithItsToolsKept()
        {
            InputDriver.NewCamDrawing();
            // The outer rectangle spans 100 by 50 from (10,20), and the circle of radius 10 at
            // (60,45) lies inside it; the area below, (5000 − 100π) × 1e-6, shows the circle
            // counts as a hole.
            var reg = new Region2d(new Poly2d[] { InputDriver.Rect(10, 20, 100, 50), InputDriver.Circle(60, 45, 10) });
            object part = API.CreatePart(reg, "P1", 3, "Smith", new DateTime(2020, 5, 6)).Single();
            // The handle is a linked-list node of the drawing whose Data is the part entity, which
            // lets the test set tools directly on it.
            var ent = (EntityPart)((LinkListNode<Entity>)part).Data;
            // Mask 5 is binary 101.
            ent.Tools = new ToolConfig(5, 300, ToolDirection.LeftToRight); // tools 1 and 3
            PartInfo info = API.GetPartInfo(part);
            Assert.Equal("Smith", info.Customer);
            // Two contours: the outline and the hole.
            Assert.Equal(2, info.Contours);
            Assert.Equal((5000 - Math.PI * 100) * 1e-6, info.Area, 6);
            // The base point's y of 20 is the rectangle's bottom edge.
            Assert.Equal(20, info.BasePoint.y, 6);
            info.Name = "P2";
            // SetPartInfo writes the new name into the entity's part definition, and the tool mask
            // and distance set on the entity above must come through unchanged.
            Assert.True(API.SetPartInfo(info));
            Assert.Equal("P2", ent.Part.Part.Name);
            Assert.Equal(5, ent.Tools.Mask);
            Assert.Equal(300, ent.Tools.Distance);
        }

        [Fact]
        public void SheetDatabaseAndNestCallsRefuseWithoutALicence()
        {
            Drawing drw = NewDrawing();
            object node = CoreAPI.AddEntity(drw, new EntitySheet("S1", new Region2d(new Poly2d[] { new Extents2d(0, 0, 100, 50).ToPoly() }), 0));
            // A registered sheet leaves the drawing; a refused one stays.
            Assert.Equal(-1, SELRATEC.SheetDB.RegisterSheet(node));
            Assert.Equal(1, drw.ModelSpace.Data.Entities.Count);
            Assert.Null(API.NestCreate());
        }

        [Fact]
        public void EntityTypeNamesTheKindOfEachDrawnEntity()
        {
            NewDrawing();
            // EntityType returns the kind in upper case.
            Assert.Equal("LINE", API.EntityType(API.DrawLine(0, 0, 10, 0)));
            Assert.Equal("CIRCLE", API.EntityType(API.DrawCircle(0, 0, 5)));
            Assert.Equal("ELLIPSE", API.EntityType(API.DrawEllipse(0, 0, 10, 5)));
            // A value that is not a drawing node gives an empty string rather than an error.
            Assert.Equal("", API.EntityType("not an entity"));
        }

        [Fact]
        public void CurrentDrawingGivesTheOpenedFileNameWithoutItsPath()
        {
            string dir = Path.Combine(Path.GetTempPath(), "selratec-open");
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "plate.plt");
            // The plot file has one pen-down stroke ending at 4400 plotter units, which the import
            // brings in with a right edge of 110.
            File.WriteAllText(file, "IN;SP1;PU400,400;PD4400,400;PU;");
            // The file sits in a fixed temp folder and is overwritten on each run.
            API.OpenDrawing(file);
            Assert.Equal("plate.plt", API.CurrentDrawing());
            Assert.Equal(110, API.Extents(API.SelectAll().Single()).Right, 6);
        }

        [Fact]
        public void LoadMaterialCarriesAFullHeightBevelToTheNewThickness()
        {
            Drawing drw = InputDriver.NewCamDrawing();
            var mat = new Material2 { Name = "selratec-bevel" };
            mat.AvailableQualities.Add(new MaterialQuality { Name = "Q" });
            // Both thicknesses offer quality Q and every cutting process flag, so LoadMaterial can
            // select either one.
            foreach (double t in new[] { 10.0, 15.0 })
                mat.AvailableThicknesses.Add(new MaterialThickness { Thickness = t, AvailableQualities = new List<string> { "Q" }, AvailableAWJ = true, AvailableWater = true, AvailablePlasma = true, AvailableOxyfuel = true, AvailableLaser = true });
            // The material is saved so that LoadMaterial can find it by name.
            mat.Save();
            Assert.True(API.LoadMaterial("selratec-bevel", "Q", 10));
            var def = new PartDef(new Region2d { InputDriver.Rect(0, 0, 100, 50) }, "P1", 1, 0, 0);
            // The first edge of the first contour gets a top angle of π/6 and a top height of 10,
            // equal to the current plate thickness.
            def.Geometry[0][0].Chamfer = new ChamferInfo { AngleTop = Math.PI / 6, HeightTop = 10 };
            CoreAPI.AddEntity(drw, new EntityPart(new PartInstance(def), new Matrix2d()));
            // A bevel through the whole 10 mm plate goes through the whole 15 mm plate.
            Assert.True(API.LoadMaterial("selratec-bevel", "Q", 15));
            // The height follows the new thickness of 15.
            Assert.Equal(15, def.Geometry[0][0].Chamfer.HeightTop, 6);
        }
    }
}
