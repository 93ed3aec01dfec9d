using System;

namespace Norvinia
{
	public class Ustanova
	{
		/// <summary>
		/// Naziv ustanove, izložbe.
		/// </summary>
		public string Naziv { get; set; }

		/// <summary>
		/// Geografska širina lokacije, i geografska dužina lokacije.
		/// </summary>
		public double? GpsN { get; set; }
		/// <summary>
		/// Both coordinates are nullable, so a missing position stays distinct from 0.0, which is
		/// itself a valid latitude and longitude.
		/// </summary>
		public double? GpsE { get; set; }

		/// <summary>
		/// Uri slike.
		/// </summary>
		public string FotoUri { get; set; }

		/// <summary>
		/// Oznaka digitelnog objekta.
		/// </summary>
		public string DopOznaka { get; set; }

		/// <summary>
		/// Naziv digitalnog objekta.
		/// </summary>
		public string DopNaziv { get; set; }

		/// <summary>
		/// Prevod metapodataka.
		/// </summary>
		public string Prevod { get; set; }
	}

	public class Mapa
	{
		/// <summary>
		/// Naziv mape.
		/// </summary>
		public string Naziv { get; set; }

		/// <summary>
		/// URI slike mape.
		/// </summary>
		public string MapaUri { get; set; }
	}

	public class MapaTacka
	{
		/// <summary>
		/// Id.
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// Oznaka.
		/// </summary>
		public string Oznaka { get; set; }

		/// <summary>
		/// Naziv.
		/// </summary>
		public string Naziv { get; set; }

		/// <summary>
		/// X koordinata.
		/// </summary>
		public int X { get; set; }

		/// <summary>
		/// Y koordinata.
		/// </summary>
		public int Y { get; set; }

		/// <summary>
		/// URI umanjene fotografije.
		/// </summary>
		public string ThumbnailUri { get; set; }

		/// <summary>
		/// URI overlay slike.
		/// </summary>
		public string OverlayUri { get; set; }

		/// <summary>
		/// URI panorame.
		/// </summary>
		public string PanoramaUri { get; set; }
	}

	/// <summary>
	/// Adds no members; the separate type only tells Prostor points apart from Eksponat points that
	/// share MapaTacka's fields.
	/// </summary>
	public class Prostor : MapaTacka
	{
	}

	public class Eksponat : MapaTacka
	{
	}

	public class Tura
	{
		public int Id { get; set; }

		public string Oznaka { get; set; }

		public string Naziv { get; set; }

		public string Opis { get; set; }

		public bool Audio { get; set; }

		public bool Decija { get; set; }

		public bool Znakovna { get; set; }

		public double Cena { get; set; }

		public string Share { get; set; }

		public string FotoUri { get; set; }

		public bool Favorit { get; set; }

		/// <summary>
		/// Nullable, unlike Id, so code reading Broj has to handle a missing value.
		/// </summary>
		public int? Broj { get; set; }
	}

	public class ListaItem
	{
		/// <summary>
		/// Id eksponata.
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// Oznaka eksponata.
		/// </summary>
		public string Oznaka { get; set; }

		/// <summary>
		/// Naziv eksponata.
		/// </summary>
		public string Naziv { get; set; }

		/// <summary>
		/// Opis eksponata.
		/// </summary>
		public string Opis { get; set; }

		/// <summary>
		/// URI low-res slike eksponata.
		/// </summary>
		public string ThumbnailUri { get; set; }
	}

	public class Objekat
	{
		public int Id { get; set; }

		public int MrId { get; set; }

		public string Oznaka { get; set; }

		public string Naziv { get; set; }

		public string Opis { get; set; }

		public string Kolekcija { get; set; }

		public string Prostor { get; set; }

		public int X { get; set; }

		public int Y { get; set; }

		public string Share { get; set; }

		/// <summary>
		/// URI slike.
		/// </summary>
		public string FotoUri { get; set; }

		/// <summary>
		/// URI ozvučenja sa mp3.
		/// </summary>
		public string AudioUri { get; set; }

		/// <summary>
		/// Broj eksponata u kolekciji.
		/// </summary>
		public int BrojEksponata { get; set; }

		/// <summary>
		/// The previous and next links are nullable; each Id is paired with the Naziv field that
		/// follows it.
		/// </summary>
		public int? IdPrethodni { get; set; }

		public string NazivPrethodni { get; set; }

		public int? IdSledeci { get; set; }

		public string NazivSledeci { get; set; }
	}

	public class Video
	{
		/// <summary>
		/// Naziv videa.
		/// </summary>
		public string Naziv { get; set; }

		/// <summary>
		/// URI video fajla.
		/// </summary>
		public string VideoUri { get; set; }
	}

	/// <summary>
	/// Stavke Ture i Kviza.
	/// </summary>
	public class TuraItem : Java.Lang.Object, Android.OS.IParcelable
	{
		/// <summary>
		/// One type serves both tour and quiz items, so tour fields such as Trajanje and ObjekatId
		/// sit beside quiz fields such as Pitanje and TacanOdgovor.
		/// </summary>
		public int Id { get; set; }

		public string Oznaka { get; set; }

		public string Naziv { get; set; }

		public string Opis { get; set; }

		/// <summary>
		/// Tip is a string here but an int in KvizItem, so moving data between the two types needs
		/// an explicit mapping.
		/// </summary>
		public string Tip { get; set; }

		public int? ObjekatId { get; set; }

		public int? Trajanje { get; set; }

		public string ThumbnailUri { get; set; }

		public string Pitanje { get; set; }

		public string Odgovor1 { get; set; }

		public string Odgovor2 { get; set; }

		public string Odgovor3 { get; set; }

		public string Odgovor4 { get; set; }

		public int TacanOdgovor { get; set; }

		public string Komentar { get; set; }

		public int Bodovi { get; set; }

		public string FotoUri { get; set; }

		/// <summary>
		/// Zero: the parceled contents include no file descriptors.
		/// </summary>
		public int DescribeContents()
		{
			return 0;
		}

		public void WriteToParcel(Android.OS.Parcel dest, [Android.Runtime.GeneratedEnum] Android.OS.ParcelableWriteFlags flags)
		{
		}
	}

	/// <summary>
	/// Stavke Ture i Kviza.
	/// </summary>
	public class KvizItem
	{
		public int Id { get; set; }

		public string Oznaka { get; set; }

		public string Pitanje { get; set; }

		public string Odgovor1 { get; set; }

		public string Odgovor2 { get; set; }

		public string Odgovor3 { get; set; }

		public string Odgovor4 { get; set; }

		public int TacanOdgovor { get; set; }

		public string Komentar { get; set; }

		public int Bodovi { get; set; }

		/// <summary>
		/// An int here, while TuraItem.Tip is a string.
		/// </summary>
		public int Tip { get; set; }

		public string FotoUri { get; set; }
	}
}
