// Stand-in for the AForge.NET imaging library: the program imports its namespaces
// (DALVEREX/DORROTRA/Controls.cs, Fenlatra/Nest/FenlatraRectNest.cs) but calls nothing from
// them; each holds one empty type so that the imports resolve.
namespace AForge { public class AForgeNamespace { } }
namespace AForge.Imaging { public class ImagingNamespace { } }
