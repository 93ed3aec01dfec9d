// Stand-in for the museum's web service (Mobile.asmx): answers FotoGalerija over ASMX's HTTP POST from the sample database.
using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;
using System.Xml.Serialization;
using SQLite;

namespace Server
{
    public class MobileServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string databasePath = Path.Combine(AppContext.BaseDirectory, "Assets", "Norvinia.sqlite");

        /// <summary>Listens at the app's web service URL (the string resource MobileWebServiceAsmx).</summary>
        public static MobileServer Start()
        {
            string url = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "values", "strings.xml")).Root.Elements("string").First(s => (string)s.Attribute("name") == "MobileWebServiceAsmx").Value;
            var server = new MobileServer();
            server.listener.Prefixes.Add(url.TrimEnd('/') + "/");
            server.listener.Start();
            new Thread(server.Listen) { IsBackground = true }.Start();
            return server;
        }

        void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Answer(context);
            }
        }

        void Answer(HttpListenerContext context)
        {
            string method = context.Request.Url.Segments.Last();
            NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
            using (HttpListenerResponse response = context.Response)
            {
                if (method != "FotoGalerija")
                {
                    response.StatusCode = 500;
                    byte[] message = Encoding.UTF8.GetBytes("System.InvalidOperationException: Request format is unrecognized for URL unexpectedly ending in '/" + method + "'.");
                    response.OutputStream.Write(message, 0, message.Length);
                    return;
                }
                response.ContentType = "text/xml; charset=utf-8";
                // A missing or non-numeric idObjekat makes int.Parse throw before any reply is
                // written, where ASMX answers a missing parameter with status 500 and an error
                // message.
                new XmlSerializer(typeof(DataSet), "http://tempuri.org/").Serialize(response.OutputStream, FotoGalerija(int.Parse(form["idObjekat"]), form["jezik"]));
            }
        }

        /// <summary>The object's photos that have a title in the language, as ASMX returns a DataSet.</summary>
        DataSet FotoGalerija(int idObjekat, string jezik)
        {
            var table = new DataTable("FotoGalerija");
            table.Columns.Add("FotoUri");
            table.Columns.Add("Naziv");
            table.Columns.Add("Opis");
            using (var connection = new SQLiteConnection(databasePath, SQLiteOpenFlags.ReadOnly))
            {
                foreach (Foto foto in connection.Query<Foto>(@"SELECT Maste.UrlDatastore || 'sli/web_s/' || Replace(Medijateka.MedijatekaPutanjaFajla, '\', '/') AS FotoUri,
                                                                      Prev_naziv.Prev_tekst_html AS Naziv,
                                                                      Prev_opis.Prev_tekst_html AS Opis
                                                                 FROM Medijateka
                                                                      INNER JOIN VrstaFajla ON Medijateka.VrstaFajla_id = VrstaFajla.VrstaFajla_id
                                                                      INNER JOIN Prev AS Prev_naziv ON Medijateka.Mdt_mr_id = Prev_naziv.Mr_id_1 AND Prev_naziv.Prev_Polje_naziv_teh_dok_o = 'MedijatekaNaziv'
                                                                      INNER JOIN Jezik ON Prev_naziv.Prev_jezik_id = Jezik.JEZIK_ID
                                                                      LEFT OUTER JOIN Prev AS Prev_opis ON Medijateka.Mdt_mr_id = Prev_opis.Mr_id_1 AND Prev_opis.Prev_Polje_naziv_teh_dok_o = 'MedijatekaOpis' AND Prev_opis.Prev_jezik_id = Jezik.JEZIK_ID
                                                                      CROSS JOIN Maste
                                                                WHERE VrstaFajla.VrstaFajla_o = 'JPG' AND 
                                                                      Medijateka.mr_id = ? AND 
                                                                      Jezik.Jezik_sn = ? AND 
                                                                      Coalesce(Medijateka.Jezik_id, Jezik.JEZIK_ID) = Jezik.JEZIK_ID
                                                                ORDER BY Medijateka.MedijatekaOznaka;", idObjekat, jezik))
                {
                    table.Rows.Add(foto.FotoUri, foto.Naziv, foto.Opis);
                }
            }
            var dataSet = new DataSet();
            dataSet.Tables.Add(table);
            return dataSet;
        }

        public void Dispose()
        {
            listener.Close();
        }

        class Foto
        {
            public string FotoUri { get; set; }

            public string Naziv { get; set; }

            public string Opis { get; set; }
        }
    }
}
