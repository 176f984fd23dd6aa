/*
 * Writes Eyeshot Mesh entities to a file in the layout LoadMeshModel reads. That layout is a
 * 9-byte ASCII header written uncompressed, then a Deflate stream containing the version, a mesh
 * count, one record per mesh and a length-prefixed trailer string. There are two entry points: one
 * takes a list of meshes, the other takes a Model whose Mesh entities are collected in order, and
 * both produce the same layout. Each SaveX method writes its fields in a fixed order that the
 * matching LoadX method reads back, so both sides must change together.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Text;
using System.IO;
using System.Drawing;
using System.IO.Compression;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Control;
using devDept.Eyeshot;
using System.Linq;

namespace Cam2d2.Sim3d2
{
    internal class SaveMeshModel
    {
        /// <summary>
        /// FileMode.Create replaces any existing file of that name. The file is closed only after
        /// the compressed body is complete, because the FileStream's using block encloses the whole
        /// save.
        /// </summary>
        public static void Save(string fname, List<Mesh> meshes)
        {
            using (System.IO.FileStream fs = new System.IO.FileStream(fname, FileMode.Create))
            {
                Save(meshes, fs);
            }
        }
                     
        private static void Save(List<Mesh> meshes, System.IO.Stream s)
        {
            // Header
            s.Write(System.Text.Encoding.ASCII.GetBytes(global::ad.ajm.jez()), 0, 9);

            // leaveOpen is true, so the FileStream stays owned by the caller's using block.
            // Leaving this using block disposes the DeflateStream, which writes the final
            // compressed block before the file is closed.
            using (System.IO.Compression.DeflateStream ds = new System.IO.Compression.DeflateStream(s, System.IO.Compression.CompressionMode.Compress, true))
            {
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ds);
                Save(meshes, bw);
            }
        }
                           
        private static void Save(List<Mesh> meshes, System.IO.BinaryWriter bw)
        {
            // The order here is version, mesh count, meshes, trailer, which is the same sequence
            // Load(BinaryReader) reads.
            bw.Write(CurrentVersion);

            bw.Write(meshes.Count);

            foreach (var mesh in meshes)
                SaveMesh(mesh, bw);

            bw.Write(global::ad.ajm.jfc()); // trailer
        }
                   
        public static void Save(string fname, Model vp)
        {
            using (System.IO.FileStream fs = new System.IO.FileStream(fname, FileMode.Create))
            {
                Save(vp, fs);
            }
        }

        /// <summary>
        /// Uses the same header and compression handling as the list overload, so files from either
        /// entry point load the same way.
        /// </summary>
        private static void Save(Model vp, System.IO.Stream s)
        {
            // Header
            s.Write(System.Text.Encoding.ASCII.GetBytes(global::ad.ajm.jez()), 0, 9);

            using (System.IO.Compression.DeflateStream ds = new System.IO.Compression.DeflateStream(s, System.IO.Compression.CompressionMode.Compress, true))
            {
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ds);
                Save(vp, bw);
            }
        }

        private static void Save(Model vp, System.IO.BinaryWriter bw)
        {
            bw.Write(CurrentVersion);

            SaveMeshes(vp, bw);

            bw.Write(global::ad.ajm.jfc()); // trailer
        }

        /// <summary>
        /// Writes four single bytes in A, R, G, B order, and LoadColor reads them back in that
        /// order.
        /// </summary>
        private static void SaveColor(Color c, System.IO.BinaryWriter bw)
        {
            bw.Write(c.A);
            bw.Write(c.R);
            bw.Write(c.G);
            bw.Write(c.B);
        }
     

        #region - OBJECTS -

        /// <summary>
        /// Only entities that are Mesh instances are kept, in the order they appear in Entities.
        /// Other entity types are skipped and not counted, so the count written matches the records
        /// that follow; an empty model writes a count of zero.
        /// </summary>
        private static void SaveMeshes(Model vp, System.IO.BinaryWriter bw)
        {
            List<Mesh> meshes = new List<Mesh>();

            foreach(var e in vp.Entities)
                if (e is Mesh)                
                    meshes.Add(e as Mesh);
                        
            bw.Write(meshes.Count);
            foreach (var mesh in meshes)            
                SaveMesh(mesh, bw);
        }

        /// <summary>
        /// Coordinates are narrowed from double to float at 12 bytes per point, so precision beyond
        /// a single float is lost.
        /// </summary>
        public static void SavePoint3D(Point3D pt, System.IO.BinaryWriter bw)
        {
            bw.Write((float)pt.X);
            bw.Write((float)pt.Y);
            bw.Write((float)pt.Z);
        }
     
        /// <summary>
        /// The order of fields must match LoadCommonData, which reads three ints, four colour
        /// bytes, a float line weight and a one-byte Visible flag.
        /// </summary>
        private static void SaveCommonData(Entity entity, System.IO.BinaryWriter bw)
        {
            bw.Write((int)entity.ColorMethod);
            bw.Write((int)entity.LineWeightMethod);
            bw.Write((int)entity.LineTypeMethod);
            SaveColor(entity.Color, bw);
            bw.Write(entity.LineWeight);            
            bw.Write(entity.Visible);
        }             
     
        private static void SaveVertices(Point3D[] vertices, System.IO.BinaryWriter bw)
        {
            bw.Write(vertices.Length);
            foreach (Point3D pt in vertices)
                SavePoint3D(pt, bw);
        }

        /// <summary>
        /// The mesh nature is written once here and then again into every triangle record by
        /// SaveTriangles.
        /// </summary>
        private static void SaveMesh(Mesh mesh, System.IO.BinaryWriter bw)
        {
             bw.Write((int)mesh.MeshNature);
             bw.Write((int)mesh.EdgeStyle);             
            
            SaveVertices(mesh.Vertices, bw);
            SaveTriangles(mesh.Triangles, mesh.MeshNature, bw);

            SaveCommonData(mesh, bw);
        }

        /// <summary>
        /// Every triangle's tag is the mesh nature rather than anything stored on the triangle. The
        /// extra fields come from casting each triangle to the type that nature implies. For
        /// example, in a RichMaterial mesh each record is V1, V2, V3, the tag, then T1 to T3, 28
        /// bytes in all.
        /// </summary>
        private static void SaveTriangles(IndexTriangle[] triangles, Mesh.natureType nature, System.IO.BinaryWriter bw)
        {
            bw.Write(triangles.Length);
            foreach (IndexTriangle tri in triangles)
            {
                bw.Write(tri.V1);
                bw.Write(tri.V2);
                bw.Write(tri.V3);
                bw.Write((int)nature);

                switch (nature)
                {
                    case Mesh.natureType.PlainColor:
                        var colorTriangle = tri as ColorTriangle;
                        bw.Write(colorTriangle.R);
                        bw.Write(colorTriangle.G);
                        bw.Write(colorTriangle.B);
                        break;

                    case Mesh.natureType.RichMaterial:
                        var richTriangle = tri as RichTriangle;
                        bw.Write(richTriangle.T1);
                        bw.Write(richTriangle.T2);
                        bw.Write(richTriangle.T3);
                        break;

                    case Mesh.natureType.SmoothPlain:
                    case Mesh.natureType.SmoothShrink:
                        var smoothTriangle = tri as SmoothTriangle;
                        bw.Write(smoothTriangle.N1);
                        bw.Write(smoothTriangle.N2);
                        bw.Write(smoothTriangle.N3);
                        break;

                    case Mesh.natureType.SmoothPlainColor:
                        var colorSmoothTriangle = tri as ColorSmoothTriangle;
                        bw.Write(colorSmoothTriangle.R);
                        bw.Write(colorSmoothTriangle.G);
                        bw.Write(colorSmoothTriangle.B);
                        bw.Write(colorSmoothTriangle.N1);
                        bw.Write(colorSmoothTriangle.N2);
                        bw.Write(colorSmoothTriangle.N3);
                        break;

                    case Mesh.natureType.SmoothRichMaterial:
                        var richSmoothTriangle = tri as RichSmoothTriangle;
                        bw.Write(richSmoothTriangle.T1);
                        bw.Write(richSmoothTriangle.T2);
                        bw.Write(richSmoothTriangle.T3);
                        bw.Write(richSmoothTriangle.N1);
                        bw.Write(richSmoothTriangle.N2);
                        bw.Write(richSmoothTriangle.N3);
                        break;

                    // Plain records end after their four ints, 16 bytes in all.
                    case Mesh.natureType.Plain:
                    default: break;
                }
            }
        }                         
        #endregion

        /// <summary>
        /// This value is written as the first value of every compressed body. LoadMeshModel refuses
        /// files whose number exceeds its own CurrentVersion.
        /// </summary>
        public static int CurrentVersion = 3032;
    }
}
