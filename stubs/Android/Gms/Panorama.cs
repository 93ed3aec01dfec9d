// Stand-in for Google Play services (Android.Gms.Common, Android.Gms.Common.Apis, Android.Gms.Panorama): connects at once; an existing panorama file gives a viewer intent.
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.OS;

namespace Android.Gms.Common
{
    public partial class ConnectionResult : Java.Lang.Object
    {
    }
}

namespace Android.Gms.Common.Apis
{
    public partial class Api : Java.Lang.Object
    {
    }

    public sealed partial class Statuses : Java.Lang.Object
    {
        readonly int statusCode;

        public Statuses(int statusCode)
        {
            this.statusCode = statusCode;
        }

        public bool IsSuccess
        {
            get { return statusCode <= 0; }
        }
    }

    public partial interface IResult : Android.Runtime.IJavaObject
    {
        Statuses Status { get; }
    }

    public partial class GoogleApiClient : Java.Lang.Object
    {
        readonly List<IConnectionCallbacks> connectionCallbacks;

        GoogleApiClient(List<IConnectionCallbacks> connectionCallbacks)
        {
            this.connectionCallbacks = connectionCallbacks;
        }

        /// <summary>
        /// Each OnConnected is called at once with a null hint, before Connect returns; the real
        /// client connects asynchronously and calls OnConnected later.
        /// </summary>
        public void Connect()
        {
            foreach (IConnectionCallbacks callbacks in connectionCallbacks)
            {
                callbacks.OnConnected(null);
            }
        }

        public void Disconnect()
        {
        }

        public partial interface IConnectionCallbacks : Android.Runtime.IJavaObject
        {
            void OnConnected(Bundle connectionHint);

            void OnConnectionSuspended(int cause);
        }

        public partial interface IOnConnectionFailedListener : Android.Runtime.IJavaObject
        {
            void OnConnectionFailed(ConnectionResult result);
        }

        public sealed partial class Builder : Java.Lang.Object
        {
            readonly List<IConnectionCallbacks> connectionCallbacks = new List<IConnectionCallbacks>();

            /// <summary>
            /// The failure listener is ignored, so OnConnectionFailed never fires here, unlike the
            /// real builder, which registers it.
            /// </summary>
            public Builder(Context context, IConnectionCallbacks connectedListener, IOnConnectionFailedListener connectionFailedListener)
            {
                connectionCallbacks.Add(connectedListener);
            }

            /// <summary>Every API is available here.</summary>
            public Builder AddApi(Api api)
            {
                return this;
            }

            public GoogleApiClient Build()
            {
                return new GoogleApiClient(connectionCallbacks);
            }
        }
    }
}

namespace Android.Gms.Panorama
{
    public partial interface IPanoramaApiPanoramaResult : IResult
    {
        Intent ViewerIntent { get; }
    }

    public partial interface IPanoramaApi : Android.Runtime.IJavaObject
    {
        Task<IPanoramaApiPanoramaResult> LoadPanoramaInfoAsync(GoogleApiClient client, Android.Net.Uri uri);
    }

    public sealed partial class PanoramaClass : Java.Lang.Object
    {
        public static readonly Api API = new Api();

        public static readonly IPanoramaApi PanoramaApi = new PanoramaApiImpl();

        /// <summary>The call succeeds; as for an image that is no panorama, there is no viewer intent when the file cannot be read.</summary>
        sealed class PanoramaApiImpl : Java.Lang.Object, IPanoramaApi
        {
            public Task<IPanoramaApiPanoramaResult> LoadPanoramaInfoAsync(GoogleApiClient client, Android.Net.Uri uri)
            {
                System.IO.Stream panorama = ContentResolver.OpenStream(uri);
                panorama?.Dispose();
                // Any readable file gets an ACTION_VIEW intent, whether or not it is a panorama;
                // the real API gives no viewer intent for an image that is not a panorama.
                IPanoramaApiPanoramaResult result = new PanoramaResult(new Statuses(0), panorama != null ? new Intent(Intent.ActionView, uri) : null);
                return Task.FromResult(result);
            }
        }

        sealed class PanoramaResult : Java.Lang.Object, IPanoramaApiPanoramaResult
        {
            public PanoramaResult(Statuses status, Intent viewerIntent)
            {
                Status = status;
                ViewerIntent = viewerIntent;
            }

            public Statuses Status { get; }

            public Intent ViewerIntent { get; }
        }
    }
}
