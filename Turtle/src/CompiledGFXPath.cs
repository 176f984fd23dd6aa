/*
 * Pairs a GFXPath with a prepared form of it, held as a plain object, and a flag saying whether it
 * is filled. Dispose disposes that object only when it implements IDisposable, then drops the
 * reference; later Dispose calls do nothing.
 */
using System;

namespace Turtle
{
    public class CompiledGFXPath: IDisposable
    {
        public readonly GFXPath OriginalPath;
        public object CompiledPath;
        public readonly bool Filled;

        public CompiledGFXPath(GFXPath originalPath, object compiledPath, bool filled)
        {
            OriginalPath = originalPath;
            CompiledPath = compiledPath;
            Filled = filled;
        }

        #region IDisposable Support
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (CompiledPath is IDisposable)
                        ((IDisposable)CompiledPath).Dispose();
                }
                // Cleared even when disposing is false, so the object is no longer referenced
                // afterwards.
                CompiledPath = null;                
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
