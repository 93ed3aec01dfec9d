using Android.OS;
using Android.Runtime;
using Java.Interop;
using System;
using System.Collections.Generic;

namespace Norvinia
{
	/// <summary>
	/// Naziv i Stavke kviza treba uneti pre prikaza na ekranu.
	/// </summary>
	public class KvizData : Java.Lang.Object, IParcelable
	{
		/// <summary>
		/// Naziv i stavke kviza.
		/// </summary>
		public Tuple<List<Tura>, List<TuraItem>> Kviz { get; private set; }

		/// <summary>
		/// Na kom pitanju je korisnik.
		/// </summary>
		public int IdStavke { get; set; }

		/// <summary>
		/// Broj već prikupljenih bodova.
		/// </summary>
		public int BodoviZbir { get; set; }

		/// <summary>
		/// BodoviZbir is not set here, so every new KvizData starts with zero collected points.
		/// </summary>
		public KvizData(Tuple<List<Tura>, List<TuraItem>> Kviz, int IdStavke)
		{
			this.Kviz = Kviz;
			this.IdStavke = IdStavke;
		}

		/// <summary>
		/// Zero: the parceled contents include no file descriptors.
		/// </summary>
		public int DescribeContents() => 0;

		public void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags)
		{
		}
	}
}
