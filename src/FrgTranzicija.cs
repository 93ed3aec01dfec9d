/*
 * Shows HTML text passed in the fragment arguments in a TextView, with clickable links. The view
 * is inflated and filled only once, on the first OnCreateView.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;

namespace Norvinia
{
    public class FrgTranzicija : Android.Support.V4.App.Fragment
    {
        View viewTranzicija;

        TextView txtTranzicija;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            //Ažurira postojeći view svaki put kada se fragment ponovo učita
            if (viewTranzicija == null)
            {
                viewTranzicija = inflater.Inflate(Resource.Layout.layout_tranzicija, container, false);

                txtTranzicija = viewTranzicija.FindViewById<TextView>(Resource.Id.txtTranzicija);

                // Arguments must be set by the caller. A missing key gives an empty string, which
                // shows an empty text view.
                string html = Arguments.GetString(Resources.GetString(Resource.String.bundlekey_tranzicijahtml), string.Empty);
                // Android N (API 24) and later take flags, and OptionUseCssColors applies CSS
                // colour styles in the markup. Older versions use the single-argument overload.
                if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.N)
                {
                    txtTranzicija.SetText(Html.FromHtml(html, FromHtmlOptions.OptionUseCssColors), TextView.BufferType.Normal);
                }
                else
                {
                    txtTranzicija.SetText(Html.FromHtml(html), TextView.BufferType.Normal);
                }
                // Without LinkMovementMethod, links in the HTML would render but would not respond
                // to taps.
                txtTranzicija.MovementMethod = LinkMovementMethod.Instance;
            }
            return viewTranzicija;
        }
    }
}
