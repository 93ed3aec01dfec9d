/*
 * Binds a list of tour items to RecyclerView rows that show a thumbnail and a name, and opens
 * FrgTura when a row is tapped. OnCreateViewHolder inflates a row, and ViewHolderTuraList caches
 * its views. OnBindViewHolder fills those views for a position and replaces the row's click
 * handler.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Load.Resource.Bitmap;
using Com.Bumptech.Glide.Load;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Request.Target;
using Com.Bumptech.Glide.Signature;
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Norvinia
{
    internal class ViewHolderTuraList: RecyclerView.ViewHolder
    {
        public LinearLayout LinListaItem { get; private set; }
        public ImageView ImgListaItem { get; private set; }
        public TextView TxtListaItem { get; private set; }
        public TextView TxtListaItem2 { get; private set; }
        /// <summary>
        /// Keeps the handler last attached to LinListaItem so that a rebind can detach it before
        /// attaching a new one.
        /// </summary>
        public EventHandler LinListaItemClick { get; set; }

        public ViewHolderTuraList(View itemView) : base(itemView)
        {
            LinListaItem = itemView.FindViewById<LinearLayout>(Resource.Id.linListaItem);
            ImgListaItem = itemView.FindViewById<ImageView>(Resource.Id.imgListaItem);
            TxtListaItem = itemView.FindViewById<TextView>(Resource.Id.txtListaItem);
            TxtListaItem2 = itemView.FindViewById<TextView>(Resource.Id.txtListaItem2);
        }
    }

    internal class RecyclerAdapterTuraList: RecyclerView.Adapter
    {
        Activity context;
        List<TuraItem> listaTuraItem;

        public RecyclerAdapterTuraList(Activity context, List<TuraItem> listaTuraItem)
        {
            this.context = context;
            this.listaTuraItem = listaTuraItem;
        }

        /// <summary>
        /// A null list counts as empty instead of throwing.
        /// </summary>
        public override int ItemCount => listaTuraItem?.Count ?? 0;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ViewHolderTuraList vh = holder as ViewHolderTuraList;

            RequestOptions requestOptions = new RequestOptions();
            // A signature built from the current time gives each bind a new cache key, so Glide
            // loads the thumbnail again rather than reusing an earlier cached copy.
            ObjectKey key = new ObjectKey(DateTime.Now.ToString(Razno.kulturaEnUs));
            requestOptions.InvokeSignature(key);
            Glide.With(context).Load(listaTuraItem[position].ThumbnailUri).Apply(requestOptions).Into(vh.ImgListaItem);

            vh.TxtListaItem.Text = listaTuraItem[position].Naziv;

            // Recycled holders are rebound to other positions. Without first removing the stored
            // handler, one tap would run the handler of every earlier bind.
            vh.LinListaItem.Click -= vh.LinListaItemClick;
            vh.LinListaItem.Click += vh.LinListaItemClick = (object sender, EventArgs e) =>
            {
                // The whole list and the tapped position go to FrgTura. For example, tapping the
                // third row passes position 2 along with all items.
                Bundle arguments = new Bundle();
                arguments.PutParcelableArrayList(context.Resources.GetString(Resource.String.key_favoriti), listaTuraItem.ToArray());
                arguments.PutInt(context.Resources.GetString(Resource.String.key_favoriti_position), position);
                // The context is cast to FragmentActivity for its fragment manager, and FrgTura is
                // placed in frgOsnovaMasterContent with the open transition.
                Shared.Razno.PostaviFragment(context, (context as FragmentActivity).SupportFragmentManager, false, Resource.Id.frgOsnovaMasterContent,
                    new FrgTura(), arguments, true, typeof(FrgTura).FullName, Android.Support.V4.App.FragmentTransaction.TransitFragmentOpen, true, typeof(FrgTura).FullName);
            };
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = context.LayoutInflater.Inflate(Resource.Layout.RecyclerItemTuraList, parent, false);
            return new ViewHolderTuraList(itemView);
        }
    }
}
