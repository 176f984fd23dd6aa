/*
 * Builds a registry of parametric shape classes grouped by category once the system starts. Load
 * only subscribes the startup handler, so it has to run before the startup event fires, and each
 * call adds another subscription. The handler scans every type of every loaded module assembly and
 * keeps subclasses of ParametricShape that carry a ParametricIDAttribute. It files each one in
 * AvailableShapes under that attribute's Category, then sorts each category list by Name. The two
 * directory properties build folder paths under the data and resource roots and create the folder
 * when it is missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DALVEREX.DORROTRA;

namespace DORROTRA.ParamShape
{
    class ModuleBoot
    {
        /// <summary>
        /// Maps a category to its shape types; stays empty until the startup handler has run.
        /// </summary>
        public static Dictionary<string, List<Type>> AvailableShapes = new Dictionary<string, List<Type>>();

        /// <summary>
        /// Folder name shared by both directory properties.
        /// </summary>
        static string parashape = "parameter_shapes";


        public static void Load()
        {
            SystemEvents.OnSystemStartup += SystemEvents_OnSystemStartup;
        }


        public static string ShapeParameterDirectory
        {
            get
            {
                // The trailing separator lets callers append a file name directly.
                var path = CoreAPI.PathData + parashape + Path.DirectorySeparatorChar;
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;

            }
        }

        public static string ShapeImageDirectory
        {
            get
            {
                var path = CoreAPI.PathRes + parashape + "\\";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                return path;

            }
        }


        private static void SystemEvents_OnSystemStartup(object sender, EventArgs e)
        {
            // 1. collect all parametric shapes

            var typeparam = typeof(ParametricShape);

            foreach (var ass in CoreAPI.LoadedModules)
            {
                // lookfor param shapes in DLL    
                var types = ass.GetTypes();
                foreach (var type in types)
                {
                    if (type.IsSubclassOf(typeparam))
                    {
                        foreach (var obj in type.GetCustomAttributes(false))
                        {
                            if (obj is ParametricIDAttribute attr)
                            {
                                List<Type> lst;
                                // The first type seen for a category creates that category's list.
                                if (AvailableShapes.ContainsKey(attr.Category))
                                    lst = AvailableShapes[attr.Category];
                                else
                                {
                                    lst = new List<Type>();
                                    AvailableShapes[attr.Category] = lst;
                                }

                                lst.Add(type);
                            }
                        }
                    }
                }
            }

            var attidtype = typeof(ParametricIDAttribute);
            foreach (var lst in AvailableShapes.Values)
            {
                lst.Sort((a, b) =>
                {
                    var idA = a.GetCustomAttributes(attidtype, false)[0] as ParametricIDAttribute;
                    var idB = b.GetCustomAttributes(attidtype, false)[0] as ParametricIDAttribute;

                    // Negating the comparison sorts in descending order, so names 001, 002 and 003
                    // - Super ellipse come out as 003 - Super ellipse, 002, 001.
                    return -idA.Name.CompareTo(idB.Name);

                });
            }

        }

    }
}
