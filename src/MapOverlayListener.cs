/*
 * A Glide request listener for the map overlay. On success it puts the loaded drawable into the
 * overlay view, copies the base map's current ImageMatrix so the overlay has the same zoom and
 * pan, and shows it. On failure it only hides the overlay.
 */
using System;
using System.Reflection;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Com.Bumptech.Glide.Load;
using Com.Bumptech.Glide.Load.Engine;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Request.Target;
using ImageViews.Photo;
using Shared;

namespace Norvinia
{
    /// <summary>
    /// Postavlja overlay prostora preko mape, sa matricom prikaza mape.
    /// </summary>
    public class MapOverlayListener : Java.Lang.Object, IRequestListener
    {
        private PhotoView phtMapa;
        private PhotoView phtMapaOverlay;

        public MapOverlayListener(PhotoView phtMapa, PhotoView phtMapaOverlay)
        {
            this.phtMapa = phtMapa;
            this.phtMapaOverlay = phtMapaOverlay;
        }

        public bool OnLoadFailed(GlideException e, Java.Lang.Object model, ITarget target, bool isFirstResource)
        {
            phtMapaOverlay.Visibility = ViewStates.Invisible;
            // Returning false lets Glide go on with its usual failure handling for the target.
            return false;
        }

        public bool OnResourceReady(Java.Lang.Object resource, Java.Lang.Object model, ITarget target, DataSource dataSource, bool isFirstResource)
        {
            try
            {
                phtMapaOverlay.SetImageDrawable(resource.JavaCast<Drawable>());
                phtMapaOverlay.ImageMatrix = phtMapa.ImageMatrix;
                phtMapaOverlay.Visibility = ViewStates.Visible;
            }
            catch (Exception ex)
            {
                Razno.LogError(phtMapa.Context, GetType(), MethodBase.GetCurrentMethod(), ex);
            }
            // Returning true tells Glide the resource was handled here, so Glide does not set it
            // into the target itself. It returns true even when an exception was logged above.
            return true;
        }
    }
}
