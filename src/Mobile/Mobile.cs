/*
 * A client for the Mobile web service. Each XxxAsync method packs its named arguments into a tuple
 * array and passes InvokeAsync a callback that raises the matching XxxCompleted event. InvokeAsync
 * flattens the arguments into a form body, POSTs it to Url plus "/" plus the method name on a
 * thread-pool task through one shared HttpClient, and reads the reply as a DataSet. It then posts
 * the outcome back through an AsyncOperation captured on the calling thread. Handlers get either
 * the DataSet through Result or the stored exception, which Result rethrows. Url has to be set
 * before any call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Norvinia.Mobile
{
    /// <summary>
    /// Proxy web servisa Mobile (Add Web Reference, skraćen): poziva metode preko ASMX HTTP POST-a
    /// (application/x-www-form-urlencoded na Url/Metoda) i čita vraćeni DataSet.
    /// </summary>
    public partial class Mobile
    {
        /// <summary>
        /// One static client serves every instance and call, so connections are reused. It must not
        /// be disposed per request.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient();

        /// <summary>
        /// The method name is appended after a slash with no trimming: a Url of "x" gives
        /// "x/Ustanova", and a Url ending in "/" gives a double slash.
        /// </summary>
        public string Url { get; set; }

        public event EventHandler<UstanovaCompletedEventArgs> UstanovaCompleted;

        /// <summary>
        /// userState is passed both to the operation and to the event args, so a handler can tell
        /// overlapping Ustanova calls apart.
        /// </summary>
        public void UstanovaAsync(string hash, int verzija, string ustanova, string jezik, object userState)
        {
            InvokeAsync("Ustanova", new (string, object)[] { ("hash", hash), ("verzija", verzija), ("ustanova", ustanova), ("jezik", jezik) }, (rezultat, greska) => UstanovaCompleted?.Invoke(this, new UstanovaCompletedEventArgs(rezultat, greska, userState)), userState);
        }

        public event EventHandler<PretragaCompletedEventArgs> PretragaCompleted;

        /// <summary>
        /// This call passes null as the state, so completed Pretraga events carry no UserState and
        /// overlapping searches can't be told apart by it.
        /// </summary>
        public void PretragaAsync(string hash, int verzija, string ustanova, NivoPublikacije nivoPublikacije, string pretraga, string jezik)
        {
            InvokeAsync("Pretraga", new (string, object)[] { ("hash", hash), ("verzija", verzija), ("ustanova", ustanova), ("nivoPublikacije", nivoPublikacije), ("pretraga", pretraga), ("jezik", jezik) }, (rezultat, greska) => PretragaCompleted?.Invoke(this, new PretragaCompletedEventArgs(rezultat, greska, null)), null);
        }

        public event EventHandler<EksponatiObjekatCompletedEventArgs> EksponatiObjekatCompleted;

        public void EksponatiObjekatAsync(string hash, int verzija, string ustanova, ObjekatTip objekatTip, NivoPublikacije nivoPublikacije, int idObjekat, string jezik, object userState)
        {
            InvokeAsync("EksponatiObjekat", new (string, object)[] { ("hash", hash), ("verzija", verzija), ("ustanova", ustanova), ("objekatTip", objekatTip), ("nivoPublikacije", nivoPublikacije), ("idObjekat", idObjekat), ("jezik", jezik) }, (rezultat, greska) => EksponatiObjekatCompleted?.Invoke(this, new EksponatiObjekatCompletedEventArgs(rezultat, greska, userState)), userState);
        }

        public event EventHandler<TureCompletedEventArgs> TureCompleted;

        public void TureAsync(string hash, int verzija, string ustanova, string jezik)
        {
            InvokeAsync("Ture", new (string, object)[] { ("hash", hash), ("verzija", verzija), ("ustanova", ustanova), ("jezik", jezik) }, (rezultat, greska) => TureCompleted?.Invoke(this, new TureCompletedEventArgs(rezultat, greska, null)), null);
        }

        public event EventHandler<IzlozbeCompletedEventArgs> IzlozbeCompleted;

        public void IzlozbeAsync(string hash, int verzija, string ustanova, string jezik)
        {
            InvokeAsync("Izlozbe", new (string, object)[] { ("hash", hash), ("verzija", verzija), ("ustanova", ustanova), ("jezik", jezik) }, (rezultat, greska) => IzlozbeCompleted?.Invoke(this, new IzlozbeCompletedEventArgs(rezultat, greska, null)), null);
        }

        public event EventHandler<KvizoviCompletedEventArgs> KvizoviCompleted;

        public void KvizoviAsync(string hash, int verzija, string ustanova, string jezik)
        {
            InvokeAsync("Kvizovi", new (string, object)[] { ("hash", hash), ("verzija", verzija), ("ustanova", ustanova), ("jezik", jezik) }, (rezultat, greska) => KvizoviCompleted?.Invoke(this, new KvizoviCompletedEventArgs(rezultat, greska, null)), null);
        }

        public event EventHandler<TuraCompletedEventArgs> TuraCompleted;

        /// <summary>
        /// The array goes out as repeated fields: {3, 7} gives eksponatiId=3&amp;eksponatiId=7. A
        /// null array is left out of the form entirely.
        /// </summary>
        public void TuraAsync(string hash, int verzija, int[] eksponatiId, string jezik)
        {
            InvokeAsync("Tura", new (string, object)[] { ("hash", hash), ("verzija", verzija), ("eksponatiId", eksponatiId), ("jezik", jezik) }, (rezultat, greska) => TuraCompleted?.Invoke(this, new TuraCompletedEventArgs(rezultat, greska, null)), null);
        }

        public event EventHandler<IzlozbaCompletedEventArgs> IzlozbaCompleted;

        /// <summary>
        /// Unlike most calls, this one sends no verzija or ustanova.
        /// </summary>
        public void IzlozbaAsync(string hash, int idIzlozbe, string jezik)
        {
            InvokeAsync("Izlozba", new (string, object)[] { ("hash", hash), ("idIzlozbe", idIzlozbe), ("jezik", jezik) }, (rezultat, greska) => IzlozbaCompleted?.Invoke(this, new IzlozbaCompletedEventArgs(rezultat, greska, null)), null);
        }

        public event EventHandler<KvizCompletedEventArgs> KvizCompleted;

        /// <summary>
        /// This call sends "tura" where the others send "hash", and it passes its own state
        /// through.
        /// </summary>
        public void KvizAsync(string tura, int idStavke, string jezik, object state)
        {
            InvokeAsync("Kviz", new (string, object)[] { ("tura", tura), ("idStavke", idStavke), ("jezik", jezik) }, (rezultat, greska) => KvizCompleted?.Invoke(this, new KvizCompletedEventArgs(rezultat, greska, state)), state);
        }

        public event EventHandler<FotoGalerijaCompletedEventArgs> FotoGalerijaCompleted;

        public void FotoGalerijaAsync(string hash, int idObjekat, string jezik, object userState)
        {
            InvokeAsync("FotoGalerija", new (string, object)[] { ("hash", hash), ("idObjekat", idObjekat), ("jezik", jezik) }, (rezultat, greska) => FotoGalerijaCompleted?.Invoke(this, new FotoGalerijaCompletedEventArgs(rezultat, greska, userState)), userState);
        }

        public event EventHandler<ObjekatCompletedEventArgs> ObjekatCompleted;

        /// <summary>
        /// Enum arguments are sent by member name, so Izvor.AndroidBle goes out as "AndroidBle".
        /// </summary>
        public void ObjekatAsync(string hash, int verzija, string ustanova, Izvor izvor, ObjekatTip objekatTip, NivoPublikacije nivoPublikacije, int idObjekat, int idStavkeTure, string jezik)
        {
            InvokeAsync("Objekat", new (string, object)[] { ("hash", hash), ("verzija", verzija), ("ustanova", ustanova), ("izvor", izvor), ("objekatTip", objekatTip), ("nivoPublikacije", nivoPublikacije), ("idObjekat", idObjekat), ("idStavkeTure", idStavkeTure), ("jezik", jezik) }, (rezultat, greska) => ObjekatCompleted?.Invoke(this, new ObjekatCompletedEventArgs(rezultat, greska, null)), null);
        }

        public event EventHandler<MapaV2CompletedEventArgs> MapaV2Completed;

        /// <summary>
        /// Each ObjekatId element is formatted by Tekst as "Tip:Id", one repeated objektiId field
        /// per element.
        /// </summary>
        public void MapaV2Async(string hash, int verzija, string ustanova, NivoPublikacije nivoPublikacije, ObjekatId[] objektiId, string jezik)
        {
            InvokeAsync("MapaV2", new (string, object)[] { ("hash", hash), ("verzija", verzija), ("ustanova", ustanova), ("nivoPublikacije", nivoPublikacije), ("objektiId", objektiId), ("jezik", jezik) }, (rezultat, greska) => MapaV2Completed?.Invoke(this, new MapaV2CompletedEventArgs(rezultat, greska, null)), null);
        }

        /// <summary>
        /// Šalje parametre metode na Url/Metoda u pozadini; završetak javlja na SynchronizationContext-u pozivaoca.
        /// </summary>
        private void InvokeAsync(string methodName, (string, object)[] parametri, Action<DataSet, Exception> completed, object userState)
        {
            // This is created on the caller's thread, so it captures that thread's
            // SynchronizationContext. It must happen before Task.Run for completion to come back
            // to the UI thread.
            AsyncOperation asyncOperation = AsyncOperationManager.CreateOperation(userState);
            List<KeyValuePair<string, string>> forma = new List<KeyValuePair<string, string>>();
            // The form is built synchronously, before the task starts, so it holds the argument
            // values as they were at call time.
            foreach ((string naziv, object vrednost) in parametri)
            {
                // A string is not an Array, so it is sent whole. A null element inside an array
                // becomes an empty value, because Convert.ToString returns an empty string for
                // null.
                if (vrednost is Array niz)
                {
                    foreach (object element in niz)
                    {
                        forma.Add(new KeyValuePair<string, string>(naziv, Tekst(element)));
                    }
                }
                else if (vrednost != null)
                {
                    forma.Add(new KeyValuePair<string, string>(naziv, Tekst(vrednost)));
                }
            }
            string url = Url + "/" + methodName;

            Task.Run(async () =>
            {
                DataSet rezultat = null;
                Exception greska = null;
                try
                {
                    using (HttpResponseMessage response = await httpClient.PostAsync(url, new FormUrlEncodedContent(forma)))
                    {
                        // A non-2xx status throws HttpRequestException here. The catch turns it
                        // into the error reported to the handler.
                        response.EnsureSuccessStatusCode();
                        using (Stream stream = await response.Content.ReadAsStreamAsync())
                        {
                            // The body is read as a DataSet element in the tempuri.org namespace.
                            // Any other shape makes Deserialize throw InvalidOperationException,
                            // which is then reported the same way.
                            rezultat = (DataSet)new XmlSerializer(typeof(DataSet), "http://tempuri.org/").Deserialize(stream);
                        }
                    }
                }
                catch (Exception ex)
                {
                    greska = ex;
                }
                // Completion is posted once per call, on success and on failure alike.
                // PostOperationCompleted also ends the operation, so nothing more can be posted on
                // it.
                asyncOperation.PostOperationCompleted(_ => completed(rezultat, greska), null);
            });
        }

        /// <summary>
        /// Values are turned into form text here. An ObjekatId with Eksponat and 42 gives
        /// "Eksponat:42". Everything else uses the invariant culture, so numbers are never written
        /// with the device's locale separators.
        /// </summary>
        private static string Tekst(object vrednost)
        {
            if (vrednost is ObjekatId objekatId)
            {
                return objekatId.ObjekatTip + ":" + objekatId.Id.ToString(CultureInfo.InvariantCulture);
            }
            return Convert.ToString(vrednost, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Members are sent by name, so renaming one changes what the service receives.
    /// </summary>
    public enum ObjekatTip
    {
        Prostor,
        Eksponat,
        Tranzicija,
        Turski,
        Ekspozicije
    }

    public enum NivoPublikacije
    {
        JavniIInterni
    }

    public enum Izvor
    {
        Android,
        AndroidQr,
        AndroidBle
    }

    public partial class ObjekatId
    {
        public ObjekatTip ObjekatTip { get; set; }

        public int Id { get; set; }
    }

    /// <summary>
    /// Završetak poziva koji vraća DataSet.
    /// </summary>
    public partial class DataSetCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// Cancelled is always passed as false, so only Error and UserState come from the call.
        /// </summary>
        private readonly DataSet result;

        internal DataSetCompletedEventArgs(DataSet result, Exception exception, object userState) : base(exception, false, userState)
        {
            this.result = result;
        }

        /// <summary>
        /// RaiseExceptionIfNecessary throws a TargetInvocationException wrapping Error when a call
        /// failed. Handlers should check Error before reading Result.
        /// </summary>
        public DataSet Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return result;
            }
        }
    }

    public partial class UstanovaCompletedEventArgs : DataSetCompletedEventArgs
    {
        /// <summary>
        /// This class and its siblings below add nothing to DataSetCompletedEventArgs. They only
        /// give each completed event its own argument type.
        /// </summary>
        internal UstanovaCompletedEventArgs(DataSet result, Exception exception, object userState) : base(result, exception, userState)
        {
        }
    }

    public partial class PretragaCompletedEventArgs : DataSetCompletedEventArgs
    {
        internal PretragaCompletedEventArgs(DataSet result, Exception exception, object userState) : base(result, exception, userState)
        {
        }
    }

    public partial class EksponatiObjekatCompletedEventArgs : DataSetCompletedEventArgs
    {
        internal EksponatiObjekatCompletedEventArgs(DataSet result, Exception exception, object userState) : base(result, exception, userState)
        {
        }
    }

    public partial class TureCompletedEventArgs : DataSetCompletedEventArgs
    {
        internal TureCompletedEventArgs(DataSet result, Exception exception, object userState) : base(result, exception, userState)
        {
        }
    }

    public partial class IzlozbeCompletedEventArgs : DataSetCompletedEventArgs
    {
        internal IzlozbeCompletedEventArgs(DataSet result, Exception exception, object userState) : base(result, exception, userState)
        {
        }
    }

    public partial class KvizoviCompletedEventArgs : DataSetCompletedEventArgs
    {
        internal KvizoviCompletedEventArgs(DataSet result, Exception exception, object userState) : base(result, exception, userState)
        {
        }
    }

    public partial class TuraCompletedEventArgs : DataSetCompletedEventArgs
    {
        internal TuraCompletedEventArgs(DataSet result, Exception exception, object userState) : base(result, exception, userState)
        {
        }
    }

    public partial class IzlozbaCompletedEventArgs : DataSetCompletedEventArgs
    {
        internal IzlozbaCompletedEventArgs(DataSet result, Exception exception, object userState) : base(result, exception, userState)
        {
        }
    }

    public partial class KvizCompletedEventArgs : DataSetCompletedEventArgs
    {
        internal KvizCompletedEventArgs(DataSet result, Exception exception, object userState) : base(result, exception, userState)
        {
        }
    }

    public partial class FotoGalerijaCompletedEventArgs : DataSetCompletedEventArgs
    {
        internal FotoGalerijaCompletedEventArgs(DataSet result, Exception exception, object userState) : base(result, exception, userState)
        {
        }
    }

    public partial class ObjekatCompletedEventArgs : DataSetCompletedEventArgs
    {
        internal ObjekatCompletedEventArgs(DataSet result, Exception exception, object userState) : base(result, exception, userState)
        {
        }
    }

    public partial class MapaV2CompletedEventArgs : DataSetCompletedEventArgs
    {
        internal MapaV2CompletedEventArgs(DataSet result, Exception exception, object userState) : base(result, exception, userState)
        {
        }
    }
}
