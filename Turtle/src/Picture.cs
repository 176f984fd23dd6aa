/*
 * Defines a disposable image with integer width and height that can be converted to a SoftPicture,
 * leaving all behavior to subclasses.
 */
using System;
using System.Drawing.Imaging;

namespace Turtle
{
    public abstract class Picture : IDisposable
    {
        #region Properties
        public abstract Int32 Width { get; }
        public abstract Int32 Height { get; }
        #endregion
        #region Methods
        public abstract SoftPicture ToSoftPicture();
        #region IDisposable Implementation
        public abstract void Dispose();
        #endregion
        #endregion
    }
}
