/*
 * Reads a mesh file back into Eyeshot Mesh entities. The file starts with a 9-byte ASCII header
 * stored uncompressed, followed by a Deflate-compressed body holding a version number, a mesh
 * count, one record per mesh and a closing length-prefixed string. Load(string) opens the file,
 * Load(Stream) checks the header and unwraps the compression, and Load(BinaryReader) checks the
 * version and the trailer. LoadMeshes, LoadMesh, LoadVertices, LoadTriangles and LoadCommonData
 * then each consume their part of the stream in exactly the order the saving code wrote it. No
 * field is tagged or seekable, so any change to the read order must be mirrored in SaveMeshModel.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Drawing;
using System.IO;
using System.IO.Compression;

namespace Cam2d2.Sim3d2
{
    public class LoadMeshModel
    {
        /// <summary>
        /// The file is opened outside the try block in the Stream overload, so a missing or locked
        /// file throws to the caller instead of showing a message box. The FileStream is closed
        /// once the result is returned.
        /// </summary>
        public static List<Entity> Load(string fname)
        {
            using (System.IO.FileStream fs = System.IO.File.OpenRead(fname))
            {
                return Load(fs);
            }
        }

        #region - Legacy objects -

        /// <summary>
        /// Reports every failure in a message box and returns a list instead of throwing. The
        /// meshes variable is only replaced when Load(br) completes, so any exception during
        /// parsing discards the meshes already read and returns the empty list created at the
        /// start. Such exceptions include a trailer mismatch and a truncated body.
        /// </summary>
        private static List<Entity> Load(System.IO.Stream s)
        {
            List<Entity> meshes = new List<Entity>();
            try
            {
                // Header verification
                byte[] sentence = new byte[9];
                // The header sits ahead of the compressed data, so it is read straight from the
                // raw stream. The nine bytes are decoded as ASCII and must equal the expected text
                // exactly.
                s.Read(sentence, 0, 9);
                if (System.Text.Encoding.ASCII.GetString(sentence) != global::ad.ajm.jez())
                {
                    MessageBox.Show(global::ad.ajm.jfa());
                    return meshes;
                }

                // Everything after the header is Deflate-compressed. Disposing this DeflateStream
                // also disposes the underlying stream, because it is created without leaveOpen.
                using (System.IO.Compression.DeflateStream ds = new System.IO.Compression.DeflateStream(s, System.IO.Compression.CompressionMode.Decompress))
                {

                    System.IO.BinaryReader br = new System.IO.BinaryReader(ds);
                    meshes = Load(br);
                    br.Close();
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return meshes;
        }

        private static List<Entity> Load(System.IO.BinaryReader br)
        {
            List<Entity> meshes = new List<Entity>();
            // The version is the first compressed value. Only numbers greater than CurrentVersion
            // are refused, and a refusal shows a message and returns an empty list without reading
            // further.
            int version = br.ReadInt32();

            if (version > CurrentVersion)
            {
                MessageBox.Show(global::ad.ajm.jfb());
                return meshes;
            }

            meshes = LoadMeshes(br);

            // The trailer is a length-prefixed string, matching BinaryWriter.Write(string) in the
            // saver. A mismatch means the body was misread or cut short, and the exception thrown
            // here is caught in Load(Stream).
            string trailer = br.ReadString();
            if (trailer != global::ad.ajm.jfc())
                throw new System.Exception(global::ad.ajm.jfd());

            return meshes;
        }

        private static List<Entity> LoadMeshes(System.IO.BinaryReader br)
        {
            List<Entity> meshes = new List<Entity>();

            // The count is used as written. A count of zero yields an empty list, and a count
            // larger than the data ends in an EndOfStreamException.
            int count = br.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                meshes.Add(LoadMesh(br, CurrentVersion));
            }
            return meshes;
        }
        /// <summary>
        /// A mesh record is laid out as nature, edge style, vertex block, triangle block, then the
        /// common entity data. Nature and edge style are stored as 32-bit ints, but only the low
        /// byte is kept before the enum cast.
        /// </summary>
        private static Entity LoadMesh(System.IO.BinaryReader br, int version)
        {
            byte natureTemp = (byte)br.ReadInt32();
            Mesh.edgeStyleType edgeStyle = (Mesh.edgeStyleType)(byte)br.ReadInt32();

            List<Point3D> verts = LoadVertices(br, version);
            List<IndexTriangle> tris = LoadTriangles(br, version);

            // The mesh is built only after both blocks are read, because the common data that
            // follows them is applied to this finished mesh.
            var mesh = new Mesh((Mesh.natureType)natureTemp, edgeStyle)
            {
                Triangles = tris.ToArray(),
                Vertices = verts.ToArray()
            };

            LoadCommonData(mesh, br, version);

            return mesh;
        }
        /// <summary>
        /// Each triangle record starts with three vertex indices and its own nature tag, followed
        /// by extra fields chosen by that tag. Record sizes in bytes are: Plain 16, PlainColor 19,
        /// RichMaterial, SmoothPlain and SmoothShrink 28, SmoothPlainColor 31, and
        /// SmoothRichMaterial 40. For example, a SmoothPlainColor record is 12 index bytes, 4 tag
        /// bytes, the R, G and B bytes, then N1 to N3 for 12 more bytes.
        /// </summary>
        private static List<IndexTriangle> LoadTriangles(System.IO.BinaryReader br, int version)
        {
            List<IndexTriangle> triangles = new List<IndexTriangle>();

            int count = br.ReadInt32();

            for (int j = 0; j < count; j++)
            {
                var v1 = br.ReadInt32();
                var v2 = br.ReadInt32();
                var v3 = br.ReadInt32();
                // The per-triangle tag, not the mesh nature, decides how many extra bytes follow.
                // The saver writes the mesh nature into every triangle, so within a saved mesh the
                // two agree.
                var triNatureTemp = (Mesh.natureType)(byte)br.ReadInt32();

                switch (triNatureTemp)
                {
                    case Mesh.natureType.PlainColor:

                        var colorTriangle = new ColorTriangle
                        {
                            V1 = v1,
                            V2 = v2,
                            V3 = v3,
                            R = br.ReadByte(),
                            G = br.ReadByte(),
                            B = br.ReadByte()
                        };
                        triangles.Add(colorTriangle);

                        break;
                    case Mesh.natureType.RichMaterial:

                        var richTriangle = new RichTriangle
                        {
                            V1 = v1,
                            V2 = v2,
                            V3 = v3,
                            T1 = br.ReadInt32(),
                            T2 = br.ReadInt32(),
                            T3 = br.ReadInt32()
                        };
                        triangles.Add(richTriangle);

                        break;

                    case Mesh.natureType.SmoothPlain:
                    case Mesh.natureType.SmoothShrink:

                        var smoothTriangle = new SmoothTriangle
                        {
                            V1 = v1,
                            V2 = v2,
                            V3 = v3,
                            N1 = br.ReadInt32(),
                            N2 = br.ReadInt32(),
                            N3 = br.ReadInt32()
                        };
                        triangles.Add(smoothTriangle);

                        break;

                    case Mesh.natureType.SmoothPlainColor:
                        var colorSmoothTriangle = new ColorSmoothTriangle
                        {
                            V1 = v1,
                            V2 = v2,
                            V3 = v3,
                            R = br.ReadByte(),
                            G = br.ReadByte(),
                            B = br.ReadByte(),
                            N1 = br.ReadInt32(),
                            N2 = br.ReadInt32(),
                            N3 = br.ReadInt32()
                        };
                        triangles.Add(colorSmoothTriangle);

                        break;

                    case Mesh.natureType.SmoothRichMaterial:
                        var richSmoothTriangle = new RichSmoothTriangle
                        {
                            V1 = v1,
                            V2 = v2,
                            V3 = v3,
                            T1 = br.ReadInt32(),
                            T2 = br.ReadInt32(),
                            T3 = br.ReadInt32(),
                            N1 = br.ReadInt32(),
                            N2 = br.ReadInt32(),
                            N3 = br.ReadInt32()
                        };
                        triangles.Add(richSmoothTriangle);

                        break;

                    case Mesh.natureType.Plain:
                        var triangle = new IndexTriangle
                        {
                            V1 = v1,
                            V2 = v2,
                            V3 = v3
                        };
                        triangles.Add(triangle);

                        break;

                    default:
                        break;
                }

            }
            return triangles;
        }
        private static List<Point3D> LoadVertices(System.IO.BinaryReader br, int version)
        {
            // Vertices are stored as a count followed by 12 bytes per point.
            int countV = br.ReadInt32();

            List<Point3D> verts = new List<Point3D>();
            for (int j = 0; j < countV; j++)
                verts.Add(LoadPoint3D(br));

            return verts;
        }

        /// <summary>
        /// Reads three 32-bit floats in X, Y, Z order and widens them to double, so coordinates
        /// come back with single precision. For example, 0.1 returns as about 0.100000001.
        /// </summary>
        public static Point3D LoadPoint3D(System.IO.BinaryReader br)
        {
            Point3D p = new Point3D();
            p.X = br.ReadSingle();
            p.Y = br.ReadSingle();
            p.Z = br.ReadSingle();

            return p;
        }


        /// <summary>
        /// Reads the tail of each mesh record in the order SaveCommonData writes it. That order is
        /// three ints for the colour, line-weight and line-type methods (low byte kept), four
        /// colour bytes, a float line weight and a one-byte visibility flag.
        /// </summary>
        private static void LoadCommonData(Entity e, System.IO.BinaryReader br, int version)
        {
            e.ColorMethod = (devDept.Eyeshot.Entities.colorMethodType)(byte)br.ReadInt32();

            e.LineWeightMethod = (devDept.Eyeshot.Entities.colorMethodType)(byte)br.ReadInt32();

            e.LineTypeMethod = (devDept.Eyeshot.Entities.colorMethodType)(byte)br.ReadInt32();

            e.Color = LoadColor(br);
            e.LineWeight = br.ReadSingle();

            e.Visible = br.ReadBoolean();
        }

        private static Color LoadColor(System.IO.BinaryReader br)
        {
            // C# evaluates arguments left to right, so the four bytes are taken as A, R, G, B,
            // which is the order SaveColor writes them.
            return Color.FromArgb(br.ReadByte(), br.ReadByte(), br.ReadByte(), br.ReadByte());
        }

        #endregion

        /// <summary>
        /// This is the highest file version the reader accepts. SaveMeshModel writes its own
        /// CurrentVersion, so raising that value without raising this one makes newly saved files
        /// fail the check in Load(BinaryReader).
        /// </summary>
        public static int CurrentVersion = 3032;
    }
}
