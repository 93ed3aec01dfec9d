/*
 * Builds content URIs that point into folders of the expansion zip file served by
 * ZipFileContentProvider. Every property reuses one static builder that already carries the
 * content scheme and the provider authority. Each property clears the builder's path and appends
 * fixed segments, so UriMp3, for example, ends in the path datastore/mp3 under that authority.
 */
using Android.Net;

using Google.Android.Vending.Expansion.ZipFile;

namespace Norvinia
{
	/// <summary>
	/// Putevi za resurse u ekspanzionoj datoteci.
	/// </summary>
	public static class Expansion
	{
		public const string SchemeExpansion = "content";

		private const string PathDatastore = "datastore";
		private const string PathSli = "sli";
		private const string PathWeb_s = "web_s";
		private const string PathEma_s = "ema_s";
		private const string PathMp3 = "mp3";
		private const string PathPhs = "photosphere";
		private const string PathTensor = "tensor";
		private const string PathOraaa = "oraaa";
		private const string PathLokac = "lokac";

		/// <summary>
		/// Tegula.
		/// </summary>
		public static string UriWeb_s
		{
			get
			{
				return UriBuilder.Path("").AppendPath(PathDatastore).AppendPath(PathSli).AppendPath(PathWeb_s).Build().ToString();
			}
		}

		/// <summary>
		/// Karta, minikarta i etiketa.
		/// </summary>
		public static string UriEma_s
		{
			get
			{
				return UriBuilder.Path("").AppendPath(PathDatastore).AppendPath(PathSli).AppendPath(PathEma_s).Build().ToString();
			}
		}

		/// <summary>
		/// Audio datoteka za eksponat.
		/// </summary>
		public static string UriMp3
		{
			get
			{
				return UriBuilder.Path("").AppendPath(PathDatastore).AppendPath(PathMp3).Build().ToString();
			}
		}

		/// <summary>
		/// Sve slike eksponata i panorame. I velike i sitne fotografije.
		/// </summary>
		public static string UriPhs
		{
			get
			{
				return UriBuilder.Path("").AppendPath(PathDatastore).AppendPath(PathPhs).Build().ToString();
			}
		}

		public static string UriOraaa
		{
			get
			{
				// The tensor paths sit directly under the authority, not under datastore.
				return UriBuilder.Path("").AppendPath(PathTensor).AppendPath(PathOraaa).Build().ToString();

			}
		}

		public static string UriLokac
		{
			get
			{
				return UriBuilder.Path("").AppendPath(PathTensor).AppendPath(PathLokac).Build().ToString();
			}
		}

		/// <summary>
		/// The builder is shared and changed by AppendPath, so each getter first calls Path("") to
		/// drop the segments left by the previous getter; without it the paths would pile up.
		/// </summary>
		private static Uri.Builder UriBuilder = new Uri.Builder().Scheme(SchemeExpansion).Authority(ZipFileContentProvider.ProviderAuthority);
	}
}
