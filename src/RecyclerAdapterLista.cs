/*
 * Binds ListaItem entries to rows that show a thumbnail, Naziv and Oznaka, and makes each row
 * tappable. A tap first looks for a FrgTura tagged by its type name that holds the same item as an
 * "E" entry. If one exists, it pops back to that fragment and moves it to that index; otherwise it
 * opens FrgObjekat for the item's Id.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Com.Bumptech.Glide.Load.Resource.Bitmap;
using Android.Support.V7.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Request.Target;
using Com.Bumptech.Glide.Signature;
using Android.Support.V4.Content;

namespace Norvinia
{
    internal class ViewHolderLista : RecyclerView.ViewHolder
    {
        public LinearLayout LinListaItem { get; private set; }
        public ImageView ImgListaItem { get; private set; }
        public TextView TxtListaItem { get; private set; }
        public TextView TxtListaItem2 { get; private set; }
        /// <summary>
        /// Holds the handler last attached to LinListaItem, so a rebind can detach it before
        /// attaching the new one. Without it, a recycled row would run the clicks of every item it
        /// had shown before.
        /// </summary>
        public EventHandler LinListaItemClick { get; set; }

        public ViewHolderLista(View itemView) : base(itemView)
        {
            LinListaItem = itemView.FindViewById<LinearLayout>(Resource.Id.linListaItem);
            ImgListaItem = itemView.FindViewById<ImageView>(Resource.Id.imgListaItem);
            TxtListaItem = itemView.FindViewById<TextView>(Resource.Id.txtListaItem);
            TxtListaItem2 = itemView.FindViewById<TextView>(Resource.Id.txtListaItem2);
        }
    }

    internal class RecyclerAdapterLista : RecyclerView.Adapter
    {
        private Activity context;
        private List<ListaItem> listaListaItem;

        public RecyclerAdapterLista(Activity context, List<ListaItem> listaListaItem)
        {
            this.context = context;
            this.listaListaItem = listaListaItem;
        }

        /// <summary>
        /// A null list counts as zero rows.
        /// </summary>
        public override int ItemCount => listaListaItem?.Count ?? 0;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ViewHolderLista vh = holder as ViewHolderLista;
            RequestOptions options = new RequestOptions();
            // A time-based signature, as on the home screen, forces a fresh thumbnail load on
            // every bind.
            ObjectKey key = new ObjectKey(DateTime.Now.ToString(Shared.Razno.kulturaEnUs));
            options.InvokeSignature(key);
            Glide.With(context).Load(listaListaItem[position].ThumbnailUri).Apply(options).Into(vh.ImgListaItem);
            vh.TxtListaItem.Text = listaListaItem[position].Naziv;
            vh.TxtListaItem2.Text = listaListaItem[position].Oznaka;

            vh.LinListaItem.Click -= vh.LinListaItemClick;
            vh.LinListaItem.Click += vh.LinListaItemClick = (sender, e) =>
            {
                var id = listaListaItem[position].Id;
                Bundle data = new Bundle();
                // The FrgTura is looked up by the tag equal to its full type name. The type check
                // below guards the casts in case another fragment carries that tag.
                var fragment = ((Android.Support.V4.App.FragmentActivity)context).SupportFragmentManager.FindFragmentByTag(typeof(FrgTura).FullName);
                if (fragment != null)
                {
                    if (fragment.GetType() == typeof(FrgTura))
                    {
                        // Matches only entries of Tip "E" whose ObjekatId equals the tapped Id.
                        // FindIndex returns -1 when there is none.
                        var index = ((FrgTura)fragment).listaTuraItem.FindIndex(x => x.Tip == "E" && x.ObjekatId == id);
                        // PopBackStack with flag 0 pops the entries above the FrgTura entry but
                        // keeps that entry. PostaviIndex then moves the fragment to the matching
                        // item.
                        if (index > -1)
                        {
                            ((Android.Support.V4.App.FragmentActivity)context).SupportFragmentManager.PopBackStack(typeof(FrgTura).FullName, 0);
                            ((FrgTura)fragment).PostaviIndex(index);
                            return;
                        }
                    }
                }
                // Reached when no FrgTura is found or it lacks this item. Opens FrgObjekat with
                // type bundle_TueidObjekat and this Id.
                data.PutString(context.Resources.GetString(Resource.String.bundle_TipObjekta), context.Resources.GetString(Resource.String.bundle_TueidObjekat));
                data.PutInt(context.Resources.GetString(Resource.String.bundle_Id), id);
                Shared.Razno.PostaviFragment(context, ((Android.Support.V4.App.FragmentActivity)context).SupportFragmentManager, false, Resource.Id.frgOsnovaMasterContent, new FrgObjekat(), data, false, typeof(FrgObjekat).FullName, FragmentTransaction.TransitFragmentOpen, true, false, typeof(FrgObjekat).FullName);
            };
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = context.LayoutInflater.Inflate(Resource.Layout.RcvListaItem, parent, false);
            return new ViewHolderLista(view);
        }
    }
}
