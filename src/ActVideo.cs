/*
 * A video screen: it reads a URI string from the intent extra keyed by FRG_INTENT_EXTRA_VIDEO_URI,
 * gives it to the VideoView and starts playback. Any exception from parsing or starting is logged
 * instead of closing the activity.
 */
using System;
using System.Reflection;
using Android.App;
using Android.OS;
using Android.Widget;
using Shared;

namespace Norvinia
{
    [Activity]
    public class ActVideo : ActBase
    {
        VideoView videoView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.ActVideo);

            videoView = FindViewById<VideoView>(Resource.Id.videoView);

            try
            {
                videoView.SetVideoURI(Android.Net.Uri.Parse(Intent.GetStringExtra(Resources.GetString(Resource.String.FRG_INTENT_EXTRA_VIDEO_URI))));
                videoView.Start();
            }
            catch (Exception ex)
            {
                Razno.LogError(this, GetType(), MethodBase.GetCurrentMethod(), ex);
            }
        }
    }
}
