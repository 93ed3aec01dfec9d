using Android.App;
using Android.Content;

using Google.Android.Vending.Expansion.ZipFile;

namespace Norvinia
{
	/// <summary>
	/// U paketu ContentProvider, zbog pristupa preko Uri-a.
	/// </summary>
	[ContentProvider(new[] { ProviderAuthority }, Exported = false)]
	[MetaData("mainVersion", Value = "1")]
	[MetaData("patchVersion", Value = "1")]
	public class ZipFileContentProvider : APEZProvider
	{
		/// <summary>
		/// Authority, predefinišem potpunu šemu koja će se prihvatati kao kontent iz
		/// ekspanzione datoteke.
		/// </summary>
		internal const string ProviderAuthority = "example.norvinia.ZipFileContentProvider";

		// Returns the same constant the ContentProvider attribute registers, so the reported and
		// registered authorities always match.
		public override string Authority { get { return ProviderAuthority; } }
	}
}
