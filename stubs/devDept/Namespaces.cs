// Stand-in for devDept Eyeshot: namespaces the program imports (Bev5xV2 files, mostly
// Bev5xViewport.cs, PickFixture.cs, B3D5XV2Form.4/6.cs, SelectFaces.2.cs) from which it calls
// nothing; each holds one empty type so that the imports resolve.
namespace devDept.Bend { public class BendNamespace { } }
namespace devDept.CommandLine { public class CommandLineNamespace { } }
namespace devDept.CustomRIA.Json { public class JsonNamespace { } }
namespace devDept.NurbsGeometry { public class NurbsGeometryNamespace { } }
namespace devDept.Eyeshot.Collections { public class CollectionsNamespace { } }
namespace devDept.Eyeshot.Commands { public class CommandsNamespace { } }
namespace devDept.Eyeshot.Control.Menus { public class MenusNamespace { } }
namespace devDept.Eyeshot.Entities.Services { public class ServicesNamespace { } }
namespace devDept.Eyeshot.Geometry { public class GeometryNamespace { } }
namespace devDept.Eyeshot.Graph { public class GraphNamespace { } }
namespace devDept.Eyeshot.Graphics { public class GraphicsNamespace { } }
namespace devDept.Eyeshot.Headers { public class HeadersNamespace { } }
namespace devDept.Eyeshot.Labels { public class LabelsNamespace { } }
namespace devDept.Eyeshot.Nodes { public class NodesNamespace { } }
namespace devDept.Eyeshot.Nondisplay { public class NondisplayNamespace { } }
namespace devDept.Eyeshot.Nurbs { public class NurbsNamespace { } }
namespace devDept.Eyeshot.Rendering { public class RenderingNamespace { } }
namespace devDept.Eyeshot.Rendering.RenderAttributes { public class RenderAttributesNamespace { } }
namespace devDept.Eyeshot.Scripting { public class ScriptingNamespace { } }
namespace devDept.Eyeshot.Scripting.Api { public class ScriptingApiNamespace { } }
