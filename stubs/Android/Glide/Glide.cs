// Replacement for Glide (Com.Bumptech.Glide): loads the model URI's bytes (content://, file:///android_asset/, file://), reads the image size from the header, shows it, calls the listener.
using System;
using System.IO;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Widget;
using Com.Bumptech.Glide.Load;
using Com.Bumptech.Glide.Load.Engine;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Request.Target;

namespace Com.Bumptech.Glide
{
    public partial class Glide : Java.Lang.Object
    {
        public static RequestManager With(Context context)
        {
            return new RequestManager(context);
        }

        public static RequestManager With(Android.Support.V4.App.Fragment fragment)
        {
            return new RequestManager(fragment.Context);
        }
    }

    public partial class RequestManager : Java.Lang.Object
    {
        readonly Context context;

        internal RequestManager(Context context)
        {
            this.context = context;
        }

        public RequestBuilder Load(string @string)
        {
            return new RequestBuilder(context, @string);
        }
    }

    public partial class RequestBuilder : Java.Lang.Object
    {
        readonly Context context;
        readonly string model;
        RequestOptions options = new RequestOptions();
        IRequestListener listener;

        internal RequestBuilder(Context context, string model)
        {
            this.context = context;
            this.model = model;
        }

        public RequestBuilder Apply(RequestOptions requestOptions)
        {
            // The options are stored but never applied: no placeholder, error image or
            // transformation is used, unlike Glide.
            options = requestOptions;
            return this;
        }

        public RequestBuilder Listener(IRequestListener requestListener)
        {
            listener = requestListener;
            return this;
        }

        /// <summary>Clears the view (no placeholder) and loads on the main thread's queue, as Glide delivers there.</summary>
        public ITarget Into(ImageView view)
        {
            var target = new DrawableImageViewTarget(view);
            view.SetImageDrawable(null);
            // Decoding runs on the main thread, later in its queue; Glide decodes on background
            // threads and caches results, which this stub does not.
            new Handler(Looper.MainLooper).Post(() => Run(target));
            return target;
        }

        void Run(DrawableImageViewTarget target)
        {
            Bitmap bitmap = null;
            Exception cause = null;
            try
            {
                using (Stream stream = Open())
                {
                    bitmap = BitmapFactory.DecodeStream(stream);
                }
            }
            catch (Exception e)
            {
                cause = e;
            }
            Java.Lang.Object jmodel = model == null ? null : new Java.Lang.String(model);
            if (bitmap == null)
            {
                var exception = new GlideException("Failed to load resource " + model, cause);
                if (listener == null || !listener.OnLoadFailed(exception, jmodel, target, true))
                {
                    target.SetDrawable(null);
                }
                return;
            }
            var drawable = new BitmapDrawable(context.Resources, bitmap) { Source = model };
            if (listener == null || !listener.OnResourceReady(drawable, jmodel, target, DataSource.Local, true))
            {
                target.Deliver(drawable);
            }
        }

        Stream Open()
        {
            if (string.IsNullOrEmpty(model))
            {
                throw new ArgumentException("Received null model");
            }
            return context.ContentResolver.OpenInputStream(Android.Net.Uri.Parse(model));
        }
    }
}
