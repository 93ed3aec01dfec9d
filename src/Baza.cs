/*
 * Runs SELECT queries against one SQLite database file and maps the rows into lists of Ustanova,
 * Mapa, Prostor, Eksponat, Tura, TuraItem, ListaItem, Objekat and Video objects. Every public
 * method opens its own SQLiteConnection on Baza.FilePath, runs one or more Query<T> calls with
 * positional ? parameters, closes the connection in a finally block, and returns the lists,
 * wrapped in a Tuple when there are several. Display text comes from Prev rows joined on an mr_id
 * and filtered by a field code and by the Jezik_sn value passed as LanguageCode. Media addresses
 * join a prefix from Expansion, a slash and a Medijateka file path. Because sqlite-net maps result
 * columns to properties by name, the AS aliases in each SELECT must match the property names of
 * the target type. The only state shared between calls is the file path, so the methods do not
 * depend on the order they are called in.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Android.OS;
using Android.Util;

using SQLite;

namespace Norvinia
{
    /// <summary>
    /// A static holder with no instance state. Each query method builds its SQL, binds its
    /// parameters and releases its connection without relying on any other method. The three path
    /// properties below are the only members the methods share.
    /// </summary>
    static class Baza
    {
        /// <summary>
        /// The database file name. FilePath combines it with FolderPath, and every query method
        /// opens the result.
        /// </summary>
        public static string FileName => "Norvinia.sqlite";

        /// <summary>
        /// Evaluated again on every access rather than stored. It resolves to
        /// Environment.SpecialFolder.Personal, and the queries expect the database file to be in
        /// that folder with all the tables they name.
        /// </summary>
        public static string FolderPath => System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

        /// <summary>
        /// Path.Combine adds a separator only when FolderPath does not already end with one. Each
        /// method passes this value straight to the SQLiteConnection constructor.
        /// </summary>
        public static string FilePath => Path.Combine(FolderPath, FileName);

        /// <summary>
        /// Returns rows for the Oraaa record whose KOD_ORG equals UstanovaOznaka, one row for each
        /// Prev translation of that record's org_mr_id in the requested language. Every row repeats
        /// the same GpsN, GpsE and FotoUri values and carries a different DopOznaka, which is the
        /// Prev field code, together with its Prevod text. Callers therefore pick a field by its
        /// DopOznaka. Naziv and DopNaziv are always empty strings. An unknown code or language
        /// gives an empty list, and a database error reaches the caller after the connection is
        /// closed.
        /// </summary>
        public static List<Ustanova> Ustanova(string UstanovaOznaka, string LanguageCode)
        {
            // Holds the query result. It stays null only when the query throws, and in that case
            // the method leaves by exception and never returns it.
            List<Ustanova> Ustanova = null;
            // Declared outside the try block so that finally can reach it. It is still null if the
            // constructor throws, which is why the close call below uses the null-conditional
            // operator.
            SQLiteConnection connection = null;

            // A single query runs inside this block, so a failure can only come from opening the
            // file or from executing that query.
            try
            {
                // Opens a fresh connection for this call only. Nothing is pooled or kept open
                // between methods.
                connection = new SQLiteConnection(Baza.FilePath);

                // The two ? marks are bound in text order to UstanovaOznaka and then LanguageCode.
                // FotoUri is built with SQLite's || operator from the Expansion prefix, a slash
                // and Oraaa.Photo. Because || with NULL yields NULL, a record with no Photo gets a
                // NULL FotoUri rather than a bare prefix. A row is kept only when Prev holds a
                // text for org_mr_id and that text's language row has a Jezik_sn equal to
                // LanguageCode.
                Ustanova = connection.Query<Ustanova>(@"  SELECT '' AS Naziv
	                                                    ,Oraaa.ORAAA_GPSN AS GpsN
	                                                    ,Oraaa.ORAAA_GPSE AS GpsE
	                                                    ,'" + Expansion.UriOraaa + @"' || '/' || Oraaa.Photo AS FotoUri
	                                                    ,Prev.Prev_Polje_naziv_teh_dok_o AS DopOznaka
	                                                    ,'' AS DopNaziv
	                                                    ,Prev.Prev_tekst_html AS Prevod
                                                    FROM Oraaa
                                                    INNER JOIN Prev ON Oraaa.org_mr_id = Prev.Mr_id_1
                                                    INNER JOIN Jezik ON Prev.Prev_jezik_id = Jezik.JEZIK_ID
                                                    WHERE Oraaa.KOD_ORG = ?
	                                                    AND Jezik.Jezik_sn = ?", UstanovaOznaka, LanguageCode);
            }
            catch (Exception)
            {
                // Rethrows the exception with its original stack trace. The finally block below
                // still runs and closes the connection before the exception leaves the method.
                throw;
            }
            finally
            {
                // Runs on both success and failure. The ?. operator skips Close when the
                // constructor failed and connection was never assigned.
                connection?.Close();
            }

            // The list returned by Query is empty, not null, when nothing matched.
            return Ustanova;
        }

        /// <summary>
        /// For one KOD_ORG, loads the Oraaa map image address, the Lokac rows as Prostor objects
        /// and the Predmet rows with Predm_oj coordinates as Eksponat objects. ObjektiId optionally
        /// narrows the last two queries. A null ObjektiId means no narrowing. A non-null list
        /// restricts each query to the ids of its own Mobile.ObjekatTip found in that list. The
        /// three queries run one after another on one connection, and the results come back as a
        /// Tuple of the Mapa, Prostor and Eksponat lists.
        /// </summary>
        public static Tuple<List<Mapa>, List<Prostor>, List<Eksponat>> Mapa(string UstanovaOznaka, List<Mobile.ObjekatId> ObjektiId, string LanguageCode)
        {
            // Each of the three lists is filled by its own query below. Any list still null at
            // return time can only mean an exception was thrown, and in that case nothing is
            // returned.
            List<Mapa> Mapa = null;
            List<Prostor> Prostor = null;
            List<Eksponat> Eksponat = null;
            SQLiteConnection connection = null;
            // Holds the comma-separated id list for both filters in turn: first the Prostor ids,
            // then the Eksponat ids. It is reset to "0" before each loop so the two lists never
            // mix.
            string idProstori;
            // An extra WHERE condition. It stays empty when ObjektiId is null, and then both
            // queries return every row that matches the organisation, language and field code.
            // Between the two queries it is overwritten, not appended to.
            string and = string.Empty;

            // All three queries share the try block, so a failure in a later query discards the
            // lists already read by earlier ones.
            try
            {
                // Opened once and used by all three queries. Closing it is left to the finally
                // block.
                connection = new SQLiteConnection(Baza.FilePath);

                // One ? mark, bound to UstanovaOznaka. This query has no language filter, so the
                // list holds one entry for each Oraaa row with that KOD_ORG. A NULL Photo_map
                // gives a NULL MapaUri, and Naziv is always an empty string.
                Mapa = connection.Query<Mapa>(@" SELECT '' AS Naziv
	                                                ,'" + Expansion.UriOraaa + @"' || '/' || Oraaa.Photo_map AS MapaUri
                                                FROM ORAAA
                                                WHERE ORAAA.KOD_ORG = ?", UstanovaOznaka);

                // Seeding the list with "0" keeps the IN list valid even when no ids of this type
                // are present. For example, Prostor ids 5 and 7 give "0,5,7", while no Prostor ids
                // give "0" and the filter becomes IN (0).
                idProstori = "0";
                // A null ObjektiId skips the filter completely. A non-null but empty list still
                // applies IN (0).
                if (ObjektiId != null)
                {
                    // The list can mix types. Entries of any other type are skipped in this loop,
                    // and the second loop below picks up the Eksponat entries.
                    foreach (Mobile.ObjekatId objekat in ObjektiId)
                    {
                        // Compares against Mobile.ObjekatTip, which is a different type from the
                        // ObjekatTip enum nested in this class.
                        if (objekat.ObjekatTip == Mobile.ObjekatTip.Prostor)
                        {
                            // Appends each id after a comma. The ids are formatted with ToString
                            // and written directly into the SQL text instead of being bound as
                            // parameters.
                            idProstori += (idProstori == string.Empty ? string.Empty : ",") + objekat.Id.ToString();
                        }
                    }
                    // The column is qualified with Lokac so that the condition refers to the Lokac
                    // id in the query below.
                    and = "Lokac.ID_LOKAC IN (" + idProstori + ")";
                }
                // Binds UstanovaOznaka and LanguageCode to the two ? marks. The optional IN filter
                // is appended with a leading AND after the fixed '050' field-code condition.
                // ThumbnailUri and PanoramaUri take the first Medijateka path of file type JPG and
                // PHS, respectively, for the row's lokac_mr_id, and Replace turns backslashes into
                // slashes, so a\b.jpg becomes a/b.jpg. When no such file exists, the subquery
                // yields NULL and so does the whole URI. With no ORDER BY, SQLite decides which of
                // several files LIMIT 1 returns.
                Prostor = connection.Query<Prostor>(@" SELECT Lokac.ID_LOKAC AS Id
	                                                        ,O_LOK AS Oznaka
	                                                        ,Prev.Prev_tekst_html AS Naziv
	                                                        ,Lokac.Lokac_x AS X
	                                                        ,Lokac.Lokac_y AS Y
	                                                        ,'" + Expansion.UriEma_s + @"' || '/' || 
                                                                (
		                                                            SELECT Replace(Medijateka.MedijatekaPutanjaFajla, '\', '/')
		                                                            FROM Medijateka
		                                                            INNER JOIN VrstaFajla ON Medijateka.VrstaFajla_id = VrstaFajla.VrstaFajla_id
		                                                            WHERE VrstaFajla.VrstaFajla_o = 'JPG'
			                                                            AND Medijateka.mr_id = Lokac.lokac_mr_id limit 1
		                                                        ) AS ThumbnailUri
	                                                        ,'" + Expansion.UriLokac + @"' || '/' || Lokac.LOKAC_overlay AS OverlayUri
	                                                        ,'" + Expansion.UriPhs + @"' || '/' || 
                                                                (
		                                                            SELECT Replace(Medijateka.MedijatekaPutanjaFajla, '\', '/')
		                                                            FROM Medijateka
		                                                            INNER JOIN VrstaFajla ON Medijateka.VrstaFajla_id = VrstaFajla.VrstaFajla_id
		                                                            WHERE VrstaFajla.VrstaFajla_o = 'PHS'
			                                                            AND Medijateka.mr_id = Lokac.lokac_mr_id limit 1
		                                                        ) AS PanoramaUri
                                                        FROM Lokac
                                                        INNER JOIN Oraaa ON Lokac.id_oraaa = Oraaa.ID_ORAAA
                                                        INNER JOIN Prev ON Lokac.lokac_mr_id = Prev.Mr_id_1
                                                        INNER JOIN Jezik ON Prev.Prev_jezik_id = Jezik.JEZIK_ID
                                                        WHERE Oraaa.KOD_ORG = ?
	                                                        AND Jezik.Jezik_sn = ?
	                                                        AND Prev.Prev_Polje_naziv_teh_dok_o = '050'" + (and != string.Empty ? " AND " + and : string.Empty), UstanovaOznaka, LanguageCode);

                // Reset so that the Eksponat filter does not inherit the Prostor ids collected
                // above.
                idProstori = "0";
                // The same null rule applies as for Prostor. When ObjektiId is null, `and` was
                // never assigned in the first block either, so it is still empty and no filter is
                // added.
                if (ObjektiId != null)
                {
                    // A second pass over the same list, this time keeping only Eksponat entries.
                    foreach (Mobile.ObjekatId objekat in ObjektiId)
                    {
                        // Prostor entries were already used by the first loop and are ignored
                        // here.
                        if (objekat.ObjekatTip == Mobile.ObjekatTip.Eksponat)
                        {
                            idProstori += (idProstori == string.Empty ? string.Empty : ",") + objekat.Id.ToString();
                        }
                    }
                    // Replaces the Prostor condition, so the Eksponat query filters on PredmetID
                    // alone.
                    and = "Predmet.PredmetID IN (" + idProstori + ")";
                }
                // Naziv comes from the '009' field code, and X and Y come from Predm_oj. A Predmet
                // with several Predm_oj rows for this organisation therefore appears once for each
                // of those rows. Prev_Polje_naziv_teh_dok_o has no AS alias, so it is mapped only
                // if Eksponat has a property with exactly that name. OverlayUri and PanoramaUri
                // are always NULL here. Inside the C# verbatim string, '\' stays a single
                // backslash, and SQLite reads it as a one-character literal with no escape
                // meaning.
                Eksponat = connection.Query<Eksponat>(@"   SELECT Predmet.PredmetID AS Id
	                                                            ,Predmet.PredmetInventarskiBroj AS Oznaka
	                                                            ,Prev.Prev_tekst_html AS Naziv
	                                                            ,Prev.Prev_Polje_naziv_teh_dok_o
	                                                            ,Predm_oj.Predm_oj_x AS X
	                                                            ,Predm_oj.Predm_oj_y AS Y
	                                                            ,'" + Expansion.UriEma_s + @"' || '/' || 
                                                                    (
		                                                                SELECT Replace(Medijateka.MedijatekaPutanjaFajla, '\', '/')
		                                                                FROM Medijateka
		                                                                INNER JOIN VrstaFajla ON Medijateka.VrstaFajla_id = VrstaFajla.VrstaFajla_id
		                                                                WHERE VrstaFajla.VrstaFajla_o = 'JPG'
			                                                                AND Medijateka.mr_id = Predmet.MUZEJSKI_PREDMET_mr_id limit 1
		                                                            ) AS ThumbnailUri
	                                                            ,NULL AS OverlayUri
	                                                            ,NULL AS PanoramaUri
                                                            FROM Predmet
                                                            INNER JOIN Predm_oj ON Predmet.PredmetID = Predm_oj.Predm_oj_PredmetID
                                                            INNER JOIN Oraaa ON Predm_oj.Predm_oj_id_oraaa = Oraaa.ID_ORAAA
                                                            INNER JOIN Prev ON Predmet.MUZEJSKI_PREDMET_mr_id = Prev.Mr_id_1
                                                            INNER JOIN Jezik ON Prev.Prev_jezik_id = Jezik.JEZIK_ID
                                                            WHERE Oraaa.KOD_ORG = ?
	                                                            AND Jezik.Jezik_sn = ?
	                                                            AND Prev.Prev_Polje_naziv_teh_dok_o = '009'" + (and != string.Empty ? " AND " + and : string.Empty), UstanovaOznaka, LanguageCode);
            }
            catch (Exception)
            {
                // Rethrown unchanged. None of the lists already read is returned when any of the
                // three queries fails.
                throw;
            }
            finally
            {
                // Closes the shared connection exactly once, either after all three queries finish
                // or after the one that failed.
                connection?.Close();
            }

            // The items are in the order Mapa, Prostor, Eksponat, so callers read them as Item1,
            // Item2 and Item3.
            return new Tuple<List<Mapa>, List<Prostor>, List<Eksponat>>(Mapa, Prostor, Eksponat);
        }

        /// <summary>
        /// Lists the Tura_z rows of one type for an organisation, with name, description and share
        /// text in the requested language. A row appears only when all three Prev fields exist in
        /// that language. The current UTC time returned by DATETIME() must also lie between
        /// Tura_z_d_od and Tura_z_d_do, inclusive, and a NULL bound excludes the row. When the
        /// bounds are stored as text, SQLite compares them as strings, so they order correctly only
        /// in the same year-first format that DATETIME() produces.
        /// </summary>
        public static List<Tura> Ture(string UstanovaOznaka, TuraTip TuraTip, string LanguageCode)
        {
            // Stays null only when the query throws.
            List<Tura> Tura = null;
            SQLiteConnection connection = null;
            
            // A single query runs in this block, so any exception comes from opening the file or
            // from that query.
            try
            {
                // Opens a connection of its own, independent of any other call.
                connection = new SQLiteConnection(Baza.FilePath);

                // The ? marks bind in order to UstanovaOznaka, LanguageCode three times (for name,
                // description and share text) and the one-letter type code.
                // ((char)TuraTip).ToString() turns TuraTip.Kviz into "K". Each CASE yields 1 only
                // when its flag column holds 'D', and 0 for anything else, including NULL. SQLite
                // gives the BIT type numeric affinity, so the values stay the integers 0 and 1.
                // The type list inside Broj is written into the SQL text: 'T' for Kviz and 'E',
                // 'P' for every other TuraTip.
                Tura = connection.Query<Tura>(@"  SELECT Tura_z.Tura_z_id AS Id
	                                                ,Tura_z.Tura_z_o AS Oznaka
	                                                ,Prev_naziv.Prev_tekst_html AS Naziv
	                                                ,Prev_opis.Prev_tekst_html AS Opis
	                                                ,CAST(CASE Tura_z.Tura_z_audio
		                                                WHEN 'D'
			                                                THEN 1
		                                                ELSE 0
		                                                END AS BIT) AS Audio
	                                                ,CAST(CASE Tura_z.Tura_z_decija
		                                                WHEN 'D'
			                                                THEN 1
		                                                ELSE 0
		                                                END AS BIT) AS Decija
	                                                ,CAST(CASE Tura_z.Tura_z_znakovna
		                                                WHEN 'D'
			                                                THEN 1
		                                                ELSE 0
		                                                END AS BIT) AS Znakovna
	                                                ,Tura_z.Tura_z_cena AS Cena
	                                                ,Prev_share.Prev_tekst_html AS Share
	                                                ,'" + Expansion.UriWeb_s + @"' || '/' || 
                                                        (
		                                                    SELECT Replace(Medijateka.MedijatekaPutanjaFajla, '\', '/')
		                                                    FROM Medijateka
		                                                    INNER JOIN VrstaFajla ON Medijateka.VrstaFajla_id = VrstaFajla.VrstaFajla_id
		                                                    WHERE VrstaFajla.VrstaFajla_o = 'JPG'
			                                                    AND Medijateka.mr_id = Tura_z.Tura_z_mr_id limit 1
		                                                ) AS FotoUri
	                                                ,IFNULL((
			                                                SELECT COUNT(*)
			                                                FROM Tura_s
			                                                WHERE Tura_s_z_id = Tura_z_id
				                                                AND Tura_s_tip IN (" + (TuraTip == TuraTip.Kviz ? "'T'" : "'E', 'P'") + @")
			                                                ), 0) AS Broj
                                                FROM Tura_z
                                                INNER JOIN Oraaa ON Tura_z.Tura_z_id_oraaa = Oraaa.ID_ORAAA
                                                INNER JOIN Prev AS Prev_naziv ON Tura_z.Tura_z_mr_id = Prev_naziv.Mr_id_1
	                                                AND Prev_naziv.Prev_Polje_naziv_teh_dok_o = 'Tura_z_n'
                                                INNER JOIN Jezik AS Jezik_naziv ON Prev_naziv.Prev_jezik_id = Jezik_naziv.JEZIK_ID
                                                INNER JOIN Prev AS Prev_opis ON Tura_z.Tura_z_mr_id = Prev_opis.Mr_id_1
	                                                AND Prev_opis.Prev_Polje_naziv_teh_dok_o = 'Tura_z_opis'
                                                INNER JOIN Jezik AS Jezik_opis ON Prev_opis.Prev_jezik_id = Jezik_opis.JEZIK_ID
                                                INNER JOIN Prev AS Prev_share ON Tura_z.Tura_z_mr_id = Prev_share.Mr_id_1
	                                                AND Prev_share.Prev_Polje_naziv_teh_dok_o = 'Tura_z_share_tekst'
                                                INNER JOIN Jezik AS Jezik_share ON Prev_share.Prev_jezik_id = Jezik_share.JEZIK_ID
                                                WHERE Oraaa.KOD_ORG = ?
	                                                AND Jezik_naziv.Jezik_sn = ?
	                                                AND Jezik_opis.Jezik_sn = ?
	                                                AND Jezik_share.Jezik_sn = ?
	                                                AND Tura_z.Tura_z_tip = ?
	                                                AND DATETIME() BETWEEN Tura_z.Tura_z_d_od
		                                                AND Tura_z.Tura_z_d_do", UstanovaOznaka, LanguageCode, LanguageCode, LanguageCode, ((char)TuraTip).ToString());
            }
            catch (Exception)
            {
                // Rethrows without wrapping, after which the finally block closes the connection.
                throw;
            }
            finally
            {
                // The ?. operator covers the case where the constructor failed and connection is
                // still null.
                connection?.Close();
            }

            // An empty list means no Tura_z of that type is currently inside its date window or
            // has all three texts in that language.
            return Tura;
        }

        /// <summary>
        /// Searches the Predmet rows placed under one organisation for the text Uslov. A row
        /// matches when PredmetInventarskiBroj followed by PredmetBrojSpecijalnogInventara, with
        /// leading zeros removed, equals Uslov with leading zeros removed, or when its '009' or
        /// '001' text contains Uslov. Uslov must not be null, because TrimStart runs on it before
        /// the query. The % and _ characters inside Uslov act as LIKE wildcards.
        /// </summary>
        public static List<ListaItem> Pretraga(string UstanovaOznaka, string Uslov, string LanguageCode)
        {
            // Stays null only if the query throws.
            List<ListaItem> ListaItem = null;
            SQLiteConnection connection = null;

            // Only one query runs here. The connection is released in finally.
            try
            {
                // A fresh connection per search, so repeated searches do not hold the file open
                // between calls.
                connection = new SQLiteConnection(Baza.FilePath);

                // Worked example: Uslov "0042" is bound as "42" for the code test and as "%0042%"
                // for both LIKE tests. A code stored as "00" plus "42" matches through ltrim,
                // while a text matches only if it contains "0042". SQLite's LIKE ignores case only
                // for ASCII letters. If either code column is NULL, the concatenation is NULL and
                // only the text tests can match. Parameters bind in order: UstanovaOznaka,
                // LanguageCode twice, the trimmed code, then the two patterns. A Predmet with
                // several Predm_oj rows under this organisation repeats.
                ListaItem = connection.Query<ListaItem>(@" SELECT Predmet.PredmetID AS Id,
                                                   Predmet.PredmetInventarskiBroj || Predmet.PredmetBrojSpecijalnogInventara AS Oznaka,
                                                   Prev_naziv.Prev_tekst_html AS Naziv,
                                                   Prev_opis.Prev_tekst_html AS Opis,
                                                   '" + Expansion.UriEma_s + @"' || '/' || (
                                                                                              SELECT [Replace](Medijateka.MedijatekaPutanjaFajla, '\', '/') 
                                                                                                FROM Medijateka
                                                                                                     INNER JOIN
                                                                                                     VrstaFajla ON Medijateka.VrstaFajla_id = VrstaFajla.VrstaFajla_id
                                                                                               WHERE VrstaFajla.VrstaFajla_o = 'JPG' AND 
                                                                                                     Medijateka.mr_id = Predmet.MUZEJSKI_PREDMET_mr_id
                                                                                               LIMIT 1
                                                                                          )
                                                   AS ThumbnailUri
                                              FROM Predmet
                                                   INNER JOIN
                                                   Predm_oj ON Predmet.PredmetID = Predm_oj.Predm_oj_PredmetID
                                                   INNER JOIN
                                                   Oraaa ON Predm_oj.Predm_oj_id_oraaa = Oraaa.ID_ORAAA
                                                   INNER JOIN
                                                   Prev AS Prev_naziv ON Predmet.MUZEJSKI_PREDMET_mr_id = Prev_naziv.Mr_id_1 AND 
                                                                         Prev_naziv.Prev_Polje_naziv_teh_dok_o = '009'
                                                   INNER JOIN
                                                   Jezik AS Jezik_naziv ON Prev_naziv.Prev_jezik_id = Jezik_naziv.JEZIK_ID
                                                   INNER JOIN
                                                   Prev AS Prev_opis ON Predmet.MUZEJSKI_PREDMET_mr_id = Prev_opis.Mr_id_1 AND 
                                                                        Prev_opis.Prev_Polje_naziv_teh_dok_o = '001'
                                                   INNER JOIN
                                                   Jezik AS Jezik_opis ON Prev_opis.Prev_jezik_id = Jezik_opis.JEZIK_ID
                                             WHERE Oraaa.KOD_ORG = ? AND 
                                                   Jezik_naziv.Jezik_sn = ? AND 
                                                   Jezik_opis.Jezik_sn = ? AND 
                                                   (ltrim(PredmetInventarskiBroj || PredmetBrojSpecijalnogInventara, '0') = ? OR 
                                                    Prev_naziv.Prev_tekst_html LIKE ? OR 
                                                    Prev_opis.Prev_tekst_html LIKE ?)", UstanovaOznaka, LanguageCode, LanguageCode, Uslov.TrimStart('0'), "%" + Uslov + "%", "%" + Uslov + "%");
            }
            catch (Exception)
            {
                // Rethrown as is. Callers never receive a partial list.
                throw;
            }
            finally
            {
                // Runs before the exception from the catch block reaches the caller.
                connection?.Close();
            }

            // An empty list means no row matched in the requested language.
            return ListaItem;
        }

        /// <summary>
        /// Lists the Predmet rows that belong to one object, ordered by Lokac_sort and then
        /// Predm_oj_sort. For ObjekatTip.Prostor, it takes rows placed in the given Lokac or in any
        /// Lokac below it in the id_lokac_1 hierarchy. For every other ObjekatTip, it takes rows
        /// whose Predmet_Id_1 equals ObjekatId. A row needs a Lokac, plus '009' and '001' texts in
        /// the requested language, or it is dropped.
        /// </summary>
        public static List<ListaItem> EksponatiObjekat(string UstanovaOznaka, ObjekatTip ObjekatTip, int ObjekatId, string LanguageCode)
        {
            // Stays null only when the query throws.
            List<ListaItem> ListaItem = null;
            SQLiteConnection connection = null;

            // The SQL text is assembled inside this block, and the ObjekatTip test decides which
            // condition closes the WHERE clause.
            try
            {
                // The SQL built below takes UstanovaOznaka three times (twice in the CTE and once
                // in the outer WHERE), then LanguageCode twice, then ObjekatId. The Prostor branch
                // uses ObjekatId for both its ID_LOKAC_TOP and its ID_LOKAC placeholder.
                connection = new SQLiteConnection(Baza.FilePath);

                // LOKAC_HIJE pairs every Lokac of the organisation with each of its ancestors. The
                // first SELECT yields the pair of a location and its parent. The recursive part
                // then replaces the ancestor with that ancestor's own id_lokac_1, one level per
                // step. Example: with A above B and B above C, the rows include (B,A), (C,B) and
                // (C,A), plus rows whose ancestor is NULL. Asking for A then selects B and C
                // through ID_LOKAC_TOP = A, and A itself through ID_LOKAC = A. UNION ALL keeps no
                // record of visited rows, so the parent chain must not loop.
                ListaItem = connection.Query<ListaItem>(@" WITH LOKAC_HIJE AS (
                                                        SELECT ID_LOKAC,
                                                               id_lokac_1 AS ID_LOKAC_TOP
                                                          FROM LOKAC
                                                               INNER JOIN
                                                               Oraaa ON LOKAC.id_oraaa = Oraaa.ID_ORAAA
                                                         WHERE Oraaa.KOD_ORG = ?
                                                        UNION ALL
                                                        SELECT lokac_pod.id_lokac,
                                                               lokac_nad.id_lokac_1 AS ID_LOKAC_TOP
                                                          FROM LOKAC AS lokac_nad
                                                               INNER JOIN
                                                               LOKAC_HIJE AS lokac_pod ON lokac_pod.ID_LOKAC_TOP = lokac_nad.ID_LOKAC
                                                               INNER JOIN
                                                               Oraaa ON lokac_nad.id_oraaa = Oraaa.ID_ORAAA
                                                         WHERE Oraaa.KOD_ORG = ?
                                                    )
                                                    SELECT Predmet.PredmetID AS Id,
                                                           Predmet.PredmetInventarskiBroj || Predmet.PredmetBrojSpecijalnogInventara AS Oznaka,
                                                           Prev_naziv.Prev_tekst_html AS Naziv,
                                                           Prev_opis.Prev_tekst_html AS Opis,
                                                           '" + Expansion.UriEma_s + @"' || '/' || (
                                                                                                       SELECT [Replace](Medijateka.MedijatekaPutanjaFajla, '\', '/') 
                                                                                                         FROM Medijateka
                                                                                                              INNER JOIN
                                                                                                              VrstaFajla ON Medijateka.VrstaFajla_id = VrstaFajla.VrstaFajla_id
                                                                                                        WHERE VrstaFajla.VrstaFajla_o = 'JPG' AND 
                                                                                                              Medijateka.mr_id = Predmet.MUZEJSKI_PREDMET_mr_id
                                                                                                        LIMIT 1
                                                                                                   )
                                                           AS ThumbnailUri
                                                      FROM Predmet
                                                           INNER JOIN
                                                           Predm_oj ON Predmet.PredmetID = Predm_oj.Predm_oj_PredmetID
                                                           INNER JOIN
                                                           Oraaa ON Predm_oj.Predm_oj_id_oraaa = Oraaa.ID_ORAAA
                                                           INNER JOIN
                                                           Lokac ON Predm_oj.Predm_oj_id_lokac = Lokac.ID_LOKAC
                                                           INNER JOIN
                                                           Prev AS Prev_naziv ON Predmet.MUZEJSKI_PREDMET_mr_id = Prev_naziv.Mr_id_1 AND 
                                                                                 Prev_naziv.Prev_Polje_naziv_teh_dok_o = '009'
                                                           INNER JOIN
                                                           Jezik AS Jezik_naziv ON Prev_naziv.Prev_jezik_id = Jezik_naziv.JEZIK_ID
                                                           INNER JOIN
                                                           Prev AS Prev_opis ON Predmet.MUZEJSKI_PREDMET_mr_id = Prev_opis.Mr_id_1 AND 
                                                                                Prev_opis.Prev_Polje_naziv_teh_dok_o = '001'
                                                           INNER JOIN
                                                           Jezik AS Jezik_opis ON Prev_opis.Prev_jezik_id = Jezik_opis.JEZIK_ID
                                                     WHERE Oraaa.KOD_ORG = ? AND 
                                                           Jezik_naziv.Jezik_sn = ? AND 
                                                           Jezik_opis.Jezik_sn = ? AND" + (ObjekatTip == ObjekatTip.Prostor ? @"
                                                           Predm_oj.Predm_oj_id_lokac IN (
                                                               SELECT ID_LOKAC
                                                                 FROM LOKAC_HIJE
                                                                WHERE ID_LOKAC_TOP = ? OR 
                                                                      ID_LOKAC = ?
                                                           )" : @"
                                                           Predmet.Predmet_Id_1 = ?") + @"
                                                     ORDER BY LOKAC.Lokac_sort,
                                                              Predm_oj.Predm_oj_sort;", UstanovaOznaka, UstanovaOznaka, UstanovaOznaka, LanguageCode, LanguageCode, ObjekatId, ObjekatId);
            }
            catch (Exception)
            {
                // Rethrown unchanged. The connection is still closed below.
                throw;
            }
            finally
            {
                // Runs whether the query succeeded or failed.
                connection?.Close();
            }

            // The list follows the ORDER BY in the SQL. NULL sort values come first, because
            // SQLite places NULL lowest in ascending order.
            return ListaItem;
        }

        /// <summary>
        /// Loads one object as a list of Objekat rows plus a list of its MP4 Video rows. ObjekatTip
        /// selects one of three query pairs: for a Predmet, for a Lokac or for a Tura_s row.
        /// StavkaTureId is used only in the Eksponat branch, where it lets the text, photo and
        /// audio of that Tura_s row take precedence over the Predmet's own. For a value outside the
        /// three named enum members, no branch runs and both lists stay null.
        /// </summary>
        public static Tuple<List<Objekat>, List<Video>> Objekat(string UstanovaOznaka, ObjekatTip ObjekatTip, int ObjekatId, int StavkaTureId, string LanguageCode)
        {
            // Filled by whichever branch runs. Every branch selects the same set of columns and
            // uses NULL where a field has no source, so the one Objekat type fits all three.
            List<Objekat> Objekat = null;
            // Each Video row pairs a Naziv, which is '---' when no description exists, with a
            // VideoUri. Files are limited to type MP4 and to the requested language or to no
            // language at all.
            List<Video> Video = null;
            // Shared by the two queries of the chosen branch, then closed in finally.
            SQLiteConnection connection = null;

            // In the Eksponat branch, every Prev join except the Tura_s description is an inner
            // join. The row is returned only when its '009', '001', '031' and '048' texts and its
            // Lokac's '050' text all exist in the requested language, and when Predm_oj, Lokac and
            // the collection Oraaa rows are present. Otherwise the Objekat list is empty.
            try
            {
                // One connection serves both the Objekat query and the Video query of the chosen
                // branch.
                connection = new SQLiteConnection(Baza.FilePath);
                // Opis, FotoUri and AudioUri each try the Tura_s row given by StavkaTureId first,
                // then fall back through Coalesce to the Predmet's own text and media. When
                // StavkaTureId matches no Tura_s row, the LEFT JOIN leaves Prev_opis_tura NULL and
                // the first subqueries return NULL, so the Predmet's own values are used.
                // BrojEksponata counts the Predmet rows whose Predmet_Id_1 is this row and whose
                // collection Oj_Sort_Oznaka starts with the organisation's. The prefix is built as
                // the looked-up Oj_Sort_Oznaka followed by '%'.
                if (ObjekatTip == ObjekatTip.Eksponat)
                {
                    // IdPrethodni and IdSledeci are the neighbours within the same
                    // Predm_oj_id_oraaa, ordered by the key (Predm_oj_sort, Predm_oj_o,
                    // PredmetID). The nested conditions keep only strictly smaller or strictly
                    // larger keys, and ORDER BY with LIMIT 1 takes the closest one. Example: for
                    // the key (2,'B',10), the keys (2,'B',9), (2,'A',50) and (1,'Z',99) are all
                    // smaller, and (2,'B',9) becomes the previous neighbour. With no neighbour,
                    // both the id and the name are NULL. The sixteen arguments follow the ? marks
                    // in text order.
                    Objekat = connection.Query<Objekat>(@"SELECT Predmet.PredmetID AS Id,
                                                                Predmet.MUZEJSKI_PREDMET_mr_id AS MrId,
                                                                Predmet.PredmetInventarskiBroj || Predmet.PredmetBrojSpecijalnogInventara AS Oznaka,
                                                                Prev_naziv.Prev_tekst_html AS Naziv,
                                                                Coalesce(Prev_opis_tura.Prev_tekst_html, Prev_opis.Prev_tekst_html) AS Opis,
                                                                Prev_kolekcija.Prev_tekst_html AS Kolekcija,
                                                                Prev_prostor.Prev_tekst_html AS Prostor,
                                                                Predm_oj.Predm_oj_x AS X,
                                                                Predm_oj.Predm_oj_y AS Y,
                                                                Prev_share.Prev_tekst_html AS Share,
                                                                '" + Expansion.UriWeb_s + @"' || '/' || Coalesce( (
                                                                                                                        SELECT [Replace](Medijateka.MedijatekaPutanjaFajla, '\', '/') 
                                                                                                                          FROM Medijateka
                                                                                                                               INNER JOIN
                                                                                                                               VrstaFajla ON Medijateka.VrstaFajla_id = VrstaFajla.VrstaFajla_id
                                                                                                                               INNER JOIN
                                                                                                                               Tura_s ON MEDIJATEKA.mr_id = Tura_s.Tura_s_mr_id
                                                                                                                         WHERE VrstaFajla.VrstaFajla_o = 'JPG' AND 
                                                                                                                               Tura_s.Tura_s_id = ?
                                                                                                                         ORDER BY MedijatekaOznaka
                                                                                                                         LIMIT 1
                                                                                                                    ), (
                                                                                                                        SELECT [Replace](Medijateka.MedijatekaPutanjaFajla, '\', '/') 
                                                                                                                          FROM Medijateka
                                                                                                                               INNER JOIN
                                                                                                                               VrstaFajla ON Medijateka.VrstaFajla_id = VrstaFajla.VrstaFajla_id
                                                                                                                         WHERE VrstaFajla.VrstaFajla_o = 'JPG' AND 
                                                                                                                               Medijateka.mr_id = Predmet.MUZEJSKI_PREDMET_mr_id
                                                                                                                         ORDER BY MedijatekaOznaka
                                                                                                                         LIMIT 1
                                                                                                                    )
                                                                                                         ) AS FotoUri,
                                                                '" + Expansion.UriMp3 + @"' || '/' || Coalesce( (
                                                                                                                     SELECT [Replace](Medijateka.MedijatekaPutanjaFajla, '\', '/') 
                                                                                                                       FROM Medijateka
                                                                                                                            INNER JOIN
                                                                                                                            VrstaFajla ON Medijateka.VrstaFajla_id = VrstaFajla.VrstaFajla_id
                                                                                                                            INNER JOIN
                                                                                                                            Jezik ON Medijateka.Jezik_id = Jezik.JEZIK_ID
                                                                                                                            INNER JOIN
                                                                                                                            Tura_s ON MEDIJATEKA.mr_id = Tura_s.Tura_s_mr_id
                                                                                                                     WHERE VrstaFajla.VrstaFajla_o = 'MP3' AND 
                                                                                                                           Jezik.Jezik_sn = ? AND 
                                                                                                                           Tura_s.Tura_s_id = ?
                                                                                                                     ORDER BY MedijatekaID-- treba oznaka
                                                                                                                     LIMIT 1
                                                                                                                 ), (
                                                                                                                     SELECT [Replace](Medijateka.MedijatekaPutanjaFajla, '\', '/') 
                                                                                                                       FROM Medijateka
                                                                                                                            INNER JOIN
                                                                                                                            VrstaFajla ON Medijateka.VrstaFajla_id = VrstaFajla.VrstaFajla_id
                                                                                                                            INNER JOIN
                                                                                                                            Jezik ON Medijateka.Jezik_id = Jezik.JEZIK_ID
                                                                                                                     WHERE VrstaFajla.VrstaFajla_o = 'MP3' AND 
                                                                                                                           Jezik.Jezik_sn = ? AND 
                                                                                                                           Medijateka.mr_id = Predmet.MUZEJSKI_PREDMET_mr_id
                                                                                                                     ORDER BY MedijatekaID-- treba oznaka
                                                                                                                     LIMIT 1
                                                                                                                 )
                                                                                                         ) AS AudioUri,
                                                                (
                                                                    SELECT COUNT( * ) 
                                                                        FROM Predmet AS M
                                                                            LEFT OUTER JOIN
                                                                            Oraaa ON M.Id_oraaa_kolekcija = Oraaa.ID_ORAAA
                                                                    WHERE Oraaa.Oj_Sort_Oznaka LIKE (
                                                                                                        SELECT Oj_Sort_Oznaka
                                                                                                            FROM Oraaa
                                                                                                            WHERE Oraaa.KOD_ORG = ?
                                                                                                    )
                                                        ||                                          '%' AND 
                                                                            M.Predmet_Id_1 = Predmet.PredmetId
                                                                )
                                                                AS BrojEksponata,
                                                                Predmet_prethodni.PredmetID AS IdPrethodni,
                                                                Prev_naziv_prethodni.Prev_tekst_html AS NazivPrethodni,
                                                                Predmet_sledeci.PredmetID AS IdSledeci,
                                                                Prev_naziv_sledeci.Prev_tekst_html AS NazivSledeci
                                                            FROM Predmet
                                                                INNER JOIN
                                                                Predm_oj ON Predmet.PredmetID = Predm_oj.Predm_oj_PredmetID
                                                                INNER JOIN
                                                                Oraaa ON Predm_oj.Predm_oj_id_oraaa = ORAAA.ID_ORAAA
                                                                INNER JOIN
                                                                Oraaa AS Oraaa_kolekcija ON Predmet.Id_oraaa_kolekcija = Oraaa_kolekcija.ID_ORAAA
                                                                INNER JOIN
                                                                Lokac ON Predm_oj.Predm_oj_id_lokac = Lokac.ID_LOKAC
                                                                LEFT OUTER JOIN
                                                                Predmet AS Predmet_prethodni ON Predmet_prethodni.PredmetID = (
                                                                                                                                    SELECT P.Predm_oj_PredmetID
                                                                                                                                    FROM Predmet AS M
                                                                                                                                        INNER JOIN
                                                                                                                                        Predm_oj AS P ON M.PredmetID = P.Predm_oj_PredmetID
                                                                                                                                        LEFT OUTER JOIN
                                                                                                                                        LOKAC AS L ON P.Predm_oj_id_lokac = L.ID_LOKAC
                                                                                                                                    WHERE P.Predm_oj_id_oraaa = Predm_oj.Predm_oj_id_oraaa AND 
                                                                                                                                        P.Predm_oj_sort <= Predm_oj.Predm_oj_sort AND 
                                                                                                                                        (P.Predm_oj_sort < Predm_oj.Predm_oj_sort OR 
                                                                                                                                            P.Predm_oj_o <= Predm_oj.Predm_oj_o) AND 
                                                                                                                                        (P.Predm_oj_sort < Predm_oj.Predm_oj_sort OR 
                                                                                                                                            P.Predm_oj_o < Predm_oj.Predm_oj_o OR 
                                                                                                                                            P.Predm_oj_PredmetID < Predm_oj.Predm_oj_PredmetID) 
                                                                                                                                    ORDER BY/* L.Lokac_sort DESC, */ P.Predm_oj_sort DESC,
                                                                                                                                            P.Predm_oj_o DESC,
                                                                                                                                            P.Predm_oj_PredmetID DESC
                                                                                                                                    LIMIT 1
                                                                                                                                )
                                                                LEFT OUTER JOIN
                                                                Predmet AS Predmet_sledeci ON Predmet_sledeci.PredmetID = (
                                                                                                                                SELECT P.Predm_oj_PredmetID
                                                                                                                                FROM Predmet AS M
                                                                                                                                    INNER JOIN
                                                                                                                                    Predm_oj AS P ON M.PredmetID = P.Predm_oj_PredmetID
                                                                                                                                    LEFT OUTER JOIN
                                                                                                                                    LOKAC AS L ON P.Predm_oj_id_lokac = L.ID_LOKAC
                                                                                                                                WHERE P.Predm_oj_id_oraaa = Predm_oj.Predm_oj_id_oraaa AND 
                                                                                                                                    P.Predm_oj_sort >= Predm_oj.Predm_oj_sort AND 
                                                                                                                                    (P.Predm_oj_sort > Predm_oj.Predm_oj_sort OR 
                                                                                                                                        P.Predm_oj_o >= Predm_oj.Predm_oj_o) AND 
                                                                                                                                    (P.Predm_oj_sort > Predm_oj.Predm_oj_sort OR 
                                                                                                                                        P.Predm_oj_o > Predm_oj.Predm_oj_o OR 
                                                                                                                                        P.Predm_oj_PredmetID > Predm_oj.Predm_oj_PredmetID) 
                                                                                                                                ORDER BY/* Lokac_sort, */ Predm_oj_sort,
                                                                                                                                        Predm_oj_o,
                                                                                                                                        Predm_oj_PredmetID
                                                                                                                                LIMIT 1
                                                                                                                            )
                                                                INNER JOIN
                                                                Prev AS Prev_naziv ON Predmet.MUZEJSKI_PREDMET_mr_id = Prev_naziv.Mr_id_1 AND 
                                                                                        Prev_naziv.Prev_Polje_naziv_teh_dok_o = '009'
                                                                INNER JOIN
                                                                Jezik AS Jezik_naziv ON Prev_naziv.Prev_jezik_id = Jezik_naziv.JEZIK_ID
                                                                LEFT OUTER JOIN
                                                                Tura_s ON Tura_s.Tura_s_id = ?
                                                                LEFT OUTER JOIN
                                                                Prev AS Prev_opis_tura ON Tura_s.Tura_s_mr_id = Prev_opis_tura.Mr_id_1 AND 
                                                                                            Prev_opis_tura.Prev_Polje_naziv_teh_dok_o = 'tura_s_opis' AND 
                                                                                            Prev_opis_tura.Prev_jezik_id = (
                                                                                                                            SELECT Jezik_id
                                                                                                                                FROM Jezik J
                                                                                                                                WHERE J.Jezik_sn = ?
                                                                                                                                LIMIT 1
                                                                                                                        )
                                                                INNER JOIN
                                                                Prev AS Prev_opis ON Predmet.MUZEJSKI_PREDMET_mr_id = Prev_opis.Mr_id_1 AND 
                                                                                    Prev_opis.Prev_Polje_naziv_teh_dok_o = '001'
                                                                INNER JOIN
                                                                Jezik AS Jezik_opis ON Prev_opis.Prev_jezik_id = Jezik_opis.JEZIK_ID
                                                                INNER JOIN
                                                                Prev AS Prev_kolekcija ON Oraaa_kolekcija.org_mr_id = Prev_kolekcija.Mr_id_1 AND 
                                                                                            Prev_kolekcija.Prev_Polje_naziv_teh_dok_o = '031'
                                                                INNER JOIN
                                                                Jezik AS Jezik_kolekcija ON Prev_kolekcija.Prev_jezik_id = Jezik_kolekcija.JEZIK_ID
                                                                INNER JOIN
                                                                Prev AS Prev_prostor ON Lokac.lokac_mr_id = Prev_prostor.Mr_id_1 AND 
                                                                                        Prev_prostor.Prev_Polje_naziv_teh_dok_o = '050'
                                                                INNER JOIN
                                                                Jezik AS Jezik_prostor ON Prev_prostor.Prev_jezik_id = Jezik_prostor.JEZIK_ID
                                                                INNER JOIN
                                                                Prev AS Prev_share ON Predmet.MUZEJSKI_PREDMET_mr_id = Prev_share.Mr_id_1 AND 
                                                                                        Prev_share.Prev_Polje_naziv_teh_dok_o = '048'
                                                                INNER JOIN
                                                                Jezik AS Jezik_share ON Prev_share.Prev_jezik_id = Jezik_share.JEZIK_ID
                                                                LEFT OUTER JOIN
                                                                Prev AS Prev_naziv_prethodni ON Predmet_prethodni.MUZEJSKI_PREDMET_mr_id = Prev_naziv_prethodni.Mr_id_1 AND 
                                                                                                Prev_naziv_prethodni.Prev_Polje_naziv_teh_dok_o = '009' AND 
                                                                                                Prev_naziv_prethodni.Prev_jezik_id = (
                                                                                                                                        SELECT Jezik_id
                                                                                                                                            FROM Jezik J
                                                                                                                                            WHERE J.Jezik_sn = ?
                                                                                                                                            LIMIT 1
                                                                                                                                    )
                                                                LEFT OUTER JOIN
                                                                Prev AS Prev_naziv_sledeci ON Predmet_sledeci.MUZEJSKI_PREDMET_mr_id = Prev_naziv_sledeci.Mr_id_1 AND 
                                                                                                Prev_naziv_sledeci.Prev_Polje_naziv_teh_dok_o = '009' AND 
                                                                                                Prev_naziv_sledeci.Prev_jezik_id = (
                                                                                                                                    SELECT Jezik_id
                                                                                                                                        FROM Jezik J
                                                                                                                                        WHERE J.Jezik_sn = ?
                                                                                                                                        LIMIT 1
                                                                                                                                )
                                                            WHERE Oraaa.KOD_ORG = ? AND 
                                                                Jezik_naziv.Jezik_sn = ? AND 
                                                                Jezik_opis.Jezik_sn = ? AND 
                                                                Jezik_kolekcija.Jezik_sn = ? AND 
                                                                Jezik_prostor.Jezik_sn = ? AND 
                                                                Jezik_share.Jezik_sn = ? AND
                                                                Predmet.PredmetId = ?", StavkaTureId, LanguageCode, StavkaTureId, LanguageCode, UstanovaOznaka, StavkaTureId, LanguageCode, LanguageCode, LanguageCode, UstanovaOznaka, LanguageCode, LanguageCode, LanguageCode, LanguageCode, LanguageCode, ObjekatId);

                    // Four ? marks: LanguageCode for the description's Jezik_id lookup,
                    // UstanovaOznaka, LanguageCode for the file's own language, and ObjekatId.
                    // VideoUri joins the UrlDatastore value from Maste, the literal 'mp4/' and the
                    // file path, with no slash added between the first two. A NULL UrlDatastore or
                    // an empty Maste table makes VideoUri NULL. A file whose Jezik_id is NULL or
                    // matches no Jezik row passes the language test through JEZIK_ID IS NULL.
                    Video = connection.Query<Video>(@"   SELECT coalesce(Prev_opis.Prev_tekst_html, '---') AS Naziv,
                                                               (
                                                                   SELECT Maste.UrlDatastore
                                                                     FROM Maste
                                                               )
                                                        ||     'mp4/' || [Replace](Medijateka.MedijatekaPutanjaFajla, '\', '/') AS VideoUri
                                                          FROM Medijateka
                                                               INNER JOIN
                                                               Predmet ON Medijateka.mr_id = Predmet.MUZEJSKI_PREDMET_mr_id
                                                               INNER JOIN
                                                               Predm_oj ON Predmet.PredmetID = Predm_oj.Predm_oj_PredmetID
                                                               INNER JOIN
                                                               Oraaa ON Predm_oj.Predm_oj_id_oraaa = Oraaa.ID_ORAAA
                                                               INNER JOIN
                                                               VrstaFajla ON Medijateka.VrstaFajla_id = VrstaFajla.VrstaFajla_id
                                                               LEFT OUTER JOIN
                                                               jezik ON Medijateka.Jezik_id = Jezik.JEZIK_ID-- --------------------------------------------------------------
                                                               LEFT OUTER JOIN
                                                               Prev AS Prev_opis ON Medijateka.Mdt_mr_id = Prev_opis.Mr_id_1 AND 
                                                                                    Prev_opis.Prev_Polje_naziv_teh_dok_o = 'MedijatekaOpis' AND 
                                                                                    Prev_opis.Prev_jezik_id = (
                                                                                                                  SELECT Jezik_id
                                                                                                                    FROM Jezik J
                                                                                                                   WHERE J.Jezik_sn = ?
                                                                                                                   LIMIT 1
                                                                                                              )
                                                         WHERE Oraaa.KOD_ORG = ? AND 
                                                               VrstaFajla.VrstaFajla_o = 'MP4' AND 
                                                               (Jezik.Jezik_sn = ? OR 
                                                                Jezik.JEZIK_ID IS NULL) AND 
                                                               Predmet.PredmetID = ?", LanguageCode, UstanovaOznaka, LanguageCode, ObjekatId);
                }
                else if (ObjekatTip == ObjekatTip.Prostor)
                {
                    // Uses the same LOKAC_HIJE hierarchy as EksponatiObjekat. BrojEksponata counts
                    // the Predm_oj placements in this Lokac or in any Lokac below it, among
                    // Predmet rows whose Id_oraaa_ustanova Oraaa has an Oj_Sort_Oznaka starting
                    // with the organisation's. A Predmet placed twice counts twice. Oznaka is KANC
                    // unless KANC is NULL or empty: KANC '' with O_LOK 'S3' gives 'S3'. The nine
                    // arguments are UstanovaOznaka twice, LanguageCode, UstanovaOznaka twice,
                    // LanguageCode three times, then ObjekatId.
                    Objekat = connection.Query<Objekat>(@"   WITH LOKAC_HIJE AS (
                                                                SELECT ID_LOKAC,
                                                                       ID_LOKAC_1 AS ID_LOKAC_TOP
                                                                  FROM LOKAC
                                                                       INNER JOIN
                                                                       Oraaa ON LOKAC.id_oraaa = Oraaa.ID_ORAAA
                                                                 WHERE Oraaa.KOD_ORG = ?
                                                                UNION ALL
                                                                SELECT lokac_pod.id_lokac,
                                                                       lokac_nad.ID_LOKAC_1 AS ID_LOKAC_TOP
                                                                  FROM LOKAC AS lokac_nad
                                                                       INNER JOIN
                                                                       LOKAC_HIJE AS lokac_pod ON lokac_pod.ID_LOKAC_TOP = lokac_nad.ID_LOKAC
                                                                       INNER JOIN
                                                                       Oraaa ON lokac_nad.id_oraaa = Oraaa.ID_ORAAA
                                                                 WHERE Oraaa.KOD_ORG = ?
                                                            )
                                                            SELECT Lokac.ID_LOKAC AS Id,
                                                                   Lokac.lokac_mr_id AS MrId,
                                                                   COALESCE(NULLIF(Lokac.KANC, ''), Lokac.O_LOK) AS Oznaka,
                                                                   Prev_naziv.Prev_tekst_html AS Naziv,
                                                                   Prev_opis.Prev_tekst_html AS Opis,
                                                                   NULL AS Kolekcija,
                                                                   NULL AS Prostor,
                                                                   Lokac.Lokac_x AS X,
                                                                   Lokac.Lokac_y AS Y,
                                                                   Prev_share.Prev_tekst_html AS Share,
                                                                   '" + Expansion.UriWeb_s + @"' || '/' || (
                                                                                                               SELECT [Replace](Medijateka.MedijatekaPutanjaFajla, '\', '/') 
                                                                                                                 FROM Medijateka
                                                                                                                      INNER JOIN
                                                                                                                      VrstaFajla ON Medijateka.VrstaFajla_id = VrstaFajla.VrstaFajla_id
                                                                                                                WHERE VrstaFajla.VrstaFajla_o = 'JPG' AND 
                                                                                                                      Medijateka.mr_id = Lokac.lokac_mr_id
                                                                                                                ORDER BY Medijateka.MedijatekaOznaka
                                                                                                                LIMIT 1
                                                                                                           )
                                                                   AS FotoUri,
                                                                   '" + Expansion.UriMp3 + @"' || '/' || (
                                                                                                             SELECT [Replace](Medijateka.MedijatekaPutanjaFajla, '\', '/') 
                                                                                                               FROM Medijateka
                                                                                                                    INNER JOIN
                                                                                                                    VrstaFajla ON Medijateka.VrstaFajla_id = VrstaFajla.VrstaFajla_id
                                                                                                                    INNER JOIN
                                                                                                                    Jezik ON Medijateka.Jezik_id = Jezik.JEZIK_ID
                                                                                                              WHERE VrstaFajla.VrstaFajla_o = 'MP3' AND 
                                                                                                                    Jezik.Jezik_sn = ? AND
                                                                                                                    Medijateka.mr_id = Lokac.lokac_mr_id
                                                                                                              ORDER BY Medijateka.MedijatekaOznaka
                                                                                                              LIMIT 1
                                                                                                         )
                                                                   AS AudioUri,
                                                                   (
                                                                       SELECT count( * ) 
                                                                         FROM Predmet AS M
                                                                              INNER JOIN
                                                                              Predm_oj AS P ON M.PredmetID = P.Predm_oj_PredmetID
                                                                              INNER JOIN
                                                                              Oraaa AS O ON M.Id_oraaa_ustanova = O.ID_ORAAA
                                                                        WHERE O.Oj_Sort_Oznaka LIKE (
                                                                                                        SELECT Oraaa.Oj_Sort_Oznaka
                                                                                                          FROM Oraaa
                                                                                                         WHERE Oraaa.KOD_ORG = ?
                                                                                                    )
                                                            ||                                      '%' AND 
                                                                              P.Predm_oj_id_lokac IN (
                                                                                  SELECT LOKAC_HIJE.ID_LOKAC
                                                                                    FROM LOKAC_HIJE
                                                                                   WHERE LOKAC_HIJE.ID_LOKAC_TOP = Lokac.ID_LOKAC OR 
                                                                                         LOKAC_HIJE.ID_LOKAC = Lokac.ID_LOKAC
                                                                              )
                                                                   )
                                                                   AS BrojEksponata,
                                                                   NULL AS IdPrethodni,
                                                                   NULL AS NazivPrethodni,
                                                                   NULL AS IdSledeci,
                                                                   NULL AS NazivSledeci
                                                              FROM Lokac
                                                                   INNER JOIN
                                                                   Oraaa ON Lokac.id_oraaa = Oraaa.ID_ORAAA
                                                                   INNER JOIN
                                                                   Prev AS Prev_naziv ON Lokac.lokac_mr_id = Prev_naziv.Mr_id_1 AND 
                                                                                         Prev_naziv.Prev_Polje_naziv_teh_dok_o = '050'
                                                                   INNER JOIN
                                                                   Jezik AS Jezik_naziv ON Prev_naziv.Prev_jezik_id = Jezik_naziv.JEZIK_ID
                                                                   INNER JOIN
                                                                   Prev AS Prev_opis ON Lokac.lokac_mr_id = Prev_opis.Mr_id_1 AND 
                                                                                        Prev_opis.Prev_Polje_naziv_teh_dok_o = '051'
                                                                   INNER JOIN
                                                                   Jezik AS Jezik_opis ON Prev_opis.Prev_jezik_id = Jezik_opis.JEZIK_ID
                                                                   INNER JOIN
                                                                   Prev AS Prev_share ON Lokac.lokac_mr_id = Prev_share.Mr_id_1 AND 
                                                                                         Prev_share.Prev_Polje_naziv_teh_dok_o = '048'
                                                                   INNER JOIN
                                                                   Jezik AS Jezik_share ON Prev_share.Prev_jezik_id = Jezik_share.JEZIK_ID
                                                             WHERE Oraaa.KOD_ORG = ? AND 
                                                                   Jezik_naziv.Jezik_sn = ? AND 
                                                                   Jezik_opis.Jezik_sn = ? AND 
                                                                   Jezik_share.Jezik_sn = ? AND
                                                                   Lokac.ID_LOKAC = ?", UstanovaOznaka, UstanovaOznaka, LanguageCode, UstanovaOznaka, UstanovaOznaka, LanguageCode, LanguageCode, LanguageCode, ObjekatId);

                    // Has the same shape as the Eksponat video query, but the files are those
                    // whose mr_id is the Lokac's lokac_mr_id. The arguments are LanguageCode,
                    // UstanovaOznaka, LanguageCode and ObjekatId, in that order. Naziv falls back
                    // to '---' when the file's Mdt_mr_id has no 'MedijatekaOpis' text in the
                    // requested language.
                    Video = connection.Query<Video>(@"   SELECT coalesce(Prev_opis.Prev_tekst_html, '---') AS Naziv,
                                                               (
                                                                   SELECT Maste.UrlDatastore
                                                                     FROM Maste
                                                               )
                                                        ||     'mp4/' || [Replace](Medijateka.MedijatekaPutanjaFajla, '\', '/') AS VideoUri
                                                          FROM Medijateka
                                                               INNER JOIN
                                                               Lokac ON Medijateka.mr_id = Lokac.lokac_mr_id
                                                               INNER JOIN
                                                               Oraaa ON Lokac.id_oraaa = Oraaa.ID_ORAAA
                                                               INNER JOIN
                                                               VrstaFajla ON Medijateka.VrstaFajla_id = VrstaFajla.VrstaFajla_id
                                                               LEFT OUTER JOIN
                                                               jezik ON Medijateka.Jezik_id = Jezik.JEZIK_ID
                                                               LEFT OUTER JOIN
                                                               Prev AS Prev_opis ON Medijateka.Mdt_mr_id = Prev_opis.Mr_id_1 AND 
                                                                                    Prev_opis.Prev_Polje_naziv_teh_dok_o = 'MedijatekaOpis' AND 
                                                                                    Prev_opis.Prev_jezik_id = (
                                                                                                                  SELECT Jezik_id
                                                                                                                    FROM Jezik J
                                                                                                                   WHERE J.Jezik_sn = ?
                                                                                                                   LIMIT 1
                                                                                                              )
                                                         WHERE Oraaa.KOD_ORG = ? AND 
                                                               VrstaFajla.VrstaFajla_o = 'MP4' AND 
                                                               (Jezik.Jezik_sn = ? OR 
                                                                Jezik.JEZIK_ID IS NULL) AND 
                                                               Lokac.ID_LOKAC = ?;", LanguageCode, UstanovaOznaka, LanguageCode, ObjekatId);
                }
                else if (ObjekatTip == ObjekatTip.Tranzicija)
                {
                    // Reads a Tura_s row of type 'T' whose Tura_z is also of type 'T', belongs to
                    // the given KOD_ORG, and has a date window containing the current time.
                    // Outside that window the list is empty. Only Naziv, Opis and the first JPG
                    // and MP3 of the row are filled, while the coordinate, share, count and
                    // neighbour columns are NULL. FotoUri and AudioUri order the candidate files
                    // by MedijatekaOznaka before LIMIT 1, so the lowest label wins. The arguments
                    // are LanguageCode, UstanovaOznaka, LanguageCode twice, then ObjekatId.
                    Objekat = connection.Query<Objekat>(@"  SELECT Tura_s.Tura_s_id AS Id,
                                                               Tura_s.Tura_s_mr_id AS MrId,
                                                               NULL AS Oznaka,
                                                               Prev_naziv.Prev_tekst_html AS naziv,
                                                               Prev_opis.Prev_tekst_html AS Opis,
                                                               NULL AS Kolekcija,
                                                               NULL AS Prostor,
                                                               NULL AS X,
                                                               NULL AS Y,
                                                               NULL AS Share,
                                                               '" + Expansion.UriWeb_s + @"' || '/' || (
                                                                                                           SELECT [Replace](Medijateka.MedijatekaPutanjaFajla, '\', '/') 
                                                                                                             FROM Medijateka
                                                                                                                  INNER JOIN
                                                                                                                  VrstaFajla ON Medijateka.VrstaFajla_id = VrstaFajla.VrstaFajla_id
                                                                                                            WHERE VrstaFajla.VrstaFajla_o = 'JPG' AND 
                                                                                                                  Medijateka.mr_id = Tura_s.Tura_s_mr_id
                                                                                                            ORDER BY Medijateka.MedijatekaOznaka
                                                                                                            LIMIT 1
                                                                                                       )
                                                               AS FotoUri,
                                                               '" + Expansion.UriMp3 + @"' || '/' || (
                                                                                                         SELECT [Replace](Medijateka.MedijatekaPutanjaFajla, '\', '/') 
                                                                                                           FROM Medijateka
                                                                                                                INNER JOIN
                                                                                                                VrstaFajla ON Medijateka.VrstaFajla_id = VrstaFajla.VrstaFajla_id
                                                                                                                INNER JOIN
                                                                                                                Jezik ON Medijateka.Jezik_id = Jezik.JEZIK_ID
                                                                                                          WHERE VrstaFajla.VrstaFajla_o = 'MP3' AND 
                                                                                                                Jezik.Jezik_sn = ? AND 
                                                                                                                Medijateka.mr_id = Tura_s.Tura_s_mr_id
                                                                                                          ORDER BY Medijateka.MedijatekaOznaka
                                                                                                          LIMIT 1
                                                                                                     )
                                                               AS AudioUri,
                                                               NULL AS BrojEksponata,
                                                               NULL AS IdPrethodni,
                                                               NULL AS NazivPrethodni,
                                                               NULL AS IdSledeci,
                                                               NULL AS NazivSledeci
                                                          FROM Tura_s
                                                               INNER JOIN
                                                               Tura_z ON Tura_s.Tura_s_z_id = Tura_z.Tura_z_id
                                                               INNER JOIN
                                                               Oraaa ON Tura_z.Tura_z_id_oraaa = Oraaa.ID_ORAAA
                                                               INNER JOIN
                                                               Prev AS Prev_naziv ON Tura_s.Tura_s_mr_id = Prev_naziv.Mr_id_1 AND 
                                                                                     Prev_naziv.Prev_Polje_naziv_teh_dok_o = 'Tura_s_n'
                                                               INNER JOIN
                                                               Jezik AS Jezik_naziv ON Prev_naziv.Prev_jezik_id = Jezik_naziv.JEZIK_ID
                                                               INNER JOIN
                                                               Prev AS Prev_opis ON Tura_s.Tura_s_mr_id = Prev_opis.Mr_id_1 AND 
                                                                                    Prev_opis.Prev_Polje_naziv_teh_dok_o = 'Tura_s_opis'
                                                               INNER JOIN
                                                               Jezik AS Jezik_opis ON Prev_opis.Prev_jezik_id = Jezik_opis.JEZIK_ID
                                                         WHERE Tura_z.Tura_z_tip = 'T' AND 
                                                               datetime() BETWEEN Tura_z.Tura_z_d_od AND Tura_z.Tura_z_d_do AND 
                                                               Tura_s.Tura_s_tip = 'T' AND 
                                                               Oraaa.KOD_ORG = ? AND 
                                                               Jezik_naziv.Jezik_sn = ? AND 
                                                               Jezik_opis.Jezik_sn = ? AND 
                                                               Tura_s.Tura_s_id = ?", LanguageCode, UstanovaOznaka, LanguageCode, LanguageCode, ObjekatId);

                    // Applies the same type and date-window checks as the Objekat query above, so
                    // a video is listed only while its Tura_z is valid. Files attach through
                    // Tura_s_mr_id. The four arguments are LanguageCode, UstanovaOznaka,
                    // LanguageCode and ObjekatId.
                    Video = connection.Query<Video>(@"   SELECT coalesce(Prev_opis.Prev_tekst_html, '---') AS Naziv,
                                                               (
                                                                   SELECT Maste.UrlDatastore
                                                                     FROM Maste
                                                               )
                                                        ||     'mp4/' || [Replace](Medijateka.MedijatekaPutanjaFajla, '\', '/') AS VideoUri
                                                          FROM Medijateka
                                                               INNER JOIN
                                                               Tura_s ON MEDIJATEKA.mr_id = Tura_s.Tura_s_mr_id
                                                               INNER JOIN
                                                               Tura_z ON Tura_s.Tura_s_z_id = Tura_z.Tura_z_id
                                                               INNER JOIN
                                                               Oraaa ON Tura_z.Tura_z_id_oraaa = ORAAA.ID_ORAAA
                                                               INNER JOIN
                                                               VrstaFajla ON Medijateka.VrstaFajla_id = VrstaFajla.VrstaFajla_id
                                                               LEFT OUTER JOIN
                                                               jezik ON Medijateka.Jezik_id = Jezik.JEZIK_ID
                                                               LEFT OUTER JOIN
                                                               Prev AS Prev_opis ON Medijateka.Mdt_mr_id = Prev_opis.Mr_id_1 AND 
                                                                                    Prev_opis.Prev_Polje_naziv_teh_dok_o = 'MedijatekaOpis' AND 
                                                                                    Prev_opis.Prev_jezik_id = (
                                                                                                                  SELECT Jezik_id
                                                                                                                    FROM Jezik J
                                                                                                                   WHERE J.Jezik_sn = ?
                                                                                                                   LIMIT 1
                                                                                                              )
                                                         WHERE Tura_z.Tura_z_tip = 'T' AND 
                                                               datetime() BETWEEN Tura_z.Tura_z_d_od AND Tura_z.Tura_z_d_do AND 
                                                               Tura_s.Tura_s_tip = 'T' AND 
                                                               Oraaa.KOD_ORG = ? AND 
                                                               VrstaFajla.VrstaFajla_o = 'MP4' AND 
                                                               (Jezik.Jezik_sn = ? OR 
                                                                Jezik.JEZIK_ID IS NULL) AND 
                                                               Tura_s.Tura_s_id = ?", LanguageCode, UstanovaOznaka, LanguageCode, ObjekatId);
                }
            }
            catch (Exception)
            {
                // Rethrown unchanged. Neither list of the chosen branch is returned when either of
                // its queries fails.
                throw;
            }
            finally
            {
                // Closes the connection after both queries of the branch, or after the first
                // failure.
                connection?.Close();
            }

            // Item1 holds the Objekat list and Item2 holds the Video list. Both are null when no
            // branch ran.
            return new Tuple<List<Objekat>, List<Video>>(Objekat, Video);
        }

        /// <summary>
        /// Loads one Tura_z header and its item list. The header query is the Ture query with an
        /// added Tura_z_id filter, so it is empty when the id belongs to another type, lies outside
        /// its date window or lacks one of its texts. EksponatiId switches the item source. When it
        /// is null, the items come from the Tura_s rows of TuraId: as Pitanje rows with Odgovor1 to
        /// Odgovor4 for Kviz, and as Naziv rows otherwise. When it is non-null, the given Predmet
        /// ids are listed directly, independent of TuraId.
        /// </summary>
        public static Tuple<List<Tura>, List<TuraItem>> Tura(string UstanovaOznaka, TuraTip TuraTip, int TuraId, int[] EksponatiId, string LanguageCode)
        {
            // Filled by the header query, which always runs first.
            List<Tura> Tura = null;
            // Filled by exactly one of the three item queries below.
            List<TuraItem> TuraItem = null;
            SQLiteConnection connection = null;

            // The header query and the chosen item query share this block, so a failure in either
            // discards both results.
            try
            {
                // A single connection for the header query and the item query.
                connection = new SQLiteConnection(Baza.FilePath);
                // Parameters bind in order to UstanovaOznaka, LanguageCode three times, the
                // TuraTip letter and TuraId. Audio, Decija and Znakovna are 1 only for 'D'. Broj
                // counts every Tura_s row of the matching types, whether or not EksponatiId is
                // given.
                Tura = connection.Query<Tura>(@" SELECT Tura_z.Tura_z_id AS Id
	                                                ,Tura_z.Tura_z_o AS Oznaka
	                                                ,Prev_naziv.Prev_tekst_html AS Naziv
	                                                ,Prev_opis.Prev_tekst_html AS Opis
	                                                ,CAST(CASE Tura_z.Tura_z_audio
		                                                WHEN 'D'
			                                                THEN 1
		                                                ELSE 0
		                                                END AS BIT) AS Audio
	                                                ,CAST(CASE Tura_z.Tura_z_decija
		                                                WHEN 'D'
			                                                THEN 1
		                                                ELSE 0
		                                                END AS BIT) AS Decija
	                                                ,CAST(CASE Tura_z.Tura_z_znakovna
		                                                WHEN 'D'
			                                                THEN 1
		                                                ELSE 0
		                                                END AS BIT) AS Znakovna
	                                                ,Tura_z.Tura_z_cena AS Cena
	                                                ,Prev_share.Prev_tekst_html AS Share
	                                                ,'" + Expansion.UriWeb_s + @"' || '/' || 
                                                        (
		                                                    SELECT Replace(Medijateka.MedijatekaPutanjaFajla, '\', '/')
		                                                    FROM Medijateka
		                                                    INNER JOIN VrstaFajla ON Medijateka.VrstaFajla_id = VrstaFajla.VrstaFajla_id
		                                                    WHERE VrstaFajla.VrstaFajla_o = 'JPG'
			                                                    AND Medijateka.mr_id = Tura_z.Tura_z_mr_id limit 1
		                                                ) AS FotoUri
	                                                ,IFNULL((
			                                                SELECT COUNT(*)
			                                                FROM Tura_s
			                                                WHERE Tura_s_z_id = Tura_z_id
				                                                AND Tura_s_tip IN (" + (TuraTip == TuraTip.Kviz ? "'T'" : "'E', 'P'") + @")
			                                                ), 0) AS Broj
                                                FROM Tura_z
                                                INNER JOIN Oraaa ON Tura_z.Tura_z_id_oraaa = Oraaa.ID_ORAAA
                                                INNER JOIN Prev AS Prev_naziv ON Tura_z.Tura_z_mr_id = Prev_naziv.Mr_id_1
	                                                AND Prev_naziv.Prev_Polje_naziv_teh_dok_o = 'Tura_z_n'
                                                INNER JOIN Jezik AS Jezik_naziv ON Prev_naziv.Prev_jezik_id = Jezik_naziv.JEZIK_ID
                                                INNER JOIN Prev AS Prev_opis ON Tura_z.Tura_z_mr_id = Prev_opis.Mr_id_1
	                                                AND Prev_opis.Prev_Polje_naziv_teh_dok_o = 'Tura_z_opis'
                                                INNER JOIN Jezik AS Jezik_opis ON Prev_opis.Prev_jezik_id = Jezik_opis.JEZIK_ID
                                                INNER JOIN Prev AS Prev_share ON Tura_z.Tura_z_mr_id = Prev_share.Mr_id_1
	                                                AND Prev_share.Prev_Polje_naziv_teh_dok_o = 'Tura_z_share_tekst'
                                                INNER JOIN Jezik AS Jezik_share ON Prev_share.Prev_jezik_id = Jezik_share.JEZIK_ID
                                                WHERE Oraaa.KOD_ORG = ?
	                                                AND Jezik_naziv.Jezik_sn = ?
	                                                AND Jezik_opis.Jezik_sn = ?
	                                                AND Jezik_share.Jezik_sn = ?
	                                                AND Tura_z.Tura_z_tip = ?
	                                                AND DATETIME() BETWEEN Tura_z.Tura_z_d_od
		                                                AND Tura_z.Tura_z_d_do
                                                    AND Tura_z.Tura_z_id = ?", UstanovaOznaka, LanguageCode, LanguageCode, LanguageCode, ((char)TuraTip).ToString(), TuraId);

                // A null EksponatiId means the items are read from the Tura_s rows of TuraId.
                if (EksponatiId == null)
                {
                    // Kviz rows use different Prev field codes and a different item shape, so they
                    // get a separate query.
                    if (TuraTip == TuraTip.Kviz)
                    {
                        // Each of the six Prev fields must exist in the requested language, or the
                        // row is dropped. These are 'Tura_s_opis', the four Tura_s_kviz_s_pred_odg
                        // codes and 'Tura_s_kviz_s_tacan_odg_koment'. The Tura_z type is fixed to
                        // 'K' in the SQL, and its date window must contain the current time. Only
                        // the first ? takes TuraId, and the other six take LanguageCode. Rows are
                        // ordered by Tura_s_sort, with Tura_s_id breaking ties.
                        TuraItem = connection.Query<TuraItem>(@"  SELECT Tura_s.Tura_s_id AS Id,
                                                                        Tura_s.Tura_s_o AS Oznaka,
                                                                        Prev_pitanje.Prev_tekst_html AS Pitanje,
                                                                        Prev_odgovor1.Prev_tekst_html AS Odgovor1,
                                                                        Prev_odgovor2.Prev_tekst_html AS Odgovor2,
                                                                        Prev_odgovor3.Prev_tekst_html AS Odgovor3,
                                                                        Prev_odgovor4.Prev_tekst_html AS Odgovor4,
                                                                        Tura_s.Tura_s_Kviz_s_tacan_odgovor AS TacanOdgovor,
                                                                        Prev_komentar.Prev_tekst_html AS Komentar,
                                                                        Tura_s.Tura_s_Kviz_s_bodova AS Bodovi,
                                                                        Tura_s.Tura_s_tip AS Tip,
                                                                        '" + Expansion.UriWeb_s + @"' || '/' || (
                                                                                                                    SELECT [Replace](Medijateka.MedijatekaPutanjaFajla, '\', '/') 
                                                                                                                        FROM Medijateka
                                                                                                                            INNER JOIN
                                                                                                                            VrstaFajla ON Medijateka.VrstaFajla_id = VrstaFajla.VrstaFajla_id
                                                                                                                    WHERE VrstaFajla.VrstaFajla_o = 'JPG' AND 
                                                                                                                            MEDIJATEKA.mr_id = Tura_s.Tura_s_mr_id
                                                                                                                    ORDER BY MedijatekaOznaka
                                                                                                                    LIMIT 1
                                                                                                                )
                                                                        AS FotoUri
                                                                    FROM Tura_s
                                                                        INNER JOIN
                                                                        Tura_z ON Tura_s.Tura_s_z_id = Tura_z.Tura_z_id
                                                                        INNER JOIN
                                                                        Oraaa ON Tura_z.Tura_z_id_oraaa = Oraaa.ID_ORAAA
                                                                        LEFT OUTER JOIN
                                                                        Predmet ON Tura_s.Tura_s_mr_id_1 = Predmet.MUZEJSKI_PREDMET_mr_id
                                                                        LEFT OUTER JOIN
                                                                        Lokac ON Tura_s.Tura_s_mr_id_1 = Lokac.lokac_mr_id
                                                                        INNER JOIN
                                                                        Prev AS Prev_pitanje ON Tura_s.Tura_s_mr_id = Prev_pitanje.Mr_id_1 AND 
                                                                                                Prev_pitanje.Prev_Polje_naziv_teh_dok_o = 'Tura_s_opis'
                                                                        INNER JOIN
                                                                        Jezik AS Jezik_pitanje ON Prev_pitanje.Prev_jezik_id = Jezik_pitanje.JEZIK_ID
                                                                        INNER JOIN
                                                                        Prev AS Prev_odgovor1 ON Tura_s.Tura_s_mr_id = Prev_odgovor1.Mr_id_1 AND 
                                                                                                Prev_odgovor1.Prev_Polje_naziv_teh_dok_o = 'Tura_s_kviz_s_pred_odg_1'
                                                                        INNER JOIN
                                                                        Jezik AS Jezik_odgovor1 ON Prev_odgovor1.Prev_jezik_id = Jezik_odgovor1.JEZIK_ID
                                                                        INNER JOIN
                                                                        Prev AS Prev_odgovor2 ON Tura_s.Tura_s_mr_id = Prev_odgovor2.Mr_id_1 AND 
                                                                                                Prev_odgovor2.Prev_Polje_naziv_teh_dok_o = 'Tura_s_kviz_s_pred_odg_2'
                                                                        INNER JOIN
                                                                        Jezik AS Jezik_odgovor2 ON Prev_odgovor2.Prev_jezik_id = Jezik_odgovor2.JEZIK_ID
                                                                        INNER JOIN
                                                                        Prev AS Prev_odgovor3 ON Tura_s.Tura_s_mr_id = Prev_odgovor3.Mr_id_1 AND 
                                                                                                Prev_odgovor3.Prev_Polje_naziv_teh_dok_o = 'Tura_s_kviz_s_pred_odg_3'
                                                                        INNER JOIN
                                                                        Jezik AS Jezik_odgovor3 ON Prev_odgovor3.Prev_jezik_id = Jezik_odgovor3.JEZIK_ID
                                                                        INNER JOIN
                                                                        Prev AS Prev_odgovor4 ON Tura_s.Tura_s_mr_id = Prev_odgovor4.Mr_id_1 AND 
                                                                                                Prev_odgovor4.Prev_Polje_naziv_teh_dok_o = 'Tura_s_kviz_s_pred_odg_4'
                                                                        INNER JOIN
                                                                        Jezik AS Jezik_odgovor4 ON Prev_odgovor4.Prev_jezik_id = Jezik_odgovor4.JEZIK_ID
                                                                        INNER JOIN
                                                                        Prev AS Prev_komentar ON Tura_s.Tura_s_mr_id = Prev_komentar.Mr_id_1 AND 
                                                                                                Prev_komentar.Prev_Polje_naziv_teh_dok_o = 'Tura_s_kviz_s_tacan_odg_koment'
                                                                        INNER JOIN
                                                                        Jezik AS Jezik_komentar ON Prev_komentar.Prev_jezik_id = Jezik_komentar.JEZIK_ID
                                                                    WHERE Tura_z.Tura_z_tip = 'K' AND 
                                                                        datetime() BETWEEN Tura_z.Tura_z_d_od AND Tura_z.Tura_z_d_do AND 
                                                                        Tura_z.Tura_z_id = ? AND 
                                                                        Jezik_pitanje.Jezik_sn = ? AND 
                                                                        Jezik_odgovor1.Jezik_sn = ? AND 
                                                                        Jezik_odgovor2.Jezik_sn = ? AND 
                                                                        Jezik_odgovor3.Jezik_sn = ? AND 
                                                                        Jezik_odgovor4.Jezik_sn = ? AND 
                                                                        Jezik_komentar.Jezik_sn = ?
                                                                    ORDER BY Tura_s.Tura_s_sort,
                                                                            Tura_s.Tura_s_id", TuraId, LanguageCode, LanguageCode, LanguageCode, LanguageCode, LanguageCode, LanguageCode);
                    }
                    else
                    {
                        // ObjekatId comes from whichever of Predmet or Lokac has the mr_id stored
                        // in Tura_s_mr_id_1, trying Predmet first. A row linked to neither gets
                        // NULL. ThumbnailUri uses the Tura_s row's own JPG when one exists, and
                        // otherwise the linked record's JPG. Predm_oj is outer-joined, so a
                        // Predmet placed more than once repeats the row. The arguments are the
                        // TuraTip letter, TuraId and LanguageCode twice. Rows are ordered by
                        // Tura_s_sort, Tura_s_o and Tura_s_id.
                        TuraItem = connection.Query<TuraItem>(@" SELECT Tura_s.Tura_s_id AS Id,
                                                                       Tura_s.Tura_s_o AS Oznaka,
                                                                       Prev_naziv.Prev_tekst_html AS Naziv,
                                                                       Prev_opis.Prev_tekst_html AS Opis,
                                                                       Tura_s_tip AS Tip,
                                                                       coalesce(Predmet.PredmetID, Lokac.ID_LOKAC) AS ObjekatId,
                                                                       Tura_s.Tura_s_trajanja AS Trajanje,
                                                                       '" + Expansion.UriEma_s + @"' || '/' || Coalesce( (
                                                                                                                             SELECT [Replace](Medijateka.MedijatekaPutanjaFajla, '\', '/') 
                                                                                                                               FROM Medijateka
                                                                                                                                    INNER JOIN
                                                                                                                                    VrstaFajla ON Medijateka.VrstaFajla_id = VrstaFajla.VrstaFajla_id
                                                                                                                              WHERE VrstaFajla.VrstaFajla_o = 'JPG' AND 
                                                                                                                                    MEDIJATEKA.mr_id = Tura_s.Tura_s_mr_id
                                                                                                                              ORDER BY MedijatekaOznaka
                                                                                                                              LIMIT 1
                                                                                                                         ), (
                                                                                                                             SELECT [Replace](Medijateka.MedijatekaPutanjaFajla, '\', '/') 
                                                                                                                               FROM Medijateka
                                                                                                                                    INNER JOIN
                                                                                                                                    VrstaFajla ON Medijateka.VrstaFajla_id = VrstaFajla.VrstaFajla_id
                                                                                                                              WHERE VrstaFajla.VrstaFajla_o = 'JPG' AND 
                                                                                                                                    MEDIJATEKA.mr_id = Tura_s.Tura_s_mr_id_1
                                                                                                                              ORDER BY MedijatekaOznaka
                                                                                                                              LIMIT 1
                                                                                                                         )
                                                                                                               ) AS ThumbnailUri
                                                                  FROM Tura_s
                                                                       INNER JOIN
                                                                       Tura_z ON Tura_s.Tura_s_z_id = Tura_z.Tura_z_id
                                                                       INNER JOIN
                                                                       ORAAA ON Tura_z.Tura_z_id_oraaa = ORAAA.ID_ORAAA
                                                                       LEFT OUTER JOIN
                                                                       Predmet ON Tura_s.Tura_s_mr_id_1 = Predmet.MUZEJSKI_PREDMET_mr_id
                                                                       LEFT OUTER JOIN
                                                                       Predm_oj ON Predmet.PredmetID = Predm_oj.Predm_oj_PredmetID
                                                                       LEFT OUTER JOIN
                                                                       LOKAC ON Tura_s.Tura_s_mr_id_1 = LOKAC.lokac_mr_id
                                                                       INNER JOIN
                                                                       Prev AS Prev_naziv ON Tura_s.Tura_s_mr_id = Prev_naziv.Mr_id_1 AND 
                                                                                             Prev_naziv.Prev_Polje_naziv_teh_dok_o = 'Tura_s_n'
                                                                       INNER JOIN
                                                                       Jezik AS Jezik_naziv ON Prev_naziv.Prev_jezik_id = Jezik_naziv.JEZIK_ID
                                                                       INNER JOIN
                                                                       Prev AS Prev_opis ON Tura_s.Tura_s_mr_id = Prev_opis.Mr_id_1 AND 
                                                                                            Prev_opis.Prev_Polje_naziv_teh_dok_o = 'Tura_s_opis'
                                                                       INNER JOIN
                                                                       Jezik AS Jezik_opis ON Prev_opis.Prev_jezik_id = Jezik_opis.JEZIK_ID
                                                                 WHERE Tura_z.Tura_z_tip = ? AND 
                                                                       Tura_z.Tura_z_id = ? AND 
                                                                       Jezik_naziv.Jezik_sn = ? AND 
                                                                       Jezik_opis.Jezik_sn = ?
                                                                 ORDER BY Tura_s.Tura_s_sort,
                                                                          Tura_s.Tura_s_o,  
                                                                          Tura_s.Tura_s_id", ((char)TuraTip).ToString(), TuraId, LanguageCode, LanguageCode);
                    }
                }
                else
                {
                    // Uses the same seeding as in Mapa: an empty array gives IN (0), and the ids 3
                    // and 8 give "0,3,8".
                    string eksponatiId = "0";
                    // Every id goes into the list. Duplicates make no difference, because IN only
                    // tests membership.
                    foreach (int id in EksponatiId)
                    {
                        eksponatiId += (eksponatiId == string.Empty ? string.Empty : ",") + id.ToString();
                    }
                    // Builds TuraItem rows directly from Predmet. Id 0, an empty Oznaka, Tip 'E'
                    // and a NULL Trajanje are fixed values, and ObjekatId carries PredmetID. Only
                    // the two LanguageCode placeholders are bound, while the id list is part of
                    // the SQL text. Neither UstanovaOznaka nor TuraId restricts this query.
                    // Because Predm_oj and Lokac are outer-joined, a Predmet with no placement is
                    // still listed, and its NULL Lokac_sort puts it first in the ordering.
                    TuraItem = connection.Query<TuraItem>(@" SELECT 0 AS Id,
                                                                   '' AS Oznaka,
                                                                   Prev_naziv.Prev_tekst_html AS Naziv,
                                                                   Prev_opis.Prev_tekst_html AS Opis,
                                                                   'E' AS Tip,
                                                                   Predmet.PredmetID AS ObjekatId,
                                                                   NULL AS Trajanje,
                                                                   '" + Expansion.UriEma_s + @"' || '/' || (
                                                                                                               SELECT [Replace](Medijateka.MedijatekaPutanjaFajla, '\', '/') 
                                                                                                                 FROM Medijateka
                                                                                                                      INNER JOIN
                                                                                                                      VrstaFajla ON Medijateka.VrstaFajla_id = VrstaFajla.VrstaFajla_id
                                                                                                                WHERE VrstaFajla.VrstaFajla_o = 'JPG' AND 
                                                                                                                      Medijateka.mr_id = Predmet.MUZEJSKI_PREDMET_mr_id
                                                                                                                LIMIT 1
                                                                                                           )
                                                                   AS ThumbnailUri
                                                              FROM Predmet
                                                                   LEFT OUTER JOIN
                                                                   Predm_oj ON Predmet.PredmetID = Predm_oj.Predm_oj_PredmetID
                                                                   LEFT OUTER JOIN
                                                                   Lokac ON Predm_oj.Predm_oj_id_lokac = Lokac.ID_LOKAC
                                                                   INNER JOIN
                                                                   Prev AS Prev_naziv ON Predmet.MUZEJSKI_PREDMET_mr_id = Prev_naziv.Mr_id_1 AND 
                                                                                         Prev_naziv.Prev_Polje_naziv_teh_dok_o = '009'
                                                                   INNER JOIN
                                                                   Jezik AS Jezik_naziv ON Prev_naziv.Prev_jezik_id = Jezik_naziv.JEZIK_ID
                                                                   INNER JOIN
                                                                   Prev AS Prev_opis ON Predmet.MUZEJSKI_PREDMET_mr_id = Prev_opis.Mr_id_1 AND 
                                                                                        Prev_opis.Prev_Polje_naziv_teh_dok_o = '001'
                                                                   INNER JOIN
                                                                   Jezik AS Jezik_opis ON Prev_opis.Prev_jezik_id = Jezik_opis.JEZIK_ID
                                                             WHERE Jezik_naziv.Jezik_sn = ? AND 
                                                                   Jezik_opis.Jezik_sn = ? AND 
                                                                   Predmet.PredmetID IN (" + eksponatiId + ") " + @"
                                                             ORDER BY Lokac.Lokac_sort,
                                                                      Predm_oj.Predm_oj_sort", LanguageCode, LanguageCode);
                }
            }
            catch (Exception)
            {
                // Rethrown unchanged after the failure in the header query or the item query.
                throw;
            }
            finally
            {
                // The ?. operator handles the case where the connection was never opened.
                connection?.Close();
            }

            // Item1 holds the header list, which usually has at most one row but repeats if a text
            // has several Prev rows. Item2 holds the items.
            return new Tuple<List<Tura>, List<TuraItem>>(Tura, TuraItem);
        }

        /// <summary>
        /// Selects the query branch in EksponatiObjekat and Objekat. The explicit values start at
        /// 0, so default(ObjekatTip) is Prostor.
        /// </summary>
        public enum ObjekatTip
        {
            /// <summary>
            /// Objekat handles all three members. EksponatiObjekat treats Prostor specially and
            /// handles every other member, Tranzicija included, through Predmet_Id_1.
            /// </summary>
            Prostor = 0, Eksponat = 1, Tranzicija = 2
        }

        /// <summary>
        /// Backed by char literals, so each member's int value is its character code. Casting to
        /// char and calling ToString yields the one-letter code that is compared with
        /// Tura_z.Tura_z_tip.
        /// </summary>
        public enum TuraTip
        {
            /// <summary>
            /// Ture and Tura test only for Kviz by name, to choose the Broj filter and the item
            /// query. Tura and Izlozba both take the non-Kviz paths.
            /// </summary>
            Tura = 'T', Kviz = 'K', Izlozba = 'I'
        }
    }
}
