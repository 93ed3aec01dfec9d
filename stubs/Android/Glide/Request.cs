// Replacement for Glide (Com.Bumptech.Glide.Request, .Request.Target, .Signature): options, listener and targets.
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Widget;
using Com.Bumptech.Glide.Load;
using Com.Bumptech.Glide.Load.Engine;
using Com.Bumptech.Glide.Request.Target;

namespace Com.Bumptech.Glide.Request
{
    public partial class RequestOptions : Java.Lang.Object
    {
        public IKey Signature { get; private set; }

        public int OverrideWidth { get; private set; }

        public int OverrideHeight { get; private set; }

        /// <summary>
        /// Always changes and returns this same instance; Glide's options can instead return a copy
        /// when auto-clone is on, or throw once they are locked.
        /// </summary>
        public RequestOptions InvokeSignature(IKey signature)
        {
            Signature = signature;
            return this;
        }

        public RequestOptions Override(int width, int height)
        {
            OverrideWidth = width;
            OverrideHeight = height;
            return this;
        }
    }

    public partial interface IRequestListener : IJavaObject
    {
        bool OnLoadFailed(GlideException e, Java.Lang.Object model, ITarget target, bool isFirstResource);

        bool OnResourceReady(Java.Lang.Object resource, Java.Lang.Object model, ITarget target, DataSource dataSource, bool isFirstResource);
    }
}

namespace Com.Bumptech.Glide.Request.Target
{
    public partial interface ITarget : IJavaObject
    {
    }

    public abstract partial class ImageViewTarget : Java.Lang.Object, ITarget
    {
        protected ImageViewTarget(ImageView view)
        {
            View = view;
        }

        public ImageView View { get; private set; }

        public void SetDrawable(Drawable drawable)
        {
            View.SetImageDrawable(drawable);
        }

        protected abstract void SetResource(Java.Lang.Object resource);

        internal void Deliver(Java.Lang.Object resource)
        {
            SetResource(resource);
        }
    }

    public partial class DrawableImageViewTarget : ImageViewTarget
    {
        public DrawableImageViewTarget(ImageView view) : base(view)
        {
        }

        protected override void SetResource(Java.Lang.Object resource)
        {
            View.SetImageDrawable((Drawable)resource);
        }
    }
}

namespace Com.Bumptech.Glide.Signature
{
    public partial class ObjectKey : Java.Lang.Object, IKey
    {
        readonly object @object;

        public ObjectKey(object @object)
        {
            this.@object = @object;
        }

        public override bool Equals(object o)
        {
            return o is ObjectKey other && Equals(@object, other.@object);
        }

        public override int GetHashCode()
        {
            return @object?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            return "ObjectKey{object=" + @object + "}";
        }
    }
}
