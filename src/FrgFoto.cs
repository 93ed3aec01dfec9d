/*
 * Shows a single photo in a zoomable view, loaded with Glide from a path or address passed in the
 * fragment arguments, with caption text underneath. OnCreateView builds the view once and starts
 * the load, registering this fragment as the request listener. When the image arrives,
 * OnResourceReady places it itself and appends the caption lines from the same arguments.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Load.Engine;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Request.Target;
using Com.Bumptech.Glide.Signature;
using ImageViews.Photo;
using Shared;

namespace Norvinia
{
    public class FrgFoto : Android.Support.V4.App.Fragment, IRequestListener
    {
        /// <summary>
        /// Cached after the first OnCreateView, so a recreated view reuses it without inflating or
        /// loading again.
        /// </summary>
        View viewFoto;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        TextView txtFoto;
        PhotoView phtFoto;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (viewFoto == null) {

                viewFoto = inflater.Inflate(Resource.Layout.AndroidPhotoViewer, container, false);

                txtFoto = viewFoto.FindViewById<TextView>(Resource.Id.txtFoto);
                phtFoto = viewFoto.FindViewById<PhotoView>(Resource.Id.phtFoto);

                RequestOptions reqOptions = new RequestOptions();
                // A signature built from the current time gives each load a new cache key, so
                // Glide never serves a stale cached image.
                ObjectKey signature = new ObjectKey(DateTime.Now.ToString(Razno.kulturaEnUs));
                // Glide reads int.MinValue (SIZE_ORIGINAL) as a request to load the image at its
                // original size.
                reqOptions.InvokeSignature(signature).Override(int.MinValue, int.MinValue);

                Glide.With(this).
                    Load(Arguments.GetString(Resources.GetString(Resource.String.param_modered))).
                    Listener(this).
                    Apply(reqOptions)
                    .Into(phtFoto);
            }

            return viewFoto;
        }

        public bool OnLoadFailed(GlideException e, Java.Lang.Object model, ITarget target, bool isFirstResource)
        {
            // Returning false lets Glide handle the failure itself.
            return false;
        }

        public bool OnResourceReady(Java.Lang.Object resource, Java.Lang.Object model, ITarget target, Com.Bumptech.Glide.Load.DataSource dataSource, bool isFirstResource)
        {
            ImageViewTarget imageViewTarget = target.JavaCast<ImageViewTarget>();
            BitmapDrawable drawable = resource.JavaCast<BitmapDrawable>();
            imageViewTarget.SetDrawable(drawable);

            // For example, if the text starts empty and the date is "d", the text becomes "d"; the
            // moderator line then follows after "\r\n".
            txtFoto.Text = txtFoto.Text + (txtFoto.Text == string.Empty ? string.Empty : "\r\n") + Arguments.GetString(Resources.GetString(Resource.String.param_dat_moder), string.Empty);
            txtFoto.Text = txtFoto.Text + (txtFoto.Text == string.Empty ? string.Empty : "\r\n") + Arguments.GetString(Resources.GetString(Resource.String.param_moderator), string.Empty);
            // Returning true tells Glide the resource was already applied.
            return true;
        }
    }
}
