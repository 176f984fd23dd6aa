namespace SELRATEC
{
	using System.Reflection;
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Linq;
	using System.Windows.Forms;
	using DALVEREX.Genamo;
	using DALVEREX.DORROTRA;
	using DALVEREX.DORROTRA.CAD;
	using DALVEREX.DORROTRA.Report3;
	using Cam2d2;
	using Cam2d2.Tube;
	using NestCNSMelbelia;

	public static class API
	{
		internal static Stream FindResource(Assembly asm, string resname, bool softMatch = true)
		{
			Stream st = asm.GetManifestResourceStream(resname);
			// The non-short-circuit & is harmless here, since both operands are plain bools.
			if (st == null & softMatch)
			{
				string uc = "." + resname.ToUpper();
				foreach (string n in asm.GetManifestResourceNames())
				{
					if (n.ToUpper().EndsWith(uc))
					{
						st = asm.GetManifestResourceStream(n);
						break;
					}
				}
			}
			return st;
		}

		/// <summary>
		/// Script values are opaque objects. Only drawing nodes are accepted; anything else,
		/// including null, yields null.
		/// </summary>
		internal static LinkListNode<Entity> ToEntity(object obj)
		{
			if (obj is LinkListNode<Entity>)
			{
				return obj as LinkListNode<Entity>;
			}
			return null;
		}

		/// <summary>
		/// Non-entity items are dropped silently, so the result can be shorter than the input. A
		/// null list gives null, not an empty list.
		/// </summary>
		internal static List<LinkListNode<Entity>> ToEntities(List<object> entities)
		{
			if (entities == null)
			{
				return null;
			}
			List<LinkListNode<Entity>> list = new List<LinkListNode<Entity>>();
			foreach (object obj in entities)
			{
				LinkListNode<Entity> node = ToEntity(obj);
				if (node != null)
				{
					list.Add(node);
				}
			}
			return list;
		}

		/// <summary>
		/// Register a callback as user command in the command line and menu.
		/// </summary>
		/// <param name="uniqueid">Unique id that preferably starts with the name of this addon. Used in menus as a command identifyers.</param>
		/// <param name="name">Command name</param>
		/// <param name="img">Command icon image</param>
		/// <param name="callback">Callback function</param>
		public static void RegisterCommand(string uniqueid, string name, Image img, Action callback)
		{
			// GetCallingAssembly must run directly in this public method so the add-on's assembly
			// is captured, not this API assembly.
			Assembly caller = Assembly.GetCallingAssembly();
			CoreAPI.RegisterDllCommand(uniqueid, name, img, callback, caller);
		}

		/// <summary>
		/// Saves the currently selected material in the CAM2D.MAT file.
		/// Materials tha are not already in the CAM2D.MAT are added to the file.
		/// </summary>
		public static void SaveMaterial()
		{
			Material2 mat; Machine2 mac;
			if (CamAPI.GetMatMac(out mat, out mac)) mat.Save();
		}

		/// <summary>
		/// Saves the currently selected machine in the CAM2D.MAC file.
		/// Machines tha are not already in the CAM2D.MAC are added to the file.
		/// </summary>
		public static void SaveMachine()
		{
			Material2 mat; Machine2 mac;
			if (CamAPI.GetMatMac(out mat, out mac)) mac.Save();
		}

		/// <summary>
		/// Selects a machine in the global variables
		/// </summary>
		/// <param name="machine">Name of the machine to select</param>
		/// <returns>False if no machine could be found</returns>
		public static bool LoadMachine(string machine)
		{
			Machine2 machine2 = Machine2.Load(machine);
			if (machine2 == null) return false;

			// A machine that cannot run the current material is rejected, and the selection stays
			// unchanged.
			Material2 mat = CamAPI.Variables.Mat2;
			if (mat != null && !mat.AvailableForMachineType(machine2.Type)) return false;

			CamAPI.Variables.Mac2 = machine2;
			// -1 is passed where LoadMaterial passes the material thickness.
			CamAPI.UpdateCAMEnts(-1);
			return true;
		}

		/// <summary>
		/// Selects a material in the global variables
		/// </summary>
		/// <param name="material">Material name</param>
		/// <param name="quality">Quality name</param>
		/// <param name="thickness">Material thickness</param>
		/// <returns>False if the material is not available with this quality</returns>
		public static bool LoadMaterial(string material, string quality, double thickness)
		{
			// Everything is internally stored in mm, but the command script is written in
			// inches for inch based drawings.
			if (CoreAPI.CurrentDrawing.Variables.UnitSystem != UnitSystem.Metric)
			{
				// 25.4 mm per inch, so a thickness of 0.25 in an inch drawing becomes 6.35 mm.
				thickness *= 25.4;
			}

			Material2 mat = null;
			Machine2 curmac = CamAPI.Variables.Mac2;
			// The first load only resolves the name and quality. Its result is reloaded against
			// the current drawing below.
			mat = Material2.Load(material, thickness, quality);
			if (mat == null) return false;

			// Load the material using the Drawing as a source to find unknown qualities, prices etc.
			if (mat != null) mat = Material2.Load(mat.Name, thickness, mat.SelectedQuality.Name, CoreAPI.CurrentDrawing);

			if (curmac != null && !mat.AvailableForMachineType(curmac.Type)) return false;

			// The current machine is written back unchanged together with the new material; the
			// parts' bevels go from the old thickness (-1 when none) to the new.
			double oldthickness = CamAPI.Variables.Mat2 != null ? CamAPI.Variables.Mat2.Thickness : -1;
			CamAPI.Variables.Mac2 = curmac;
			CamAPI.Variables.Mat2 = mat;
			CamAPI.UpdateCAMEnts(oldthickness);
			return true;
		}

		/// <summary>
		/// Waits for the user to select a material
		/// </summary>
		public static bool SelectMatMac()
		{
			Material2 mat;
			Machine2 mac;
			return (CamAPI.GetMatMac(out mat, out mac));
		}

		/// <summary>
		/// Draw a line
		/// </summary>
		/// <param name="x1">X Start coord</param>
		/// <param name="y1">Y Start coord</param>
		/// <param name="x2">X End coord</param>
		/// <param name="y2">Y End coord</param>
		/// <param name="color">Entity color</param>
		public static object DrawLine(double x1, double y1, double x2, double y2, int color = CadColor.CurrentColor)
		{
			return CadAPI.AddLine(new Line2d(x1, y1, x2, y2), color);
		}

		/// <summary>
		/// Draw a circle
		/// </summary>
		/// <param name="center_x">X Center coord</param>
		/// <param name="center_y">Y Center coord</param>
		/// <param name="radius">Radius</param>
		/// <param name="color">Entity color</param>
		public static object DrawCircle(double center_x, double center_y, double radius, int color = CadColor.CurrentColor)
		{
			return CadAPI.AddCircle(new Circle2d(center_x, center_y, radius), color);
		}

		/// <summary>
		/// Draw an arc
		/// </summary>
		public static object DrawArc(Arc2d arc, int color = CadColor.CurrentColor)
		{
			return CadAPI.AddArc(arc, color);
		}

		/// <summary>
		/// Draw a polygon
		/// </summary>
		public static object DrawPoly(Poly2d poly, int color = CadColor.CurrentColor)
		{
			return CadAPI.AddPoly(poly, color);
		}

		/// <summary>
		/// Draw a region
		/// </summary>
		public static List<object> DrawRegion(Region2d r, int color = CadColor.CurrentColor)
		{
			List<object> list = new List<object>();
			foreach (LinkListNode<Entity> e in CadAPI.AddRegion(r, color))
				list.Add(e);
			return list;
		}

		/// <summary>
		/// Draw a solid region
		/// </summary>
		public static object DrawSolidRegion(Region2d r, int color = CadColor.CurrentColor)
		{
			return CadAPI.AddSolidRegion(r, color);
		}

		/// <summary>
		/// Draw a rectangle (stored as construction geometry)
		/// </summary>
		public static object DrawRectangle(double x1, double y1, double x2, double y2, int color = CadColor.CurrentColor)
		{
			Extents2d ext = new Extents2d();
			ext.Append(new Point2d(x1, y1));
			ext.Append(new Point2d(x2, y2));
			return CadAPI.AddExtents(ext, color);
		}

		/// <summary>
		/// Draw standard text
		/// </summary>
		public static object DrawText(string text, double x, double y, double height, int color = CadColor.CurrentColor)
		{
			return CadAPI.AddText(text, new Point2d(x, y), height, color);
		}

		/// <summary>
		/// Draw True Type font text
		/// </summary>
		public static object DrawText(string fontname, string text, double x, double y, double height, double angle = 0, int color = CadColor.CurrentColor)
		{
			EntityText et = new EntityText(fontname, text, new Point2d(x, y), angle * Math.PI / 180.0, height);
			et.Color = color;
			return CoreAPI.AddEntity(CoreAPI.CurrentDrawing, et);
		}

		/// <summary>
		/// Draw an ellipse
		/// </summary>
		public static object DrawEllipse(double x, double y, double r1, double r2, double angle = 0.0, double startang = 0.0, double endang = Math.PI * 2, int color = CadColor.CurrentColor)
		{
			EntityEllipse ee = new EntityEllipse(new Ellipse2d(new Point2d(x, y), r1, r2, angle, startang, endang));
			ee.Color = color;
			return CoreAPI.AddEntity(CoreAPI.CurrentDrawing, ee);
		}

		/// <summary>
		/// Draw a point.
		/// </summary>
		public static object DrawPoint(double x, double y, int color = CadColor.CurrentColor)
		{
			EntityPoint pt = new EntityPoint(x, y);
			pt.Color = color;
			return CoreAPI.AddEntity(CoreAPI.CurrentDrawing, pt);
		}

		/// <summary>
		/// Wait for user to select a point
		/// </summary>
		/// <returns>Selected point</returns>
		public static Point2d GetPoint(string prompt)
		{
			Point2d pt;
			// Returns null on cancel or any non-Ok input result, so callers must null-check.
			if (CoreAPI.GetPoint(out pt, null, prompt, null,
				null, GetPointFlags.None) == InputResult.OK) return pt;
			return null;
		}

		/// <summary>
		/// Wait for user to select a rubberband point
		/// </summary>
		/// <returns>Selected point</returns>
		public static Point2d GetPoint(string prompt, double x, double y)
		{
			Point2d pt;
			if (CoreAPI.GetPoint(out pt, null, prompt, null,
				new Point2d(x, y), GetPointFlags.None) == InputResult.OK) return pt;
			return null;
		}

		/// <summary>
		/// Wait for user to select a corner point
		/// </summary>
		public static Point2d GetCorner(string prompt, double x, double y)
		{
			Point2d pt;
			if (CoreAPI.GetCorner(out pt, new Point2d(x, y), prompt, null) == InputResult.OK) return pt;
			return null;
		}

		/// <summary>
		/// Wait for the user to select a part
		/// </summary>
		public static object PickPart(string prompt)
		{
			return CamAPI.SelectPart(prompt, false);
		}

		public static object PickEntity(string prompt)
		{
			LinkListNode<Entity> node;
			if (CoreAPI.SelectEntity(out node, prompt, null) == InputResult.OK)
			{
				return node;
			}
			return null;
		}

		/// <summary>
		/// Wait for the user to select multiple parts
		/// </summary>
		public static List<object> SelectParts(string prompt)
		{
			InputSelect inputselect = new InputSelect(prompt, null, InputSelectStyle.UseExisting);
			inputselect.Filter += delegate(Entity ent)
			{
				return ent is EntityPart;
			};
			if (inputselect.Activate() != InputResult.OK)
			{
				return null;
			}
			List<object> list = new List<object>();
			foreach(LinkListNode<Entity> node in inputselect.SelectedEntites)
			{
				list.Add(node);
			}
			return list;
		}

		/// <summary>
		/// Wait for the user to select a sheet
		/// </summary>
		public static object PickSheet(string prompt)
		{
			return CamAPI.SelectSheet(prompt);
		}

		/// <summary>
		/// Wait for the user to select multiple sheets
		/// </summary>
		public static List<object> SelectSheets(string prompt)
		{
			InputSelect inputselect = new InputSelect(prompt, null, InputSelectStyle.UseExisting);
			inputselect.Filter += delegate (Entity ent)
			{
				return ent is EntitySheet;
			};
			if (inputselect.Activate() != InputResult.OK)
			{
				return null;
			}
			List<object> list = new List<object>();
			foreach (LinkListNode<Entity> node in inputselect.SelectedEntites)
			{
				list.Add(node);
			}
			return list;
		}

		/// <summary>
		/// Wait for the user to select a cutorder
		/// </summary>
		public static object PickCutorder(string prompt)
		{
			return CamAPI.SelectCutorder(prompt);
		}

		public static List<object> Select(string prompt, Func<object, bool> filter = null)
		{
			InputSelect inputselect = new InputSelect(prompt, null, InputSelectStyle.UseExisting);
			if (filter != null)
			{
				inputselect.Filter += delegate (Entity ent)
				{
					// The filter receives a fresh node wrapping the candidate entity, not the node
					// stored in the drawing. Callers can inspect the node's Data, but reference
					// comparison against drawing nodes will not match.
					LinkListNode<Entity> node = new LinkListNode<Entity>();
					node.Data = ent;
					return filter(node);
				};
			}
			if (inputselect.Activate() != InputResult.OK)
			{
				return null;
			}
			List<object> list = new List<object>();
			foreach (LinkListNode<Entity> node in inputselect.SelectedEntites)
			{
				list.Add(node);
			}
			return list;
		}

		/// <summary>
		/// Select all entities in the current drawing
		/// </summary>
		/// <param name="filter">Custom selection filter</param>
		/// <returns>List of selected entities</returns>
		public static List<object> SelectAll(Func<object, bool> filter = null)
		{
			List<object> list = new List<object>();
			// The filter receives the drawing's own nodes, unlike the wrapper nodes in Select.
			CoreAPI.TraverseEntities((LinkListNode<Entity> ient)=>
			{
				if (filter == null || filter(ient))
				list.Add(ient);
			});
			return list;
		}

		/// <summary>
		/// Mark an entity as selected (highlighted)
		/// </summary>
		public static void SetSelected(object entity, bool selected = true)
		{
			LinkListNode<Entity> e = ToEntity(entity);
			if (e != null) e.Data.Selected = selected;
		}

		/// <summary>
		/// Get an entity variable
		/// </summary>
		/// <param name="entity">The entity</param>
		/// <param name="key">Variable name</param>
		/// <returns>An object</returns>
		public static object GetVar(object entity, string key)
		{
			LinkListNode<Entity> e = ToEntity(entity);
			if (e == null) throw new Exception("Wrong entity");
			return e.Data.GetAttribute(key);
		}

		/// <summary>
		/// Set an entity variable
		/// </summary>
		/// <param name="entity">The entity</param>
		/// <param name="key">The key</param>
		/// <param name="value">The value</param>
		public static void SetVar(object entity, string key, object value)
		{
			LinkListNode<Entity> e = ToEntity(entity);
			if (e == null) throw new Exception("Wrong entity");
			e.Data.SetAttribute(key, value);
		}

		/// <summary>
		/// Get all XData variables from a entity
		/// </summary>
		/// <param name="entity">The entity</param>
		/// <returns>The xdata that is stored in the entity</returns>
		public static Dictionary<string, string> GetXData(object entity)
		{
			Dictionary<string, string> retval = new Dictionary<string, string>();
			// Throws if the entity is not a drawing node, unlike the transform methods, which
			// return false. The result is a copy, so edits do not reach the entity.
			Dictionary<string, string> hash = ToEntity(entity).Data.GetXDATA();
			if (hash == null) return retval;
			foreach (KeyValuePair<string, string> entry in hash)
			{
				retval.Add(entry.Key, entry.Value);
			}
			return retval;
		}

		/// <summary>
		/// Get an XData variable from a entity
		/// </summary>
		/// <param name="entity">The entity</param>
		/// <param name="key">XData key</param>
		/// <param name="def">Default value to use if the entity does not contain a value with the given key</param>
		/// <returns>XData value</returns>
		public static string GetXData(object entity, string key, string def = "")
		{
			return ToEntity(entity).Data.GetXDATA(key, def);
		}

		/// <summary>
		/// Set an XData variable in a entity
		/// </summary>
		/// <param name="entity">The entity</param>
		/// <param name="key">The key</param>
		/// <param name="value">The value</param>
		public static void SetXData(object entity, string key, string value)
		{
			ToEntity(entity).Data.SetXDATA(key, value);
		}

		/// <summary>
		/// Remove all xdata ffrom an entity
		/// </summary>
		/// <param name="entity">The entity</param>
		public static void ClearXData(object entity)
		{
			// This clears the entity's own XData dictionary in place.
			Dictionary<string, string> hash = ToEntity(entity).Data.GetXDATA();
			if (hash != null) hash.Clear();
		}

		/// <summary>
		/// Translate an entity
		/// </summary>
		/// <param name="entity">The enity to translate</param>
		/// <param name="dx">The X translation</param>
		/// <param name="dy">The Y translation</param>
		/// <returns>True if the operation was successful</returns>
		public static bool Translate(object entity, double dx, double dy)
		{
			LinkListNode<Entity> e = ToEntity(entity);
			if (e == null) return false;
			e.Data.Transform(Matrix2d.CreateTranslation(dx, dy));
			return true;
		}

		/// <summary>
		/// Rotate an entitiy
		/// </summary>
		/// <param name="entity">Enity to rotate</param>
		/// <param name="angle_radians">Rotation angle in radians</param>
		/// <param name="rx">X coordinate of rotation point</param>
		/// <param name="ry">Y coordinate of rotation point</param>
		/// <returns>True if the operation was successful</returns>
		public static bool Rotate(object entity, double angle_radians, double rx = 0, double ry = 0)
		{
			LinkListNode<Entity> e = ToEntity(entity);
			if (e == null) return false;
			e.Data.Transform(Matrix2d.CreateRotation(angle_radians, new Point2d(rx, ry)));
			return true;
		}

		/// <summary>
		/// Mirror an entity
		/// </summary>
		/// <param name="entity">Entity to mirror</param>
		/// <param name="x1">X coordinate of the first mirror line point</param>
		/// <param name="y1">Y coordinate of the first mirror line point</param>
		/// <param name="x2">X coordinate of the second mirror line point</param>
		/// <param name="y2">Y coordinate of the second mirror line point</param>
		/// <returns>True if the operation was successful</returns>
		public static bool Mirror(object entity, double x1 = 0, double y1 = 0, double x2 = 1, double y2 = 0)
		{
			LinkListNode<Entity> e = ToEntity(entity);
			if (e == null) return false;
			e.Data.Transform(Matrix2d.CreateMirroring(new Point2d(x1, y1), new Point2d(x2, y2)));
			return true;
		}

		/// <summary>
		/// Scale an entity
		/// </summary>
		/// <param name="entity">Entity to scale</param>
		/// <param name="sx">X scaling value</param>
		/// <param name="sy">Y scaling value</param>
		/// <returns>True if the operation was successful</returns>
		public static bool Scale(object entity, double sx, double sy)
		{
			LinkListNode<Entity> e = ToEntity(entity);
			if (e == null) return false;
			e.Data.Transform(Matrix2d.CreateScaling(sx, sy));
			return true;
		}

		/// <summary>
		/// Delete an entity
		/// </summary>
		/// <param name="entity">The entity</param>
		public static bool Delete(object entity)
		{
			LinkListNode<Entity> e = ToEntity(entity);
			if (e == null) return false;
			CoreAPI.CurrentDrawing.EraseEntity(e);
			return true;
		}

		/// <summary>
		/// Move an entity
		/// </summary>
		/// <param name="entity">The entity or entities to move</param>
		/// <param name="x">X distance</param>
		/// <param name="y">Y distance</param>
		public static void Move(object entity, double x, double y)
		{
			Move(new List<object> { entity }, x, y);
		}

		/// <summary>
		/// Move a list of entities
		/// </summary>
		/// <param name="entities">Entities to move</param>
		/// <param name="x">X distance</param>
		/// <param name="y">Y distance</param>
		public static void Move(List<object> entities, double x, double y)
		{
			List<LinkListNode<Entity>> es = ToEntities(entities);
			// Nothing happens when no valid entity remains after filtering.
			if (entities == null || es == null || es.Count <= 0) return;
			// The given x,y is the base point of an interactive move, not a distance. The offset
			// applied is the picked point minus this base.
			Point2d startpt = new Point2d(x, y);
			InputMovePoint inputmp = new InputMovePoint(startpt, es);
			CoreAPI.Echo(LTF.SpecifyPoint + ":");
			if (inputmp.Activate() == InputResult.OK)
			{
				CoreAPI.EchoLine(Format.PointToString(CoreAPI.CurrentDrawing, inputmp.SelectedPoint, false));
				foreach (LinkListNode<Entity> e in es)
				{
					// Each entity is replaced by a transformed copy rather than transformed in
					// place, so the node keeps its identity in the model space.
					Entity copy = e.Data.Copy();
					copy.Transform(Matrix2d.CreateTranslation(inputmp.SelectedPoint.x - startpt.x, inputmp.SelectedPoint.y - startpt.y));
					e.Data.Drawing.ModelSpace.Data.ReplaceEntity(e, copy);
					// Regenerates once per moved entity.
					CoreAPI.UpdateGFX(UpdateGFXMode.Redraw);
				}
			}
		}

		/// <summary>
		/// Copy an entity
		/// </summary>
		/// <param name="entity">The entity to copy</param>
		/// <returns>The new entity or null if the operation failed</returns>
		public static object Copy(object entity)
		{
			if (entity == null) return null;
			LinkListNode<Entity> node = ToEntity(entity);
			if (node == null) return null;
			return CoreAPI.AddEntity(CoreAPI.CurrentDrawing, node.Data.Copy());
		}

		/// <summary>
		/// Copy a list of entities
		/// </summary>
		/// <param name="entities">The entities to copy</param>
		/// <returns>A list of the new entities or null if the operation failed</returns>
		public static List<object> Copy(List<object> entities)
		{
			if (entities == null) return null;
			List<LinkListNode<Entity>> es = ToEntities(entities);
			if (es == null)
			{
				return null;
			}
			List<object> retval = new List<object>();
			foreach (LinkListNode<Entity> e in es)
			{
				retval.Add(CoreAPI.AddEntity(CoreAPI.CurrentDrawing, e.Data.Copy()));
			}
			return retval;
		}

		/// <summary>
		/// Redraw the current drawing
		/// </summary>
		public static void Redraw()
		{
			CoreAPI.Redraw();
		}

		/// <summary>
		/// Zoom the current drawing to the extents of all entities
		/// </summary>
		public static void ZoomExtents()
		{
			DirectDrawUtil.ZoomExtents(CoreAPI.CurrentDrawing);
		}

		/// <summary>
		/// Create a DataSet with information fromthe cutorder
		/// </summary>
		public static DataSet GetDataset(object cutorder)
		{
			if (!CoreAPI.CheckLicenseWithErrorMessage("CAM2D")) return null;
			LinkListNode<Entity> node = ToEntity(cutorder);
			if (node == null || !(node.Data is EntityCutOrder)) return null;
			return CommandProcess2.CreateReportDataSet(node.Data as EntityCutOrder);
		}

		/// <summary>
		/// Invoke a user command or Lisp script
		/// </summary>
		/// <param name="command">The command</param>
		/// <param name="silent">True to not print any information about the command</param>
		public static void Command(string command, bool silent = false)
		{
			CoreAPI.InvokeUserCommand(command, silent);
		}

		/// <summary>
		/// Convert an entity into a region.
		/// The region represent the area that will be filled when the entity is drawn.
		/// </summary>
		public static Region2d ToRegion(object entity)
		{
			LinkListNode<Entity> e = ToEntity(entity);
			if (e == null) return null;
			return e.Data.ToRegion();
		}

		/// <summary>
		/// Create a new drawing
		/// </summary>
		public static void NewDrawing()
		{
			CommandNew.Apply();
		}

		/// <summary>
		/// Open a drawing
		/// </summary>
		public static void OpenDrawing(string filename)
		{
			CommandOpen.Apply(filename, false, false, true);
		}

		/// <summary>
		/// Insert the contents of a drawing into the current drawing
		/// </summary>
		/// <returns>A list of all new entities</returns>
		public static List<object> InsertDrawing(string filename)
		{
			List<object> newents = new List<object>();
			// Snapshot of the existing nodes. Anything not in it after the insert counts as new.
			Set<LinkListNode<Entity>> oldents = new Set<LinkListNode<Entity>>();
			CoreAPI.TraverseEntities((LinkListNode<Entity> e) => oldents.Add(e));
			// A fresh GUID is used as the insert name so repeated inserts of the same file do not
			// collide.
			if (!CoreAPI.InsertFile(filename, Guid.NewGuid().ToString(), new Point2d(0, 0), false, true, true))
			{
				return null;
			}
			CoreAPI.TraverseEntities((LinkListNode<Entity> e) =>
			{
				if (!oldents.Contains(e))
				{
					newents.Add(e);
				}
			});
			return newents;
		}

		/// <summary>
		/// Save the drawing or selected entities
		/// </summary>
		/// <param name="filename">Filename with extension determening the file format to use</param>
		/// <param name="entities">List of entities to save. If null the entire drawing is saved</param>
		public static void SaveDrawing(string filename, List<object> entities = null)
		{
			List<LinkListNode<Entity>> es = ToEntities(entities);
			IFileWriter writer = CoreAPI.FindFileWriterForFile(filename);
			if (writer == null)
			{
				throw new Exception("Unsuported file type: " + filename);
			}
			// FileMode.Create truncates an existing file. The file is opened only after a writer
			// is found, so an unsupported type leaves any existing file untouched.
			FileStream file = new FileStream(filename, FileMode.Create);

			Drawing dwg = CoreAPI.CurrentDrawing;
			try
			{
				// An empty or all-invalid entity list saves the whole drawing, the same as null.
				if (es == null || es.Count <= 0)
				{
					writer.WriteStream(file, dwg, dwg.ModelSpace.Data, null);
				}
				else
				{
					Set<LinkListNode<Entity>> set = new Set<LinkListNode<Entity>>(es);
					writer.WriteStream(file, dwg, dwg.ModelSpace.Data, set);
				}
			}
			finally
			{
				file.Close();
			}
		}

		/// <summary>
		/// Convert a sheet to permenent
		/// </summary>
		/// <param name="entity">Sheet to convert</param>
		/// <returns>The permenent sheet</returns>
		public static object LockSheet(object entity)
		{
			LinkListNode<Entity> e = ToEntity(entity);
			if (e == null) return null;
			if (!(e.Data is EntitySheet)) return null;
			// The locked sheet is added as a new entity; the original node is not removed here.
			EntitySheet sheet = CommandLockSheet.Lock(e.Data as EntitySheet, true);
			return CoreAPI.AddEntity(CoreAPI.CurrentDrawing, sheet);
		}

		/// <summary>
		/// Calculate the extents of an entity or all entities in the current drawing if no entity is supplied
		/// </summary>
		public static Extents2d Extents(object entity = null)
		{
			if (entity == null)
			{
				return DirectDrawUtil.ExtentsAll(false, false);
			}
			LinkListNode<Entity> e = ToEntity(entity);
			if (e == null) return null;
			return e.Data.Extents;
		}

		/// <summary>
		/// Calculate the combined extents of a list of entities
		/// </summary>
		public static Extents2d Extents(List<object> entities)
		{
			Extents2d e = new Extents2d();
			if (entities == null) return e;
			foreach (object obj in entities)
			{
				LinkListNode<Entity> node = ToEntity(obj);
				if (node != null) e.Append(node.Data.Extents);
			}
			return e;
		}

		/// <summary>
		/// Returns the tpye of entity
		/// </summary>
		public static string EntityType(object entity)
		{
			if (ToEntity(entity) == null) return "";
			// Returns an empty string for non-entities instead of throwing from GetVar.
			return GetVar(entity, "TYPE").ToString();
		}

		/// <summary>
		/// Returns true if the entity is a part
		/// </summary>
		public static bool IsPart(object entity)
		{
			LinkListNode<Entity> e = ToEntity(entity);
			return e != null && e.Data is EntityPart;
		}

		/// <summary>
		/// Returns true of the entity is a sheet
		/// </summary>
		public static bool IsSheet(object entity)
		{
			LinkListNode<Entity> e = ToEntity(entity);
			return e != null && e.Data is EntitySheet;
		}

		/// <summary>
		/// Returns true of the entity is a cutorder
		/// </summary>
		public static bool IsCutorder(object entity)
		{
			LinkListNode<Entity> e = ToEntity(entity);
			return e != null && e.Data is EntityCutOrder;
		}

		/// <summary>
		/// Get the color of an entity
		/// </summary>
		public static int GetColor(object entity)
		{
			LinkListNode<Entity> e = ToEntity(entity);
			if (e == null) return 0;
			return e.Data.Color;
		}

		/// <summary>
		/// Set the color of an entity
		/// </summary>
		public static void SetColor(object entity, int color)
		{
			LinkListNode<Entity> e = ToEntity(entity);
			if (e != null)
			{
				e.Data.Color = color;
			}
			else
			{
				// A non-entity argument, such as null, changes the drawing's current color
				// instead.
				CoreAPI.CurrentDrawing.Variables.CurrentColor = color;
			}
		}

		/// <summary>
		/// Add a part to the drawing
		/// </summary>
		public static List<object> CreatePart(Region2d region, string name, int quantity, string customer, DateTime date)
		{
			Material2 mat;
			Machine2 mac;
			if (!CamAPI.GetMatMac(out mat, out mac)) return null;

			// Returns null if the user cancels the material or machine selection.
			List<LinkListNode<Entity>> list = CreatePartForm.Apply(name, region, false, mac, quantity, true, customer, date, false, null, Quality.Medium, Quality.Medium, Quality.Medium, false, false, false);
			List<object> retval = new List<object>();
			foreach (LinkListNode<Entity> e in list)
			{
				retval.Add(e);
			}
			return retval;
		}

		/// <summary>
		/// Create a new sheet entity
		/// </summary>
		/// <param name="name">Name of the sheet</param>
		/// <param name="xsize">Size in X direction</param>
		/// <param name="ysize">Size in Y direction</param>
		/// <param name="collar">Empty collar</param>
		/// <returns>The new sheet</returns>
		public static object CreateSheet(string name, double xsize, double ysize, double collar = 0)
		{
			Material2 mat;
			Machine2 mac;
			if (!CamAPI.GetMatMac(out mat, out mac)) return null;

			// The sheet rectangle is anchored at the origin: (0,0) to (xsize, ysize).
			Extents2d ext = new Extents2d(0, 0, xsize, ysize);
			Region2d reg = new Region2d(new Poly2d[] { ext.ToPoly() });
			EntitySheet s = new EntitySheet(name, reg, collar);
			s.ShowText = CamAPI.SystemVariables.DefaultSheetUseText;
			s.TextHeight = CamAPI.SystemVariables.DefaultSheetTextHeight;
			return CoreAPI.AddEntity(CoreAPI.CurrentDrawing, s);
		}

		/// <summary>
		/// Returns the filename of the current drawing (no path)
		/// </summary>
		public static string CurrentDrawing()
		{
			return Path.GetFileName(CoreAPI.CurrentDrawing.FileName);
		}

		/// <summary>
		/// Create true shape contours from the cut order
		/// </summary>
		/// <param name="cutorder">The cutorder to process</param>
		/// <param name="filename">The filename with extension that determines the NC format to use</param>
		/// <param name="mode">Numerical values representing the different entity types that to process</param>
		/// <param name="createreport">True to create a report</param>
		/// <returns>The NC filename</returns>
		public static string Process(object cutorder, string filename, int mode = (2 | 4), bool createreport = false)
		{
			if (CoreAPI.TrialLicense)
			{
				MessageBox.Show(LTF.CantDoThisInTrialMode);
				return "";
			}
			if (!CoreAPI.CheckLicenseWithErrorMessage("CAM2D")) return "";

			EntityCutOrder sheet = ToEntity(cutorder)?.Data as EntityCutOrder;
			if (sheet == null) return "";
			Material2 mat;
			Machine2 mac;
			CamAPI.GetMatMac(out mat, out mac);
			ProcessResult procres;
			if (new ProcessForm2(mac, mat, sheet, null, null, true).RunPostProcessor(out procres, mode, filename))
			{
				if (cutorder != null)
				{
					sheet.NCFile = procres.GeneratedOutFile;
					if (createreport)
					{
						// The report sits beside the NC file: a .pdf when the machine asks for
						// PDF, otherwise a .doc.
						string reportfilename = Path.ChangeExtension(procres.GeneratedOutFile, "doc");
						if (mac.ReportCreatePDF)
							reportfilename = Path.ChangeExtension(procres.GeneratedOutFile, "pdf");
						CommandProcess2.RunReportNew(procres.SimNodes, sheet, reportfilename, procres.GeneratedOutFile, false);
					}
				}
				return procres.GeneratedOutFile;
			}
			return "";
		}

		/// <summary>
		/// Creat the true shapes for a part
		/// </summary>
		public static bool CreateToolpath(object part)
		{
			if (!CoreAPI.CheckLicenseWithErrorMessage("CAM2D")) return false;

			LinkListNode<Entity> e = ToEntity(part);
			if (e == null || !(e.Data is EntityPart)) return false;
			List<LinkListNode<Entity>> list = new List<LinkListNode<Entity>> { e };

			CommandContourCut cmd = new CommandContourCut();
			ContourCutForm form = new ContourCutForm(false);
			form.AutoForm_Load(null, null);
			form.SaveSettings();
			cmd.Init();
			return cmd.PerformAutoAlgorithm(form, list, null);
		}

		/// <summary>
		/// Create a cutorder
		/// </summary>
		/// <returns>A cut order</returns>
		public static object Cutorder(List<object> parts)
		{
			// On a failed license check this returns the boxed bool false, not null, so callers
			// must test the type.
			if (!CoreAPI.CheckLicenseWithErrorMessage("CAM2D")) return false;

			List<LinkListNode<Entity>> nodes = ToEntities(parts);
			Material2 mat;
			Machine2 mac;
			// Only called for its side effect of resolving the material and machine. The outputs
			// are not used afterwards.
			CamAPI.GetMatMacOrDefault(out mat, out mac);
			LinkListNode<Entity> node = CommandCutorder.CreateCutorder(nodes);
			if (node == null)
			{
				return null;
			}
			// Drops cached data so the new cut order is rebuilt on its next use.
			node.Data.Uncache();
			return node;
		}

		/// <summary>
		/// Returns a list of part entities from the cutorder
		/// </summary>
		public static List<object> CutorderParts(object cutorder)
		{
			if (!CoreAPI.CheckLicenseWithErrorMessage("CAM2D")) return null;

			if (cutorder == null) return null;
			LinkListNode<Entity> e = ToEntity(cutorder);
			if (e == null || !(e.Data is EntityCutOrder)) return null;
			EntityCutOrder c = e.Data as EntityCutOrder;
			List<object> list = new List<object>();
			foreach (CutOrderNode n in c.Nodes)
			{
				if (n.PartNode != null)
					list.Add(n.PartNode);
			}
			return list;
		}

		/// <summary>
		/// Returns the filename inside the supplied cutorder variable
		/// </summary>
		public static string CutorderNCFile(object cutorder)
		{
			if (!CoreAPI.CheckLicenseWithErrorMessage("CAM2D")) return null;

			if (cutorder == null) return null;
			LinkListNode<Entity> e = ToEntity(cutorder);
			if (e == null || !(e.Data is EntityCutOrder)) return null;
			return (e.Data as EntityCutOrder).NCFile;
		}

		/// <summary>
		/// Create an image using the enities
		/// </summary>
		/// <param name="width">Image width</param>
		public static Image Image(List<object> entities, int width, int height, int border = 3, Color? backcolor = null)
		{
			List<LinkListNode<Entity>> es = ToEntities(entities);
			Color bcol = (backcolor == null) ? Color.Transparent : ((Color)backcolor);
			List<Entity> list = new List<Entity>();
			// Throws on a null list, since ToEntities returns null for it.
			foreach (LinkListNode<Entity> e in es)
			{
				list.Add(e.Data);
			}
			ImageDumper2 dumper = new ImageDumper2();
			return dumper.CreateImage(list, width, height, border, bcol, true, true);
		}

		/// <summary>
		/// Make a snapshot of the entities as an image
		/// </summary>
		/// <param name="imgsize">Size of the largest image side</param>
		public static Image Image(List<object> entities, int imgsize, int border = 3, Color? backcolor = null)
		{
			List<LinkListNode<Entity>> es = ToEntities(entities);
			Color bcol = (backcolor == null) ? Color.Transparent : ((Color)backcolor);
			List<Entity> list = new List<Entity>();
			Extents2d ext = new Extents2d();
			foreach (LinkListNode<Entity> e in es)
			{
				ext.Append(e.Data.Extents);
				list.Add(e.Data);
			}
			// The aspect ratio comes from the combined extents. For example, 200 wide by 100 high
			// gives asp 2, so with imgsize 400 the image is 400x200. For 100 wide by 200 high, the
			// first height is 800, which exceeds the width, so height becomes 400 and width 200.
			double asp = ext.Width / ext.Height;

			int width = imgsize;
			int height = (int)(width / asp);
			if (height > width)
			{
				height = imgsize;
				width = (int)(height * asp);
			}
			// Clamp to at least one pixel. A very thin shape, or a zero or NaN aspect ratio, can
			// otherwise give a 0 width or height.
			width = Math.Max(1, width);
			height = Math.Max(1, height);
			ImageDumper2 dumper = new ImageDumper2();
			return dumper.CreateImage(list, width, height, border, bcol, true, true);
		}

		/// <summary>
		/// Create an image of an entity
		/// </summary>
		/// <param name="width">Image width</param>
		public static Image Image(object entity, int width, int height, int border = 3, Color? backcolor = null)
		{
			return Image(new List<object> { entity }, width, height, border, backcolor);
		}

		public static Image Image(object entity, int imgsize, int border = 3, Color? backcolor = null)
		{
			return Image(new List<object> { entity }, imgsize, border, backcolor);
		}

		/// <summary>
		/// Create an image of a part with true shapes
		/// </summary>
		/// <param name="part">The part node with true shapes</param>
		public static Image PartImage(object part, int imgsize)
		{
			LinkListNode<Entity> e = ToEntity(part); if (e == null) return null;
			EntityPart partent = e.Data as EntityPart;
			if (partent == null) return null;
			Material2 mat;
			Machine2 mac;
			CamAPI.GetMatMacOrDefault(out mat, out mac);
			List<Entity> list = new List<Entity>();
			ToolConfig oldconfig = new ToolConfig(partent.Tools);
			// Replaces the part's tools with a one-tool config (1, 0) using the machine's tool
			// direction. The old config is copied first so it can be restored after rendering.
			partent.Tools = ToolConfig.CreateFromTools(1, 0, mac.ToolDirection);
			List<PrepBase> oldops = new List<PrepBase>();
			foreach (PrepBase op in partent.Part.Operations)
			{
				oldops.Add(op);
			}
			// The part's tools and operations are swapped out for the snapshot and put back only
			// after CreateImage returns. If CreateImage throws, the part keeps the temporary
			// single-tool config and has no operations, because nothing restores them in a
			// finally.
			partent.Part.OperationsClear();
			list.Add(partent);
			Extents2d ext = partent.Extents;
			// Same sizing rule as Image(entities, imgsize): the longer side gets imgsize and the
			// other side follows the aspect ratio, each at least 1.
			double asp = ext.Width / ext.Height;

			int border = 1;
			int width = imgsize;
			int height = (int)(width / asp);
			if (height > width)
			{
				height = imgsize;
				width = (int)(height * asp);
			}
			width = Math.Max(1, width);
			height = Math.Max(1, height);
			
			ImageDumper2 dumper = new ImageDumper2();
			Image image = dumper.CreateImage(list, width, height, border, Color.White, true, true);
			partent.Tools = oldconfig;
			partent.Part.OperationsAddRange(oldops);
			return image;
		}

		/// <summary>
		/// Fill a report with data
		/// </summary>
		public static void Report(string template, DataSet ds, List<string> docs = null, bool attachdocs = false)
		{
			string reportname = Path.GetFileNameWithoutExtension(template);
			RunReport3.RunReportAPI(reportname, template, "", ds, docs, attachdocs);
		}

		/// <summary>
		/// Get parameters from a part
		/// </summary>
		public static PartInfo GetPartInfo(object part)
		{
			if (part == null) return null;
			LinkListNode<Entity> e = ToEntity(part);
			if (e == null || !(e.Data is EntityPart)) return null;
			Material2 matnotused;
			Machine2 mach;
			CamAPI.GetMatMacOrDefault(out matnotused, out mach);
			EntityPart ent = e.Data as EntityPart;
			// Area is converted from mm² to m² (×1e-6). Weight is area mm² × density × thickness
			// mm × 1e-9, which for a density in kg/m³ gives kg. For example, 1e6 mm² × 7850 × 2 mm
			// × 1e-9 = 15.7.
			return new PartInfo()
			{
				Part = part,
				PartDef = ent.Part.Part.guid,
				DBID = ent.Part.Part.DBID,
				Name = ent.Part.Part.Name,
				Customer = ent.Part.Part.Customer,
				Quantity = ent.Part.Part.Quantity,
				Contours = ent.Part.Part.Geometry.Count,
				Area = ent.Part.Part.Original.Area * 1e-6,
				Weight = ent.Part.Part.Original.Area * matnotused.Density * matnotused.Thickness * 1e-9,
				ToolDist = ent.Tools.Distance,
				Tools = ent.Tools.Mask,
				BasePoint = ent.ZeroPoint,
				User1 = ent.Part.Part.User1,
				User2 = ent.Part.Part.User2,
				User3 = ent.Part.Part.User3,
				User4 = ent.Part.Part.User4,
				User5 = ent.Part.Part.User5,
				Date = ent.Part.Part.Date,
				Filler = ent.Part.Part.Filler,
				Rot = (int)ent.Part.Part.Rot,
				Mirror = ent.Part.Part.Mirror,
				Priority = (int)ent.Part.Part.Priority,
				UseHoles = ent.Part.Part.UseHoles,
				CommonCut = ent.Part.Part.CommonCut
			};
		}

		/// <summary>
		/// Set parameters in a part
		/// </summary>
		public static bool SetPartInfo(PartInfo pinfo)
		{
			object part = pinfo.Part;
			if (part == null) return false;
			LinkListNode<Entity> e = ToEntity(part);
			if (e == null || !(e.Data is EntityPart)) return false;
			EntityPart ent = e.Data as EntityPart;
			PartDef p = ent.Part.Part;
			p.Name = pinfo.Name;
			p.Customer = pinfo.Customer;
			p.Quantity = pinfo.Quantity;
			// Rebuilds the tool config from the mask and distance while keeping the existing
			// direction.
			ent.Tools = new ToolConfig(pinfo.Tools, pinfo.ToolDist, ent.Tools.Dir);
			p.User1 = pinfo.User1;
			p.User2 = pinfo.User2;
			p.User3 = pinfo.User3;
			p.User4 = pinfo.User4;
			p.User5 = pinfo.User5;
			p.Date = pinfo.Date;
			p.Filler = pinfo.Filler;
			// The int values are cast unchecked, so out-of-range numbers become undefined enum
			// values.
			p.Rot = (RotSteps)pinfo.Rot;
			p.Mirror = pinfo.Mirror;
			p.Priority = (PriorityEnum)pinfo.Priority;
			p.UseHoles = pinfo.UseHoles;
			p.CommonCut = pinfo.CommonCut;
			return true;
		}
		
		/// <summary>
		/// Get sheet information
		/// </summary>
		public static SheetInfo GetSheetInfo(object sheet)
		{
			if (sheet == null) return null;
			LinkListNode<Entity> e = ToEntity(sheet);
			if (e == null || !(e.Data is EntitySheet)) return null;
			Material2 mat;
			Machine2 mach;
			CamAPI.GetMatMacOrDefault(out mat, out mach);
			EntitySheet s = e.Data as EntitySheet;
			return new SheetInfo()
			{
				Sheet = sheet,
				Name = s.Name,
				Quantity = s.Quantity,
				Area = s.Geometry.Area * 1e-6,
				Weight = s.Geometry.Area * mat.Density * mat.Thickness * 1e-9,
				Files = s.Files,
				SheetValue = s.GetSheetValue(mat, mach),
				CollarWidth = s.CollarWidth,
				Info = s.Info,
				Storage = s.Storage,
				Reference = s.Reference,
				TextBelow = s.TextBelow,
				TextHeight = s.TextHeight,
				ShowText = s.ShowText,
				UseClampZones = s.UseClampZones
			};
		}

		/// <summary>
		/// Set sheet information
		/// </summary>
		public static bool SetSheetInfo(SheetInfo info)
		{
			object sheet = info.Sheet;
			if (sheet == null) return false;
			LinkListNode<Entity> e = ToEntity(sheet);
			if (e == null || !(e.Data is EntitySheet)) return false;
			EntitySheet s = e.Data as EntitySheet;
			s.Name = info.Name;
			s.Info = info.Info;
			s.Reference = info.Reference;
			s.Storage = info.Storage;
			s.Files = info.Files;
			s.ShowText = info.ShowText;
			s.TextBelow = info.TextBelow;
			// Assigned directly, so clamp zones can be switched on or off.
			s.UseClampZones = info.UseClampZones;
			s.TextHeight = info.TextHeight;
			s.CollarWidth = info.CollarWidth;
			s.Quantity = info.Quantity;
			// A manual sheet value is applied only when automatic calculation is off; otherwise it
			// is ignored.
			if (!s.CalculateAutomatic)
				s.SetSheetValue(info.SheetValue);
			return true;
		}

		/// <summary>
		/// Returs a list of part entities that are located inside the supplied sheet entity
		/// </summary>
		public static List<object> GetPartsInsideSheet(object sheet)
		{
			LinkListNode<Entity> e = ToEntity(sheet);
			if (e == null || !(e.Data is EntitySheet)) return null;
			EntitySheet s = e.Data as EntitySheet;
			List<object> parts = new List<object>();
			// The sheet extents are computed once and shared for every part test.
			Pair<EntitySheet,Extents2d> pair = new Pair<EntitySheet, Extents2d>(s, s.Extents);
			CoreAPI.TraverseEntities((LinkListNode<Entity> ient) =>
				{
					EntityPart part = ient.Data as EntityPart;
					if (part != null && CamAPI.IsPartInsideSheet(part, pair))
					{
						parts.Add(ient);
					}
				});
			return parts;
		}

		/// <summary>
		/// Create an interface to control the autonest
		/// </summary>
		/// <returns>An interface to control the autonest</returns>
		public static object NestCreate(double partdist = -1)
		{
			if (!CoreAPI.CheckLicenseWithErrorMessage("AUTONEST"))
			{
				return null;
			}
			return new LISPMelbelia(partdist);
		}

		/// <summary>
		/// Change a setting in the autonest
		/// </summary>
		public static bool NestSet(object nest, string key, object value)
		{
			LISPMelbelia o = nest as LISPMelbelia;
			// Throws on any object that is not a nest, unlike the other Nest methods, which return
			// false.
			return o.Set(key, value);
		}

		/// <summary>
		/// Add a part to the autonest
		/// </summary>
		public static bool NestAddPart(object nest, object part) 
		{
			LISPMelbelia opt = nest as LISPMelbelia;
			if (opt == null) return false;
			LinkListNode<Entity> e = ToEntity(part);
			if (e == null) return false;
			EntityPart p = e.Data as EntityPart;
			if (p == null) return false;
			PartDef def = p.Part.Part;
			if (opt.AddPart(e, def.Quantity, def.Filler, def.Rot, def.Mirror, def.Priority, def.UseHoles))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Add an entity to the autonest
		/// </summary>
		public static bool NestAddEntity(object nest, object entity, int quantity, int filler = 0, int rot = 0, bool flip = false, int prio = (int)PriorityEnum.None, bool useholes = true)
		{
			LISPMelbelia opt = nest as LISPMelbelia;
			if (opt == null) return false;
			LinkListNode<Entity> e = ToEntity(entity);
			if (e == null) return false;
			if (opt.AddPart(e, quantity, filler, (RotSteps)rot, flip, (PriorityEnum)prio, useholes))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Add a sheet to the autonest
		/// </summary>
		public static bool NestAddSheet(object nest, object sheet)
		{
			LISPMelbelia opt = nest as LISPMelbelia;
			if (opt == null) return false;
			LinkListNode<Entity> e = ToEntity(sheet);
			if (e == null) return false;
			if (!(e.Data is EntitySheet)) return false;
			if (opt.AddSheet(e))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Run the autonest algorithm
		/// </summary>
		/// <param name="nest">Autonest object</param>
		/// <param name="time">Time to run</param>
		/// <returns>The parts that were succefully nested</returns>
		public static List<object> NestRun(object nest, double time)
		{
			LISPMelbelia opt = nest as LISPMelbelia;
			if (opt == null) return null;
			// Results grouped per sheet are flattened into a single list.
			List<List<object>> objects = opt.Run(time, 0);
			if (objects == null) return null;
			List<object> retval = new List<object>();
			foreach (List<object> l in objects)
			{
				retval.AddRange(l);
			}
			return retval;
		}

		/// <summary>
		/// Open the autonest linx dialog with predefined parts and sheets
		/// </summary>
		/// <param name="parts">Parts to open</param>
		/// <param name="sheets">Sheets to open</param>
		public static void NestOpen(List<object> parts, List<object> sheets)
		{
			if (!CoreAPI.CheckLicenseWithErrorMessage("AUTONEST"))
			{
				return;
			}
			List<LinkListNode<Entity>> es = ToEntities(sheets);
			List<LinkListNode<Entity>> sheetnodes = new List<LinkListNode<Entity>>();
			List<LinkListNode<Entity>> othernodes = new List<LinkListNode<Entity>>();
			// Non-sheet items passed as sheets go on to the dialog as other entities. A null
			// sheets list throws here.
			foreach (LinkListNode<Entity> e in es)
			{
				if (e.Data is EntitySheet) sheetnodes.Add(e);
				else othernodes.Add(e);
			}
			CommandMelbelia.Apply(ToEntities(parts), sheetnodes, othernodes, false, false, true);
		}
	}
}
