/*
 * Shows one quiz question with its photo, HTML text, up to four answer buttons, a comment and a
 * next button, and keeps a running point total. A fresh fragment loads the whole quiz in one of
 * two ways. It reads it from the local database on a background thread, or it calls the web
 * service, whose completion event delivers a DataSet that KvizPrikaz turns into Tura and TuraItem
 * lists. Both paths end in KvizDataRead with item id 0. Moving on pushes a new FrgKviz carrying
 * the same KvizData, so later questions skip loading.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Preferences;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;

using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Load;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Signature;

using Norvinia.Mobile;

using Shared;
using SharedBasic;

namespace Norvinia
{
	public class FrgKviz : Fragment
	{
		/// <summary>
		/// Inflated once per fragment instance and returned again on later OnCreateView calls, so
		/// views, handlers and the loaded question are set up only once.
		/// </summary>
		View viewKviz;
		ImageView imgKviz;
		TextView txtKvizPitanje;
		Button btnKvizOdgovor1;
		Button btnKvizOdgovor2;
		Button btnKvizOdgovor3;
		Button btnKvizOdgovor4;
		TextView txtKvizKomentar;
		ImageButton ibtnKvizSledeci;
		LinearLayout linProgressRound;
		LinearLayout linGreska;
		Button btnPokusajPonovo;

		/// <summary>
		/// Web service client; results of KvizAsync arrive through its KvizCompleted event.
		/// </summary>
		Mobile.Mobile mobile;
		/// <summary>
		/// Last DataSet received from the web service.
		/// </summary>
		System.Data.DataSet ds;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			if (viewKviz == null)
			{
				viewKviz = inflater.Inflate(Resource.Layout.frg_kviz, container, false);
				imgKviz = viewKviz.FindViewById<ImageView>(Resource.Id.imgKviz);
				txtKvizPitanje = viewKviz.FindViewById<TextView>(Resource.Id.txtKvizPitanje);
				btnKvizOdgovor1 = viewKviz.FindViewById<Button>(Resource.Id.btnKvizOdgovor1);
				btnKvizOdgovor2 = viewKviz.FindViewById<Button>(Resource.Id.btnKvizOdgovor2);
				btnKvizOdgovor3 = viewKviz.FindViewById<Button>(Resource.Id.btnKvizOdgovor3);
				btnKvizOdgovor4 = viewKviz.FindViewById<Button>(Resource.Id.btnKvizOdgovor4);
				txtKvizKomentar = viewKviz.FindViewById<TextView>(Resource.Id.txtKvizKomentar);
				ibtnKvizSledeci = viewKviz.FindViewById<ImageButton>(Resource.Id.ibtnKvizSledeci);
				linProgressRound = viewKviz.FindViewById<LinearLayout>(Resource.Id.linProgressRound);
				linGreska = viewKviz.FindViewById<LinearLayout>(Resource.Id.linGreska);
				btnPokusajPonovo = viewKviz.FindViewById<Button>(Resource.Id.btnPokusajPonovo);
				btnPokusajPonovo.Click += BtnPokusajPonovo_Click;

				// The client and its completion handler are set up before KvizAll, so a web call
				// started there already has its result handled.
				mobile = new Mobile.Mobile
				{
					Url = Resources.GetString(Resource.String.webMobile),
				};

				mobile.KvizCompleted += Mobile_KvizCompleted;

				KvizAll();
			}
			return viewKviz;
		}

		private void BtnPokusajPonovo_Click(object sender, EventArgs e)    // Dodir
		{
			// Retrying repeats the same choice between the data in the arguments and a fresh load.
			KvizAll();
		}

		private void KvizAll()
		{
			// Arguments hold KvizData only when this fragment was pushed by the next button; then
			// the quiz already in memory is shown without loading it again.
			if (Arguments.GetParcelable(Resources.GetString(Resource.String.intentKvizData)) == null)
			{
				Kviz();
			}
			else
			{
				KvizData kvizData = (KvizData)Arguments.GetParcelable(Resources.GetString(Resource.String.intentKvizData));
				KvizDataRead(kvizData);
			}
		}

		private void KvizDataRead(KvizData kvizData)
		{
			try
			{
				int idStavke = kvizData.IdStavke;
				// Id 0 means the quiz is starting, so the first item in the list is shown.
				if (idStavke == 0)
					idStavke = kvizData.Kviz.Item2[0].Id;
				// An id missing from the list leaves stavka null, and the next access throws into
				// the catch below, which shows the error panel.
				var stavka = kvizData.Kviz.Item2.FirstOrDefault(y => y.Id == idStavke);

				RequestOptions requestOptions = new RequestOptions();
				// The signature is the current time as an en-US string, so each load gets a new
				// cache key and Glide fetches the photo again.
				ObjectKey signature = new ObjectKey(DateTime.Now.ToString(Razno.kulturaEnUs));
				requestOptions.InvokeSignature(signature);		// Da bi se osvežio cache.
				Glide.With(this).Load(stavka.FotoUri).Apply(requestOptions).Into(imgKviz);

				int bodovi = stavka.Bodovi;
				string pitanje = stavka.Pitanje.Trim();
				// The points text is appended before HTML parsing, so it is parsed as HTML
				// together with the question.
				pitanje += " (" + string.Format(Resources.GetString(Resource.String.kvizBodovi), bodovi) + ")";
				// The overload with FromHtmlOptions exists only from API 24 (N); older devices use
				// the single-argument form.
				if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
				{
					txtKvizPitanje.SetText(Android.Text.Html.FromHtml(pitanje, FromHtmlOptions.OptionUseCssColors), TextView.BufferType.Normal);
				}
				else
				{
					txtKvizPitanje.SetText(Android.Text.Html.FromHtml(pitanje), TextView.BufferType.Normal);
				}
				// Lets links inside the HTML question be tapped.
				txtKvizPitanje.MovementMethod = LinkMovementMethod.Instance;

				int tacanOdgovor = stavka.TacanOdgovor;

				string odgovor1 = stavka.Odgovor1;
				btnKvizOdgovor1.Text = odgovor1;
				// Invisible rather than Gone, so an empty answer keeps its place and the other
				// buttons do not shift.
				btnKvizOdgovor1.Visibility = odgovor1.Length > 0 ? ViewStates.Visible : ViewStates.Invisible;
				// Each handler passes its own position, the correct position and this item's
				// points. kvizData is one shared object that travels on to the next fragment, so
				// points added here carry over.
				btnKvizOdgovor1.Click += (sender, e) => { Odgovor(sender, 1, tacanOdgovor, ref kvizData, bodovi); };

				string odgovor2 = stavka.Odgovor2;
				btnKvizOdgovor2.Text = odgovor2;
				btnKvizOdgovor2.Visibility = odgovor2.Length > 0 ? ViewStates.Visible : ViewStates.Invisible;
				btnKvizOdgovor2.Click += (sender, e) => { Odgovor(sender, 2, tacanOdgovor, ref kvizData, bodovi); };

				string odgovor3 = stavka.Odgovor3;
				btnKvizOdgovor3.Text = odgovor3;
				btnKvizOdgovor3.Visibility = odgovor3.Length > 0 ? ViewStates.Visible : ViewStates.Invisible;
				btnKvizOdgovor3.Click += (sender, e) => { Odgovor(sender, 3, tacanOdgovor, ref kvizData, bodovi); };

				string odgovor4 = stavka.Odgovor4;
				btnKvizOdgovor4.Text = odgovor4;
				btnKvizOdgovor4.Visibility = odgovor4.Length > 0 ? ViewStates.Visible : ViewStates.Invisible;
				btnKvizOdgovor4.Click += (sender, e) => { Odgovor(sender, 4, tacanOdgovor, ref kvizData, bodovi); };

				string komentar = stavka.Komentar.Trim();
				if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
				{
					txtKvizKomentar.SetText(Android.Text.Html.FromHtml(komentar, FromHtmlOptions.OptionUseCssColors), TextView.BufferType.Normal);
				}
				else
				{
					txtKvizKomentar.SetText(Android.Text.Html.FromHtml(komentar), TextView.BufferType.Normal);
				}
				txtKvizKomentar.MovementMethod = LinkMovementMethod.Instance;

				// Shown only after an answer is chosen, see Odgovor.
				ibtnKvizSledeci.Click += (sender, e) =>		// Sledeće pitanje.
				{
					int idStavkeSledeci = 0;
					// Finds the current item's index and goes to the one after it. With ids 7, 9,
					// 12 and current id 9, the index is 1, below 2, so id 12 is shown next. With
					// current id 12 the quiz has ended.
					for (int i = 0; i < kvizData.Kviz.Item2.Count; i++)
					{
						if (idStavke == kvizData.Kviz.Item2[i].Id)
						{
							if (i < kvizData.Kviz.Item2.Count - 1)
							{
								idStavkeSledeci = kvizData.Kviz.Item2[i + 1].Id;
								Bundle bnd = new Bundle();
								// The same KvizData, with its point total, is updated and passed
								// on; the new fragment's KvizAll finds it and calls KvizDataRead
								// directly.
								kvizData.IdStavke = idStavkeSledeci;
								bnd.PutParcelable(Resources.GetString(Resource.String.intentKvizData), kvizData);
								bnd.PutInt(Resources.GetString(Resource.String.intentIdEkran), idStavkeSledeci);

								Razno.PostaviFragment(
									context: Context,
									fragmentManager: ((FragmentActivity)Context).SupportFragmentManager,
									clearBackStack: false,
									containerViewId: Resource.Id.frgOsnovaMasterContent,
									fragment: new FrgKviz(),
									argumenti: bnd,
									AllowOptimization: true,
									tag: typeof(FrgKviz).FullName,
									transit: FragmentTransaction.TransitFragmentFade,
									addToBackStack: true,
									name: typeof(FrgKviz).FullName
								);
								return;
							}
							else
							{
								// On the last item the dialog shows the quiz name and BodoviZbir;
								// OK leaves through the back button handling.
								new AlertDialog.Builder(Activity)
									.SetTitle(kvizData.Kviz.Item1[0].Naziv)
									.SetMessage(string.Format(Resources.GetString(Resource.String.kvizBodoviSve), kvizData.BodoviZbir))
									.SetPositiveButton(Resource.String.kvizBodoviOk, (alert, args) => Activity.OnBackPressed())
									.Show();
								return;
							}
						}
					}
				};
			}
			catch (Exception ex)    // Uhvatio exception.
			{
				// Any failure while filling the screen shows the retry panel and is logged.
				linGreska.Visibility = ViewStates.Visible;
				Razno.LogError(Context, this.GetType(), MethodInfo.GetCurrentMethod(), ex);
			}
			finally
			{
				// The spinner is hidden whether filling succeeded or failed.
				linProgressRound.Visibility = ViewStates.Gone;
			}
		}

		/// <summary>
		/// Colors the chosen button red if it is wrong, or adds the points if it is right. It
		/// always colors the correct button green and then locks all answers. Example: choose 2
		/// when 3 is right, and 2 turns red, 3 turns green, and nothing is added. Choose 3 and you
		/// get no red, the points are added, and 3 turns green.
		/// </summary>
		private void Odgovor(object sender, int odgovor, int tacanOdgovor, ref KvizData kvizData, int poeni)
		{
			Color colorTacan = Color.DarkGreen;
			Color colorNetacan = Color.Red;

			if (odgovor != tacanOdgovor)		// Sa netačne.
				switch (odgovor)
				{
					case 1:
						btnKvizOdgovor1.BackgroundTintList = ColorStateList.ValueOf(colorNetacan);
						break;
					case 2:
						btnKvizOdgovor2.BackgroundTintList = ColorStateList.ValueOf(colorNetacan);
						break;
					case 3:
						btnKvizOdgovor3.BackgroundTintList = ColorStateList.ValueOf(colorNetacan);
						break;
					case 4:
						btnKvizOdgovor4.BackgroundTintList = ColorStateList.ValueOf(colorNetacan);
						break;
					default:    // Ili je 0.
						break;
				}
			else
				kvizData.BodoviZbir += poeni;

			// A correct answer outside 1 to 4 marks no button green, and any choice then counts as
			// wrong.
			switch (tacanOdgovor)      // Sa tačne.
			{
				case 1:
					btnKvizOdgovor1.BackgroundTintList = ColorStateList.ValueOf(colorTacan);
					break;
				case 2:
					btnKvizOdgovor2.BackgroundTintList = ColorStateList.ValueOf(colorTacan);
					break;
				case 3:
					btnKvizOdgovor3.BackgroundTintList = ColorStateList.ValueOf(colorTacan);
					break;
				case 4:
					btnKvizOdgovor4.BackgroundTintList = ColorStateList.ValueOf(colorTacan);
					break;
			}

			// Disabling all buttons stops a second tap from adding the points again.
			btnKvizOdgovor1.Enabled = false;
			btnKvizOdgovor2.Enabled = false;
			btnKvizOdgovor3.Enabled = false;
			btnKvizOdgovor4.Enabled = false;
			txtKvizKomentar.Visibility = ViewStates.Visible;
			ibtnKvizSledeci.Visibility = ViewStates.Visible;
		}

		/// <summary>
		/// Builds the quiz from the web DataSet only when both the Kviz and KvizStavke tables have
		/// rows. Otherwise the kviz passed in is used as is; from the database path that is the
		/// loaded tuple, and from the web path it is null.
		/// </summary>
		private void KvizPrikaz(System.Data.DataSet ds, Tuple<System.Collections.Generic.List<Tura>, System.Collections.Generic.List<TuraItem>> kviz)
		{
			if (ds != null && ds.Tables.Count > 0)
			{
				if (ds.Tables["Kviz"]?.Rows.Count > 0)
				{
					if (ds.Tables["KvizStavke"]?.Rows.Count > 0)
					{	// Tura.
						var svaTure = new System.Collections.Generic.List<Tura>();
						foreach (System.Data.DataRow rw in ds.Tables["Kviz"].Rows)
						{
							// Column values go through TryInt, TryBool and TryDouble with 0, false
							// or 0d given as the default.
							svaTure.Add(new Tura
							{
								Id = rw["Id"].TryInt(0).Value,
								Oznaka = rw["Oznaka"].ToString(),
								Naziv = rw["Naziv"].ToString(),
								Opis = rw["Opis"].ToString(),
								Audio = rw["Audio"].TryBool(false).Value,
								Decija = rw["Decija"].TryBool(false).Value,
								Znakovna = rw["Znakovna"].TryBool(false).Value,
								Cena = rw["Cena"].TryDouble(0d).Value,
								Share = rw["Share"].ToString(),
								FotoUri = rw["FotoUri"].ToString(),
							});
						}

						// Stavke ture.
						var svaStavke = new System.Collections.Generic.List<TuraItem>();
						foreach (System.Data.DataRow rw in ds.Tables["KvizStavke"].Rows)
						{
							svaStavke.Add(new TuraItem
							{
								Id = rw["Id"].TryInt(0).Value,
								Oznaka = rw["Oznaka"].ToString(),
								Pitanje = rw["Pitanje"].ToString(),
								Odgovor1 = rw["Odgovor1"].ToString(),
								Odgovor2 = rw["Odgovor2"].ToString(),
								Odgovor3 = rw["Odgovor3"].ToString(),
								Odgovor4 = rw["Odgovor4"].ToString(),
								TacanOdgovor = rw["TacanOdgovor"].TryInt(0).Value,
								Komentar = rw["Komentar"].ToString(),
								Bodovi = rw["Bodovi"].TryInt(0).Value,
								Tip = rw["Tip"].ToString(),
								FotoUri = rw["FotoUri"].ToString(),
							});
						}

						// Replaces the parameter, so the web result takes the place of the null
						// that was passed in.
						kviz = new Tuple<System.Collections.Generic.List<Tura>, System.Collections.Generic.List<TuraItem>>(svaTure, svaStavke);
					}
				}
			}

			// Starts at item id 0, which KvizDataRead turns into the first item.
			KvizDataRead(new KvizData(kviz, 0));
		}

		private void Mobile_KvizCompleted(object sender, KvizCompletedEventArgs e)
		{
			try
			{
				// Any exception from reading the result or building the quiz goes to the catch
				// below.
				ds = e.Result;
				KvizPrikaz(ds, null);
			}
			catch (Exception ex)    // Uhvatio exception.
			{
				linGreska.Visibility = ViewStates.Visible;
				Razno.LogError(Context, this.GetType(), MethodInfo.GetCurrentMethod(), ex);
			}
			finally
			{
				linProgressRound.Visibility = ViewStates.Gone;
			}
		}

		/// <summary>
		/// Loads the quiz for the tour id from the arguments (0 if missing) in the language saved
		/// in preferences, falling back to the default language resource. async void, so failures
		/// are handled only by this method's catch.
		/// </summary>
		private async void Kviz()
		{
			try
			{
				// The baza flag chooses the local database over the web service; the web branch
				// returns at once and finishes in Mobile_KvizCompleted.
				if (Resources.GetBoolean(Resource.Boolean.baza))
				{
					Tuple<System.Collections.Generic.List<Tura>, System.Collections.Generic.List<TuraItem>> kviz = null;

					// The database query runs off the UI thread; after the await, the UI is
					// updated back on the calling context.
					await System.Threading.Tasks.Task.Run(() =>
					{
						kviz = Baza.Tura(
							  UstanovaOznaka: Resources.GetString(Resource.String.tableTura),
							  TuraTip: Baza.TuraTip.Kviz,
							  TuraId: Arguments.GetInt(Resources.GetString(Resource.String.intentIdEkran), 0),
							  EksponatiId: null,
							  LanguageCode: PreferenceManager.GetDefaultSharedPreferences(Activity).GetString(
								  key: Context.Resources.GetString(Resource.String.sharedJezik),
								  defValue: Resources.GetString(Resource.String.jezikPodrazumevani)
							  )
						);
					});

					KvizPrikaz(null, kviz);
					// KvizDataRead already hides the spinner in its finally block; this repeats
					// it.
					linProgressRound.Visibility = ViewStates.Gone;
				}
				else
					mobile.KvizAsync(
								tura: Resources.GetString(Resource.String.webTura),
								idStavke: Arguments.GetInt(Resources.GetString(Resource.String.intentIdEkran), 0),
								jezik: PreferenceManager.GetDefaultSharedPreferences(Activity).GetString(
									key: Context.Resources.GetString(Resource.String.sharedJezik),
									defValue: Resources.GetString(Resource.String.jezikPodrazumevani)
								),
								state: null
							);
			}
			catch (Exception ex)
			{
				// Covers failures in either branch before any result arrives.
				linProgressRound.Visibility = ViewStates.Gone;
				linGreska.Visibility = ViewStates.Visible;
				Razno.LogError(this.Context, this.GetType(), System.Reflection.MethodBase.GetCurrentMethod(), ex);
			}
		}
	}
}
