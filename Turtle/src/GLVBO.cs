/*
 * Accumulates 2D vertices and triangle indices in CPU-side lists and uploads them to two OpenGL
 * buffers for drawing. AddVertex and AddTriangle only append and mark the data as changed; the
 * next Draw compiles by deleting any earlier buffers, generating new ones and copying the full
 * lists, then draws the indexed primitives. The public bounds track the extent of every added
 * vertex. Buffer deletion runs on the first open form's thread through Invoke, and both Dispose
 * and the finalizer use that path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

namespace Turtle
{
    /// <summary>
    /// Internal class that holds info about vertex buffer objects (VBO) used by the graph renderer.
    /// </summary>
    public class GLVBO : IDisposable
    {
        private Int32 vertexBufferID;	// vertex coordinates
        private Int32 indexBufferID;	// vertex indices
        /// <summary>
        /// Number of indices to draw, grown by three per triangle, not the number of vertices.
        /// </summary>
        private int coordCount;
        public float XMin;
        public float YMin;
        public float XMax;
        public float YMax;
        private PrimitiveType drawType;
        /// <summary>
        /// Interleaved x,y pairs, so vertex n sits at positions 2n and 2n+1.
        /// </summary>
        private List<float> incrementalVertices;
        private List<uint> incrementalIndices;
        /// <summary>
        /// Set by every append so that Draw knows to re-upload before drawing.
        /// </summary>
        private bool incrementalNeedCompile;
        /// <summary>
        /// Create and initialize a new VBO object.
        /// </summary>
        /// <returns>GL handle to the VBO</returns>
        public int MakeBuffer()
        {
            int[] vbo = new int[1];
            GL.GenBuffers(1, vbo);
            return vbo[0];
        }

        public GLVBO()
        {
            coordCount = 0;
            vertexBufferID = 0;
            indexBufferID = 0;
            incrementalIndices = new List<uint>();
            incrementalVertices = new List<float>();
            // Starting at the extreme opposite values lets the first added vertex set all four
            // bounds.
            XMin = float.MaxValue;
            YMin = float.MaxValue;
            XMax = float.MinValue;
            YMax = float.MinValue;
        }

        public uint AddVertex(double x, double y)
        {
            incrementalNeedCompile = true;
            // The new vertex's index is the count before adding; with two vertices stored (four
            // floats) the call returns 2.
            int vertexCount = incrementalVertices.Count / 2;
            float vx = (float)x;
            float vy = (float)y;
            incrementalVertices.Add(vx);
            incrementalVertices.Add(vy);
            XMin = Math.Min(vx, XMin);
            XMax = Math.Max(vx, XMax);
            YMin = Math.Min(vy, YMin);
            YMax = Math.Max(vy, YMax);
            return (uint)vertexCount;
        }

        public void AddTriangle(uint v0, uint v1, uint v2)
        {
            // Any call switches the draw mode to triangles, which Draw passes to DrawElements.
            drawType = PrimitiveType.Triangles;
            incrementalNeedCompile = true;
            incrementalIndices.Add(v0);
            incrementalIndices.Add(v1);
            incrementalIndices.Add(v2);
            coordCount += 3;
        }

        /// <summary>
        /// Release VBO resources
        /// Releasing VBOs requires that the active context be set correctly before they can properly release.
        /// Otherwise, the application might crash.
        /// </summary>
        private void ReleaseBuffers()
        {
            // With no open form there is no thread to invoke on, so nothing is deleted and the
            // stored IDs stay as they are.
            if (Application.OpenForms.Count <= 0) return;
            Form window = Application.OpenForms[0]; //get the window control
            // The lambda ignores its argument; it exists only to match the Invoke call that passes
            // 0.
            Action<int> rel = bufid =>
            {
                // An ID of zero means no buffer has been generated yet, so deletion is skipped.
                if (indexBufferID > 0) GL.DeleteBuffer(indexBufferID);
                if (vertexBufferID > 0) GL.DeleteBuffer(vertexBufferID);
                indexBufferID = 0;
                vertexBufferID = 0;
            };

            // GL deletion is marshalled onto the form's thread, where the render context is
            // expected to be current.
            if (window.InvokeRequired)
                window.Invoke(rel, 0);
            else
                rel(0);
        }

        public void Draw(bool texture = false)
        {
            // Re-uploading happens lazily here, so many appends cost one upload at the next draw.
            if (incrementalNeedCompile) Compile();
            GL.BindBuffer(BufferTarget.ArrayBuffer, vertexBufferID);
            GL.EnableClientState(ArrayCap.VertexArray);
            GL.VertexPointer(2, VertexPointerType.Float, 0, 0);
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, indexBufferID);
            // The final offset of zero reads indices from the start of the bound element buffer.
            GL.DrawElements(drawType, coordCount, DrawElementsType.UnsignedInt, System.IntPtr.Zero);
            GL.DisableClientState(ArrayCap.VertexArray);
            GL.DisableClientState(ArrayCap.TextureCoordArray);
            // Unbinding both targets keeps later GL calls from using these buffers by accident.
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);

        }

        /// <summary>
        /// Compile incremental buffer into VBO
        /// </summary>
        private void Compile()
        {
            // Old buffers are deleted first because each compile allocates fresh IDs.
            ReleaseBuffers();
            indexBufferID = MakeBuffer();
            vertexBufferID = MakeBuffer();
            float[] vertexArray = incrementalVertices.ToArray();
            uint[] indexArray = incrementalIndices.ToArray();
            GL.BindBuffer(BufferTarget.ArrayBuffer, vertexBufferID);
            // Size is in bytes: ten vertices give 20 floats, so 80 bytes.
            GL.BufferData(BufferTarget.ArrayBuffer, (IntPtr)(vertexArray.Length * sizeof(float)), vertexArray,
                          BufferUsageHint.StaticDraw);
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, indexBufferID);
            GL.BufferData(BufferTarget.ElementArrayBuffer, (IntPtr)(indexArray.Length * sizeof(uint)), indexArray,
                          BufferUsageHint.StaticDraw);
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
            incrementalNeedCompile = false;
        }

        #region IDisposable Support
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                ReleaseBuffers();
                disposedValue = true;
            }
        }

        /// <summary>
        /// The finalizer also reaches ReleaseBuffers through Dispose(false).
        /// </summary>
        ~GLVBO()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion //IDisposable Support
    }
}
