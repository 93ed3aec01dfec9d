// Replacement for PhotoView (ImageViews.Photo): an ImageView that fits its image into the view and reports the rect the image is shown in whenever the image changes.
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

        /// <summary>A new image resets the zoom: the image is fitted into the view (match_parent: the screen) and centred, as FIT_CENTER does.</summary>
        public override void SetImageDrawable(Drawable drawable)
        {
            base.SetImageDrawable(drawable);
            ImageMatrix = new Matrix();
            if (drawable != null && drawable.IntrinsicWidth > 0 && drawable.IntrinsicHeight > 0)
            {
                float viewWidth = Context.Resources.DisplayMetrics.WidthPixels;
                float viewHeight = Context.Resources.DisplayMetrics.HeightPixels;
                float scale = Math.Min(viewWidth / drawable.IntrinsicWidth, viewHeight / drawable.IntrinsicHeight);
                ImageMatrix.SetScale(scale, scale);
                ImageMatrix.PostTranslate((viewWidth - drawable.IntrinsicWidth * scale) / 2, (viewHeight - drawable.IntrinsicHeight * scale) / 2);
            }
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
