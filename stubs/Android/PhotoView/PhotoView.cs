// Replacement for PhotoView (ImageViews.Photo): an ImageView that reports the rect its image is shown in whenever the image or its matrix changes.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;

namespace ImageViews.Photo
{
    public partial class PhotoView : ImageView
    {
        public PhotoView(Context context) : base(context)
        {
        }

        public event EventHandler<MatrixChangedEventArgs> MatrixChange;

        /// <summary>The shown image's bounds under the display matrix; null without an image.</summary>
        public RectF DisplayRect
        {
            get
            {
                if (Drawable == null)
                {
                    return null;
                }
                var rect = new RectF(0, 0, Drawable.IntrinsicWidth, Drawable.IntrinsicHeight);
                ImageMatrix.MapRect(rect);
                return rect;
            }
        }

        /// <summary>A new image resets the zoom: the image is shown at its own size from the top left.</summary>
        public override void SetImageDrawable(Drawable drawable)
        {
            base.SetImageDrawable(drawable);
            ImageMatrix = new Matrix();
            RectF rect = DisplayRect;
            if (rect != null)
            {
                MatrixChange?.Invoke(this, new MatrixChangedEventArgs(rect));
            }
        }
    }

    public partial class MatrixChangedEventArgs : EventArgs
    {
        public MatrixChangedEventArgs(RectF rect)
        {
            Rect = rect;
        }

        public RectF Rect { get; private set; }
    }
}
