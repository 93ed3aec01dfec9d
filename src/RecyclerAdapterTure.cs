/*
 * Binds a list of Tura objects to RecyclerView cards, with one of three layouts and binding
 * schemes chosen by the turaTip string given at construction. OnCreateViewHolder inflates the
 * layout that matches turaTip, and ViewHolderTure caches that layout's child views.
 * OnBindViewHolder then takes the same three-way branch to fill the image, texts and price, and to
 * attach click handlers. A card click builds a Bundle holding the item's Id, and in two branches
 * also a type string, and passes it to PostaviFragment. A share click starts an ACTION_SEND intent
 * with the item's Share text.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Com.Bumptech.Glide.Signature;
using Com.Bumptech.Glide;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

using static Shared.Razno;
using Android.Support.V4.App;

namespace Norvinia
{
    /// <summary>
    /// Looks up each child view once when the holder is created, so binding does not repeat
    /// FindViewById for every item; the two EventHandler properties keep the delegates last
    /// attached, so a later bind can detach them.
    /// </summary>
    class ViewHolderTure : RecyclerView.ViewHolder
    {
        public ImageView imgTureItem { get; private set; }
        public TextView txtTureItemNaziv { get; private set; }
        public TextView txtTureItemPodnaslov { get; private set; }
        public ImageButton ibtnTureItemShare { get; private set; }
        public CardView crdTureItem { get; private set; }
        public TextView txtTureItemCena { get; private set; }
        public EventHandler crdTureItemClick { get; set; }
        public EventHandler ibtnTureItemShareClick { get; set; }

        /// <summary>
        /// All six IDs are looked up whatever layout was inflated; FindViewById returns null for an
        /// ID the inflated layout lacks, and the Kviz branch reads only the image, the two texts
        /// and the card.
        /// </summary>
        public ViewHolderTure(View itemView) : base(itemView)
        {
            this.imgTureItem = itemView.FindViewById<ImageView>(Resource.Id.imgTureItem);
            this.txtTureItemNaziv = itemView.FindViewById<TextView>(Resource.Id.txtTureItemNaziv);
            this.txtTureItemPodnaslov = itemView.FindViewById<TextView>(Resource.Id.txtTureItemPodnaslov);
            this.ibtnTureItemShare = itemView.FindViewById<ImageButton>(Resource.Id.ibtnTureItemShare);
            this.crdTureItem = itemView.FindViewById<CardView>(Resource.Id.crdTureItem);
            this.txtTureItemCena = itemView.FindViewById<TextView>(Resource.Id.txtTureItemCena);
        }
    }

    class RecyclerAdapterTure : RecyclerView.Adapter
    {
        /// <summary>
        /// Used to read string resources, inflate layouts, give Glide its lifecycle owner and start
        /// share intents; its clicks also cast it to FragmentActivity, so it must be one when a
        /// card is tapped.
        /// </summary>
        Activity context;
        /// <summary>
        /// Held by reference rather than copied, so OnBindViewHolder indexes the caller's list
        /// directly.
        /// </summary>
        List<Tura> listaTuraItem;
        /// <summary>
        /// Compared against resource strings in both OnCreateViewHolder and OnBindViewHolder; any
        /// value that is neither turaTipKviz nor turaTipGPS falls into the third (lokacija) branch.
        /// </summary>
        string turaTip;

        public RecyclerAdapterTure(Activity context, List<Tura> listaTuraItem, string turaTip)
        {
            this.context = context;
            this.listaTuraItem = listaTuraItem;
            this.turaTip = turaTip;
        }

        public override int ItemCount
        {
            // A null list reports zero items instead of throwing.
            get { return listaTuraItem?.Count ?? 0; }
        }

        /// <summary>
        /// The clicks capture position, not the item, so they read listaTuraItem[position] at tap
        /// time.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as ViewHolderTure;

            // Compares against the same strings as OnCreateViewHolder, so the binding always
            // matches the layout that was inflated.
            if (turaTip == context.Resources.GetString(Resource.String.turaTipKviz))
            {
                var reqOptions = new Com.Bumptech.Glide.Request.RequestOptions();
                // The ObjectKey comes from the current time formatted with kulturaEnUs, and Glide
                // counts a signature as part of the cache key, so a bind at a later time does not
                // reuse the cached image from an earlier signature.
                var objKey = new ObjectKey(DateTime.Now.ToString(kulturaEnUs));
                reqOptions.InvokeSignature(objKey);
                Glide.With(context).Load(listaTuraItem[position].FotoUri).Apply(reqOptions).Into(vh.imgTureItem);
                vh.txtTureItemNaziv.Text = listaTuraItem[position].Naziv;
                vh.txtTureItemPodnaslov.Text = listaTuraItem[position].Opis;
                // Holders are recycled, so the previous delegate is detached before the new one is
                // attached; without this, one tap would also fire the handlers left over from
                // earlier bound positions.
                vh.crdTureItem.Click -= vh.crdTureItemClick;
                vh.crdTureItem.Click += vh.crdTureItemClick = delegate
                {
                    Bundle args = new Bundle();
                    // The Kviz card sends only the item Id, under the key read from turaItemValue,
                    // and hands FrgKviz to PostaviFragment.
                    args.PutInt(context.Resources.GetString(Resource.String.turaItemValue), listaTuraItem[position].Id);
                    PostaviFragment(context, ((FragmentActivity)context).SupportFragmentManager, false, Resource.Id.frgOsnovaMasterContent, new FrgKviz(),
                      args, true, typeof(FrgKviz).FullName, (int)FragmentTransit.FragmentOpen, true,
                      typeof(FrgKviz).FullName);
                };
            }
            else if (turaTip == context.Resources.GetString(Resource.String.turaTipGPS))
            {
                // Same image loading as the Kviz branch, but the subtitle is built from flags and
                // number rather than taken from Opis.
                var reqOptions = new Com.Bumptech.Glide.Request.RequestOptions();
                var objKey = new ObjectKey(DateTime.Now.ToString(kulturaEnUs));
                reqOptions.InvokeSignature(objKey);
                Glide.With(context).Load(listaTuraItem[position].FotoUri).Apply(reqOptions).Into(vh.imgTureItem);
                vh.txtTureItemNaziv.Text = listaTuraItem[position].Naziv;

                // Delimiter starts empty and becomes " | " after the first part is appended, so
                // separators go only between parts. For example, Audio and Znakovna true, Decija
                // false and Broj 5 give "<labelaudio> | <labelznakovna> | (5)".
                string Delimiter = string.Empty;
                string DelDelimiter = " | ";

                // Cleared first because Text is built with +=, and a recycled holder would
                // otherwise keep the previous item's subtitle.
                vh.txtTureItemPodnaslov.Text = string.Empty;
                if (listaTuraItem[position].Audio)
                {
                    vh.txtTureItemPodnaslov.Text += (Delimiter + context.Resources.GetString(Resource.String.labelaudio));
                    Delimiter = DelDelimiter;
                }
                if (listaTuraItem[position].Decija)
                {
                    vh.txtTureItemPodnaslov.Text += (Delimiter + context.Resources.GetString(Resource.String.labeldecija));
                    Delimiter = DelDelimiter;
                }
                if (listaTuraItem[position].Znakovna)
                {
                    vh.txtTureItemPodnaslov.Text += (Delimiter + context.Resources.GetString(Resource.String.labelznakovna));
                    Delimiter = DelDelimiter;
                }
                if (listaTuraItem[position].Broj != null)
                {
                    vh.txtTureItemPodnaslov.Text += (Delimiter + "(" + listaTuraItem[position].Broj + ")");
                    Delimiter = DelDelimiter;
                }

                // The old share handler is removed and the button hidden before the check, so a
                // recycled holder never shows or fires the previous item's share.
                vh.ibtnTureItemShare.Click -= vh.ibtnTureItemShareClick;
                vh.ibtnTureItemShare.Visibility = ViewStates.Gone;
                // An empty Share leaves the button hidden with no handler; any other value shows
                // it and attaches a sender.
                if (listaTuraItem[position].Share != string.Empty)
                {
                    vh.ibtnTureItemShare.Visibility = ViewStates.Visible;
                    vh.ibtnTureItemShare.Click += vh.ibtnTureItemShareClick = delegate
                    {
                        // Uses an implicit ACTION_SEND intent with type text/plain and the Share
                        // text as EXTRA_TEXT, so the system picks which app receives it.
                        var intent = new Intent()
                            .SetAction(Intent.ActionSend)
                            .PutExtra(Intent.ExtraText, listaTuraItem[position].Share)
                            .SetType("text/plain");

                        context.StartActivity(intent);
                    };
                }
                vh.crdTureItem.Click -= vh.crdTureItemClick;
                vh.crdTureItem.Click += vh.crdTureItemClick = delegate
                {
                    Bundle args = new Bundle();
                    // Unlike the Kviz card, the GPS card also puts turaTipGPS under turaTipKey, so
                    // FrgTuraLista gets the type along with the Id.
                    args.PutString(context.Resources.GetString(Resource.String.turaTipKey), context.Resources.GetString(Resource.String.turaTipGPS));
                    args.PutInt(context.Resources.GetString(Resource.String.turaItemValue), listaTuraItem[position].Id);
                    PostaviFragment(context, ((FragmentActivity)context).SupportFragmentManager, false, Resource.Id.frgOsnovaMasterContent, new FrgTuraLista(),
                      args, true, typeof(FrgTuraLista).FullName, (int)FragmentTransit.FragmentOpen, true,
                      typeof(FrgTuraLista).FullName);
                };
            }
            else
            {
                // Default branch, for the lokacija layout: it is the only branch that also fills
                // txtTureItemCena.
                var reqOptions = new Com.Bumptech.Glide.Request.RequestOptions();
                var objKey = new ObjectKey(DateTime.Now.ToString(kulturaEnUs));
                reqOptions.InvokeSignature(objKey);
                Glide.With(context).Load(listaTuraItem[position].FotoUri).Apply(reqOptions).Into(vh.imgTureItem);

                // The price view is hidden for items with Favorit set and shown again otherwise,
                // so recycled holders do not keep a stale visibility.
                if (listaTuraItem[position].Favorit)
                    vh.txtTureItemCena.Visibility = ViewStates.Gone;
                else
                    vh.txtTureItemCena.Visibility = ViewStates.Visible;

                // A positive Cena is shown via ToString(); zero or a negative value shows the
                // labelnakonturecene string instead, so for example Cena 0 displays that label.
                vh.txtTureItemCena.Text = (listaTuraItem[position].Cena > 0 ?
                    listaTuraItem[position].Cena.ToString() : context.Resources.GetString(Resource.String.labelnakonturecene));
                vh.txtTureItemNaziv.Text = listaTuraItem[position].Naziv;

                // Builds the same delimited subtitle as the GPS branch.
                string Delimiter = string.Empty;
                string DelDelimiter = " | ";

                vh.txtTureItemPodnaslov.Text = string.Empty;
                if (listaTuraItem[position].Audio)
                {
                    vh.txtTureItemPodnaslov.Text += (Delimiter + context.Resources.GetString(Resource.String.labelaudio));
                    Delimiter = DelDelimiter;
                }
                if (listaTuraItem[position].Decija)
                {
                    vh.txtTureItemPodnaslov.Text += (Delimiter + context.Resources.GetString(Resource.String.labeldecija));
                    Delimiter = DelDelimiter;
                }
                if (listaTuraItem[position].Znakovna)
                {
                    vh.txtTureItemPodnaslov.Text += (Delimiter + context.Resources.GetString(Resource.String.labelznakovna));
                    Delimiter = DelDelimiter;
                }
                if (listaTuraItem[position].Broj != null)
                {
                    vh.txtTureItemPodnaslov.Text += (Delimiter + "(" + listaTuraItem[position].Broj + ")");
                    Delimiter = DelDelimiter;
                }

                // Same hide-then-show share handling as the GPS branch.
                vh.ibtnTureItemShare.Click -= vh.ibtnTureItemShareClick;
                vh.ibtnTureItemShare.Visibility = ViewStates.Gone;
                if (listaTuraItem[position].Share != string.Empty)
                {
                    vh.ibtnTureItemShare.Visibility = ViewStates.Visible;
                    vh.ibtnTureItemShare.Click += vh.ibtnTureItemShareClick = delegate
                    {
                        var intent = new Intent()
                            .SetAction(Intent.ActionSend)
                            .PutExtra(Intent.ExtraText, listaTuraItem[position].Share)
                            .SetType("text/plain");

                        context.StartActivity(intent);
                    };
                }
                vh.crdTureItem.Click -= vh.crdTureItemClick;
                vh.crdTureItem.Click += vh.crdTureItemClick = delegate
                {
                    Bundle args = new Bundle();
                    // Differs from the GPS card only in the type value: turaTipLokacija is sent
                    // under turaTipKey, and FrgTuraLista is still opened.
                    args.PutString(context.Resources.GetString(Resource.String.turaTipKey), context.Resources.GetString(Resource.String.turaTipLokacija));
                    args.PutInt(context.Resources.GetString(Resource.String.turaItemValue), listaTuraItem[position].Id);
                    PostaviFragment(context, ((FragmentActivity)context).SupportFragmentManager, false, Resource.Id.frgOsnovaMasterContent, new FrgTuraLista(),
                      args, true, typeof(FrgTuraLista).FullName, (int)FragmentTransit.FragmentOpen, true,
                      typeof(FrgTuraLista).FullName);
                };
            }
        }

        /// <summary>
        /// viewType is ignored: turaTip is fixed for the adapter, so every row in one adapter uses
        /// the same layout.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView;
            // The Kviz type inflates turaItem, GPS inflates poletTuraItem, and any other value
            // inflates turaLokacijaItem; the parent is passed with attachToRoot false so the row
            // gets its layout params without being added, which RecyclerView requires.
            if (turaTip == context.Resources.GetString(Resource.String.turaTipKviz))
                itemView = context.LayoutInflater.Inflate(Resource.Layout.turaItem, parent, false);
            else if (turaTip == context.Resources.GetString(Resource.String.turaTipGPS))
                itemView = context.LayoutInflater.Inflate(Resource.Layout.poletTuraItem, parent, false);
            else
                itemView = context.LayoutInflater.Inflate(Resource.Layout.turaLokacijaItem, parent, false);

            return new ViewHolderTure(itemView);
        }
    }
}
