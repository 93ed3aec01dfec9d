/*
 * Turns a list of Tura objects into clickable cards for an Android list view, and also declares
 * TuraListaItem, a separate parcelable holder of similar tour fields. The adapter is built from
 * the hosting activity, the list and a type string. On each GetView call that string is compared
 * with resource strings to pick one of three card layouts: quiz, region or single tour. Each card
 * loads its photo through Glide, fills its text views from the item, and wires click handlers.
 * These handlers either send the item's share text or replace the content of
 * frgOsnovaMasterContent with a fragment, passing the tour id in a Bundle. The one activity given
 * to the constructor serves every card for inflation, resource lookups, Glide and navigation.
 */
using System.Collections.Generic;

using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Signature;

namespace Norvinia
{
    /// <summary>
    /// Holds one tour entry's fields; ObjekatId and Trajanje are nullable, so a missing value stays
    /// distinct from zero. Deriving from Java.Lang.Object is what lets this managed class implement
    /// the Java IParcelable interface.
    /// </summary>
    public class TuraListaItem : Java.Lang.Object, IParcelable
    {
        public int Id { get; set; }
        public string Oznaka { get; set; }
        public string Naziv { get; set; }
        public string Opis { get; set; }
        public string Tip { get; set; }
        public int? ObjekatId { get; set; }
        public int? Trajanje { get; set; }
        public string SlikaUri { get; set; }

        /// <summary>
        /// Zero tells Android the parcelled contents carry no special objects such as file
        /// descriptors.
        /// </summary>
        public int DescribeContents() => 0;
        public void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags)
        {
        }
    }

    /// <summary>
    /// The type string is fixed at construction, so every row of one adapter instance goes through
    /// the same layout branch of GetView.
    /// </summary>
    class AdapterTure : BaseAdapter<Tura>
    {
        /// <summary>
        /// Used for inflation, string resources, Glide and starting intents; the click handlers
        /// cast it to FragmentActivity, so the hosting activity has to be one for card clicks to
        /// work.
        /// </summary>
        private Android.App.Activity context;
        private List<Tura> listaTuraItem;
        private string turaTip;            // Obično region orediše ili posebna tura

        public AdapterTure(Android.App.Activity context, List<Tura> listaTuraItem, string turaTip)
        {
            this.context = context;
            this.listaTuraItem = listaTuraItem;
            this.turaTip = turaTip;
        }
        public override Tura this[int position] => listaTuraItem[position];
        /// <summary>
        /// A null list counts as zero rows, so the indexer and GetItemId are not reached before a
        /// list is supplied.
        /// </summary>
        public override int Count => listaTuraItem?.Count ?? 0;
        /// <summary>
        /// Row ids are tour ids rather than positions; this and the indexer read the list directly,
        /// so a position past the end throws.
        /// </summary>
        public override long GetItemId(int position) => listaTuraItem[position].Id;

        /// <summary>
        /// Inflates a new row on each call and picks the layout by comparing turaTip with
        /// tura_tip_kviz, then tura_tip_regija. Any other value falls through to the single tour
        /// layout. Photo, texts and click handlers are all set on that newly inflated view.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            Tura turaItem = listaTuraItem[position];
            View view = null;
            if (view == null)
            {
                // KVIZ NA TERENU
                if (turaTip == context.Resources.GetString(Resource.String.tura_tip_kviz))
                {
                    // The quiz card shows only photo, name and description: no details line, price
                    // or share button.
                    view = context.LayoutInflater.Inflate(Resource.Layout.ItemLayout_Kviz, null);

                    ImageView ivObjektFoto = view.FindViewById<ImageView>(Resource.Id.ivKvizFoto);
                    TextView tvObjektNaziv = view.FindViewById<TextView>(Resource.Id.tvKvizNaziv);
                    TextView tvOpis = view.FindViewById<TextView>(Resource.Id.tvOpis);
                    CardView cvObjekat = view.FindViewById<CardView>(Resource.Id.cvKviz);

                    RequestOptions requestOptions = new RequestOptions();
                    // The signature is the current time as text, so Glide's cache key changes as
                    // that text changes, and the photo is loaded again rather than served from an
                    // entry stored under an earlier key. Rows drawn while the formatted time is
                    // unchanged share one key.
                    ObjectKey objectKey = new ObjectKey(System.DateTime.Now.ToString(Shared.Razno.kulturaEnUs));
                    requestOptions.InvokeSignature(objectKey);
                    Glide.With(context).Load(turaItem.FotoUri).Apply(requestOptions).Into(ivObjektFoto);

                    tvObjektNaziv.Text = turaItem.Naziv;
                    tvOpis.Text = turaItem.Opis;

                    // The delegate captures turaItem, so each card puts its own tour's Id under
                    // the parTuraId key before FrgKviz is opened.
                    cvObjekat.Click += delegate
                    {
                        Bundle novaKategorija = new Bundle();
                        novaKategorija.PutInt(context.Resources.GetString(Resource.String.parTuraId), turaItem.Id);

                        // The helper receives the activity, its support fragment manager, the
                        // container id, the new fragment with its argument bundle, the open
                        // transition, and the fragment's full class name in two places.
                        Shared.Razno.PostaviFragment(context, ((FragmentActivity)context).SupportFragmentManager, false, Resource.Id.frgOsnovaMasterContent, new FrgKviz(), novaKategorija,
                                        true, typeof(FrgKviz).FullName, FragmentTransaction.TransitFragmentOpen, true, typeof(FrgKviz).FullName);
                    };
                }
                else
                {
                    // TURA ITEM -----> REGION / OREDIŠTE
                    if (turaTip == context.Resources.GetString(Resource.String.tura_tip_regija))
                    {
                        // The region card shows photo and name, a details line built from the
                        // tour's flags and number, and an optional share button.
                        view = context.LayoutInflater.Inflate(Resource.Layout.ItemLayoutTuraItem_RegijaOredište, null);

                        ImageView ivObjektFoto = view.FindViewById<ImageView>(Resource.Id.ivObjFoto);
                        TextView tvObjektNaziv = view.FindViewById<TextView>(Resource.Id.tvObjNaziv);
                        TextView tvTuraDetalji = view.FindViewById<TextView>(Resource.Id.tvTuraDetalji);

                        ImageButton ibShare = view.FindViewById<ImageButton>(Resource.Id.ibShare);

                        CardView cvObjekat = view.FindViewById<CardView>(Resource.Id.cvObjKat);

                        RequestOptions requestOptions = new RequestOptions();
                        ObjectKey objectKey = new ObjectKey(System.DateTime.Now.ToString(Shared.Razno.kulturaEnUs));
                        requestOptions.InvokeSignature(objectKey);
                        Glide.With(context).Load(turaItem.FotoUri).Apply(requestOptions).Into(ivObjektFoto);

                        tvObjektNaziv.Text = turaItem.Naziv;

                        // decl stays empty until the first part is written and then becomes the
                        // separator, so parts are joined with no leading separator. For example,
                        // with Audio and Znakovna true, Decija false and Broj 4, the result is the
                        // audio text, " | ", the sign text, then " | (4)". All of this is appended
                        // after whatever text the layout gave tvTuraDetalji.
                        string decl = string.Empty;
                        string razmak = " | ";


                        if (turaItem.Audio)
                        {
                            tvTuraDetalji.Text = tvTuraDetalji.Text + decl + context.Resources.GetString(Resource.String.tura_modalitet_audio);
                            decl = razmak;
                        }

                        if (turaItem.Decija)
                        {
                            tvTuraDetalji.Text = tvTuraDetalji.Text + decl + context.Resources.GetString(Resource.String.tura_modalitet_decija);
                            decl = razmak;
                        }

                        if (turaItem.Znakovna)
                        {
                            tvTuraDetalji.Text = tvTuraDetalji.Text + decl + context.Resources.GetString(Resource.String.tura_modalitet_znakovna);
                            decl = razmak;
                        }

                        // Any non-null Broj is written, wrapped in parentheses.
                        if (turaItem.Broj != null)
                        {
                            tvTuraDetalji.Text = tvTuraDetalji.Text + decl + "(" + turaItem.Broj + ")";
                            decl = razmak;
                        }

                        // The button keeps the visibility the layout defines unless Share differs
                        // from the empty string, in which case it is made visible.
                        if (turaItem.Share != string.Empty)
                        {
                            ibShare.Visibility = ViewStates.Visible;

                            // Sends the share text as a plain text ACTION_SEND intent, so Android
                            // picks the app that receives it.
                            ibShare.Click += delegate
                            {
                                Intent intent = new Intent()
                                    .SetAction(Intent.ActionSend)
                                    .PutExtra(Intent.ExtraText, turaItem.Share)
                                    .SetType("text/plain");

                                context.StartActivity(intent);
                            };
                        }

                        // Reopens FrgTuraLista with parTip set to the region type plus this tour's
                        // Id. The single tour branch builds the same bundle with
                        // tura_tip_pojedinacna, so that value is the only difference between the
                        // two.
                        cvObjekat.Click += delegate
                        {
                            Bundle novaKategorija = new Bundle();
                            novaKategorija.PutString(context.Resources.GetString(Resource.String.parTip), context.Resources.GetString(Resource.String.tura_tip_regija));
                            novaKategorija.PutInt(context.Resources.GetString(Resource.String.parTuraId), turaItem.Id);

                            Shared.Razno.PostaviFragment(context, ((FragmentActivity)context).SupportFragmentManager, false, Resource.Id.frgOsnovaMasterContent, new FrgTuraLista(), novaKategorija,
                                            true, typeof(FrgTuraLista).FullName, FragmentTransaction.TransitFragmentOpen, true, typeof(FrgTuraLista).FullName);
                        };


                    }
                    else
                    {
                        // TURA ITEM -----> TURA
                        view = context.LayoutInflater.Inflate(Resource.Layout.ItemLayoutTuraItem_Tura, null);

                        ImageView ivObjektFoto = view.FindViewById<ImageView>(Resource.Id.ivObjFoto);
                        // Apart from this price label, the single tour card uses the same views as
                        // the region card.
                        TextView tvCena = view.FindViewById<TextView>(Resource.Id.tvCena);
                        TextView tvObjektNaziv = view.FindViewById<TextView>(Resource.Id.tvObjNaziv);
                        TextView tvTuraDetalji = view.FindViewById<TextView>(Resource.Id.tvTuraDetalji);
                        ImageButton ibShare = view.FindViewById<ImageButton>(Resource.Id.ibShare);

                        CardView cvObjekat = view.FindViewById<CardView>(Resource.Id.cvObjKat);

                        RequestOptions requestOptions = new RequestOptions();
                        ObjectKey objectKey = new ObjectKey(System.DateTime.Now.ToString(Shared.Razno.kulturaEnUs));
                        requestOptions.InvokeSignature(objectKey);
                        Glide.With(context).Load(turaItem.FotoUri).Apply(requestOptions).Into(ivObjektFoto);

                        tvCena.Visibility = turaItem.Favorit == true ? ViewStates.Gone : ViewStates.Visible;
                        // A price of zero or less shows the tura_besplatna_info text instead of a
                        // number: Cena 0 gives that text, while Cena 15 gives "15". The label is
                        // hidden outright when Favorit equals true.
                        tvCena.Text = turaItem.Cena > 0 ? turaItem.Cena.ToString() : context.Resources.GetString(Resource.String.tura_besplatna_info);
                        tvObjektNaziv.Text = turaItem.Naziv;

                        // The details line is built exactly as in the region branch, with the
                        // separator only between parts that are present.
                        string decl = string.Empty;
                        string razmak = " | ";

                        if (turaItem.Audio)
                        {
                            tvTuraDetalji.Text = tvTuraDetalji.Text + decl + context.Resources.GetString(Resource.String.tura_modalitet_audio);
                            decl = razmak;
                        }

                        if (turaItem.Decija)
                        {
                            tvTuraDetalji.Text = tvTuraDetalji.Text + decl + context.Resources.GetString(Resource.String.tura_modalitet_decija);
                            decl = razmak;
                        }

                        if (turaItem.Znakovna)
                        {
                            tvTuraDetalji.Text = tvTuraDetalji.Text + decl + context.Resources.GetString(Resource.String.tura_modalitet_znakovna);
                            decl = razmak;
                        }

                        if (turaItem.Broj != null)
                        {
                            tvTuraDetalji.Text = tvTuraDetalji.Text + decl + "(" + turaItem.Broj + ")";
                            decl = razmak;
                        }

                        if (turaItem.Share != string.Empty)
                        {
                            ibShare.Visibility = ViewStates.Visible;

                            ibShare.Click += delegate
                            {
                                Intent intent = new Intent()
                                    .SetAction(Intent.ActionSend)
                                    .PutExtra(Intent.ExtraText, turaItem.Share)
                                    .SetType("text/plain");

                                context.StartActivity(intent);
                            };
                        }

                        // Opens FrgTuraLista for this single tour, with parTip set to
                        // tura_tip_pojedinacna and the captured tour's Id.
                        cvObjekat.Click += delegate
                        {
                            Bundle novaKategorija = new Bundle();
                            novaKategorija.PutString(context.Resources.GetString(Resource.String.parTip), context.Resources.GetString(Resource.String.tura_tip_pojedinacna));
                            novaKategorija.PutInt(context.Resources.GetString(Resource.String.parTuraId), turaItem.Id);

                            Shared.Razno.PostaviFragment(context, ((FragmentActivity)context).SupportFragmentManager, false, Resource.Id.frgOsnovaMasterContent, new FrgTuraLista(), novaKategorija,
                                            true, typeof(FrgTuraLista).FullName, FragmentTransaction.TransitFragmentOpen, true, typeof(FrgTuraLista).FullName);
                        };
                    }
                }
            }
            // Each branch has inflated and filled a layout by this point, so the row handed back
            // is the one built in this call.
            return view;
        }
    }
}
