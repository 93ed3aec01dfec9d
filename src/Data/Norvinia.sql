-- Norvinia sample database: the tables and columns Baza reads, and a small museum in two languages.
-- The build runs this through sqlite3 into Assets/Norvinia.sqlite.
-- Media paths (Medijateka.MedijatekaPutanjaFajla, '\' becomes '/') are entries of the OBB (src/Data/obb):
--   JPG: datastore/sli/web_s/<path> (photo) and datastore/sli/ema_s/<path> (thumbnail)
--   MP3: datastore/mp3/<path>, MP4: datastore/mp4/<path>, PHS (panorama): datastore/photosphere/<path>
--   Oraaa.Photo, Oraaa.Photo_map: tensor/oraaa/<file>, Lokac.LOKAC_overlay: tensor/lokac/<file>

CREATE TABLE Jezik (
    JEZIK_ID INTEGER PRIMARY KEY,
    Jezik_sn TEXT NOT NULL
);

-- Translations: the text of field Prev_Polje_naziv_teh_dok_o of record Mr_id_1 in one language.
-- Museum/collection: 031 name, 032-037 description, 048 share. Space: 050 name, 051 description, 048 share.
-- Exhibit: 009 name, 001 description, 048 share. Tour: Tura_z_n, Tura_z_opis, Tura_z_share_tekst.
-- Tour item: Tura_s_n, Tura_s_opis (a quiz question: Tura_s_opis, Tura_s_kviz_s_pred_odg_1..4, Tura_s_kviz_s_tacan_odg_koment).
-- Media: MedijatekaNaziv, MedijatekaOpis.
CREATE TABLE Prev (
    Prev_id INTEGER PRIMARY KEY,
    Mr_id_1 INTEGER NOT NULL,
    Prev_jezik_id INTEGER NOT NULL REFERENCES Jezik (JEZIK_ID),
    Prev_Polje_naziv_teh_dok_o TEXT NOT NULL COLLATE NOCASE,
    Prev_tekst_html TEXT NOT NULL
);

-- Organisational units: the museum and its collection.
CREATE TABLE Oraaa (
    ID_ORAAA INTEGER PRIMARY KEY,
    KOD_ORG TEXT NOT NULL,
    org_mr_id INTEGER NOT NULL,
    Oj_Sort_Oznaka TEXT NOT NULL,
    ORAAA_GPSN REAL,
    ORAAA_GPSE REAL,
    Photo TEXT,
    Photo_map TEXT
);

-- Spaces; id_lokac_1 is the space above.
CREATE TABLE Lokac (
    ID_LOKAC INTEGER PRIMARY KEY,
    id_lokac_1 INTEGER REFERENCES Lokac (ID_LOKAC),
    id_oraaa INTEGER NOT NULL REFERENCES Oraaa (ID_ORAAA),
    lokac_mr_id INTEGER NOT NULL,
    O_LOK TEXT,
    KANC TEXT,
    Lokac_x INTEGER,
    Lokac_y INTEGER,
    Lokac_sort INTEGER,
    LOKAC_overlay TEXT
);

-- Exhibits; Predmet_Id_1 is the parent exhibit.
CREATE TABLE Predmet (
    PredmetID INTEGER PRIMARY KEY,
    MUZEJSKI_PREDMET_mr_id INTEGER NOT NULL,
    PredmetInventarskiBroj TEXT NOT NULL,
    PredmetBrojSpecijalnogInventara TEXT NOT NULL DEFAULT '',
    Predmet_Id_1 INTEGER REFERENCES Predmet (PredmetID),
    Id_oraaa_kolekcija INTEGER REFERENCES Oraaa (ID_ORAAA),
    Id_oraaa_ustanova INTEGER REFERENCES Oraaa (ID_ORAAA)
);

-- Where an exhibit stands: space, map position, order.
CREATE TABLE Predm_oj (
    Predm_oj_PredmetID INTEGER NOT NULL REFERENCES Predmet (PredmetID),
    Predm_oj_id_oraaa INTEGER NOT NULL REFERENCES Oraaa (ID_ORAAA),
    Predm_oj_id_lokac INTEGER REFERENCES Lokac (ID_LOKAC),
    Predm_oj_x INTEGER,
    Predm_oj_y INTEGER,
    Predm_oj_sort INTEGER,
    Predm_oj_o TEXT
);

CREATE TABLE VrstaFajla (
    VrstaFajla_id INTEGER PRIMARY KEY,
    VrstaFajla_o TEXT NOT NULL
);

-- Media of record mr_id; Mdt_mr_id is the medium's own record (its texts); Jezik_id NULL: any language.
CREATE TABLE Medijateka (
    MedijatekaID INTEGER PRIMARY KEY,
    mr_id INTEGER NOT NULL,
    Mdt_mr_id INTEGER,
    VrstaFajla_id INTEGER NOT NULL REFERENCES VrstaFajla (VrstaFajla_id),
    Jezik_id INTEGER REFERENCES Jezik (JEZIK_ID),
    MedijatekaPutanjaFajla TEXT NOT NULL,
    MedijatekaOznaka TEXT
);

CREATE TABLE Maste (
    UrlDatastore TEXT NOT NULL
);

-- Tours (T), exhibitions (I) and quizzes (K); flags 'D' (da) / 'N' (ne).
CREATE TABLE Tura_z (
    Tura_z_id INTEGER PRIMARY KEY,
    Tura_z_o TEXT,
    Tura_z_mr_id INTEGER NOT NULL,
    Tura_z_id_oraaa INTEGER NOT NULL REFERENCES Oraaa (ID_ORAAA),
    Tura_z_tip TEXT NOT NULL,
    Tura_z_audio TEXT NOT NULL DEFAULT 'N',
    Tura_z_decija TEXT NOT NULL DEFAULT 'N',
    Tura_z_znakovna TEXT NOT NULL DEFAULT 'N',
    Tura_z_cena REAL NOT NULL DEFAULT 0,
    Tura_z_d_od TEXT NOT NULL,
    Tura_z_d_do TEXT NOT NULL
);

-- Tour items: E exhibit, P space (Tura_s_mr_id_1 is the object's record), T transition or quiz question;
-- Tura_s_trajanja in seconds.
CREATE TABLE Tura_s (
    Tura_s_id INTEGER PRIMARY KEY,
    Tura_s_z_id INTEGER NOT NULL REFERENCES Tura_z (Tura_z_id),
    Tura_s_o TEXT,
    Tura_s_mr_id INTEGER NOT NULL,
    Tura_s_mr_id_1 INTEGER,
    Tura_s_tip TEXT NOT NULL,
    Tura_s_trajanja INTEGER,
    Tura_s_sort INTEGER,
    Tura_s_Kviz_s_tacan_odgovor INTEGER,
    Tura_s_Kviz_s_bodova INTEGER
);

INSERT INTO Jezik (JEZIK_ID, Jezik_sn) VALUES
    (1, 'sr-Latn'),
    (2, 'en');

INSERT INTO VrstaFajla (VrstaFajla_id, VrstaFajla_o) VALUES
    (1, 'JPG'),
    (2, 'MP3'),
    (3, 'MP4'),
    (4, 'PHS');

INSERT INTO Maste (UrlDatastore) VALUES
    ('content://example.norvinia.ZipFileContentProvider/datastore/');

-- The museum (record 100) and its collection (record 101).
INSERT INTO Oraaa (ID_ORAAA, KOD_ORG, org_mr_id, Oj_Sort_Oznaka, ORAAA_GPSN, ORAAA_GPSE, Photo, Photo_map) VALUES
    (1, 'NORVINIA', 100, '01', 44.8176, 20.4569, 'muzej.jpg', 'mapa.png'),
    (2, 'NORVINIA-ZBIRKA', 101, '0101', NULL, NULL, NULL, NULL);

-- Spaces: the building (1) with the Great Hall (2, exhibits, overlay, panorama) and the Small Hall (3, empty).
INSERT INTO Lokac (ID_LOKAC, id_lokac_1, id_oraaa, lokac_mr_id, O_LOK, KANC, Lokac_x, Lokac_y, Lokac_sort, LOKAC_overlay) VALUES
    (1, NULL, 1, 200, 'Z', '', 0, 0, 1, NULL),
    (2, 1, 1, 201, 'S1', '', 10, 8, 2, 'sala1_overlay.png'),
    (3, 1, 1, 202, 'S2', '', 30, 20, 3, NULL);

-- Exhibits: the Amphora (1) and the Helmet (2) with its children Plume (3) and Visor (4).
INSERT INTO Predmet (PredmetID, MUZEJSKI_PREDMET_mr_id, PredmetInventarskiBroj, PredmetBrojSpecijalnogInventara, Predmet_Id_1, Id_oraaa_kolekcija, Id_oraaa_ustanova) VALUES
    (1, 301, '0001', '', NULL, 2, 1),
    (2, 302, '0002', '', NULL, 2, 1),
    (3, 303, '0003', '', 2, 2, 1),
    (4, 304, '0004', 'S', 2, 2, 1),
    (5, 305, '0005', '', NULL, 2, 1);

INSERT INTO Predm_oj (Predm_oj_PredmetID, Predm_oj_id_oraaa, Predm_oj_id_lokac, Predm_oj_x, Predm_oj_y, Predm_oj_sort, Predm_oj_o) VALUES
    (1, 1, 2, 12, 10, 1, '0001'),
    (2, 1, 2, 20, 15, 2, '0002'),
    (3, 1, 2, 24, 18, 3, '0003'),
    (4, 1, 2, 28, 12, 4, '0004'),
    -- a piece the collection keeps in the Small Hall: the hall counts it, but it is not on show (no list, no map)
    (5, 2, 3, 0, 0, 1, '0005');

-- The tour (1, with a price), the exhibition (2) and the quiz (3).
INSERT INTO Tura_z (Tura_z_id, Tura_z_o, Tura_z_mr_id, Tura_z_id_oraaa, Tura_z_tip, Tura_z_audio, Tura_z_decija, Tura_z_znakovna, Tura_z_cena, Tura_z_d_od, Tura_z_d_do) VALUES
    (1, 'T1', 401, 1, 'T', 'D', 'N', 'D', 300, '2000-01-01 00:00:00', '2099-12-31 23:59:59'),
    (2, 'I1', 402, 1, 'I', 'N', 'N', 'N', 0, '2000-01-01 00:00:00', '2099-12-31 23:59:59'),
    (3, 'K1', 403, 1, 'K', 'N', 'D', 'N', 0, '2000-01-01 00:00:00', '2099-12-31 23:59:59');

INSERT INTO Tura_s (Tura_s_id, Tura_s_z_id, Tura_s_o, Tura_s_mr_id, Tura_s_mr_id_1, Tura_s_tip, Tura_s_trajanja, Tura_s_sort, Tura_s_Kviz_s_tacan_odgovor, Tura_s_Kviz_s_bodova) VALUES
    (1, 1, '1', 501, 201, 'P', 4, 1, NULL, NULL),
    (2, 1, '2', 502, 301, 'E', 3, 2, NULL, NULL),
    (3, 1, '3', 503, 302, 'E', 3, 3, NULL, NULL),
    (4, 1, '4', 504, NULL, 'T', 3, 4, NULL, NULL),
    (5, 1, '5', 505, 202, 'P', 5, 5, NULL, NULL),
    (6, 2, '1', 506, 301, 'E', 5, 1, NULL, NULL),
    (7, 2, '2', 507, 302, 'E', 5, 2, NULL, NULL),
    (8, 2, '3', 508, 304, 'E', 5, 3, NULL, NULL),
    (9, 3, '1', 509, NULL, 'T', NULL, 1, 2, 10),
    (10, 3, '2', 510, NULL, 'T', NULL, 2, 4, 20),
    (11, 3, '3', 511, NULL, 'T', NULL, 3, 1, 30);

INSERT INTO Medijateka (MedijatekaID, mr_id, Mdt_mr_id, VrstaFajla_id, Jezik_id, MedijatekaPutanjaFajla, MedijatekaOznaka) VALUES
    (1, 301, 601, 1, NULL, 'predmet\amfora_1.jpg', '1'),
    (2, 301, 602, 1, NULL, 'predmet\amfora_2.jpg', '2'),
    (3, 301, 603, 1, NULL, 'predmet\amfora_3.jpg', '3'),
    (4, 301, NULL, 2, 1, 'predmet\amfora_sr.mp3', '1'),
    (5, 301, NULL, 2, 2, 'predmet\amfora_en.mp3', '1'),
    (6, 301, 604, 3, NULL, 'predmet\amfora.mp4', '1'),
    (7, 302, NULL, 1, NULL, 'predmet\kaciga.jpg', '1'),
    (8, 303, NULL, 1, NULL, 'predmet\perjanica.jpg', '1'),
    (9, 304, NULL, 1, NULL, 'predmet\vizir.jpg', '1'),
    (10, 200, NULL, 1, NULL, 'lokac\zgrada.jpg', '1'),
    (11, 201, NULL, 1, NULL, 'lokac\sala1.jpg', '1'),
    (12, 201, NULL, 4, NULL, 'lokac\sala1_panorama.jpg', '1'),
    (13, 202, NULL, 1, NULL, 'lokac\sala2.jpg', '1'),
    (14, 401, NULL, 1, NULL, 'tura\obilazak.jpg', '1'),
    (15, 402, NULL, 1, NULL, 'tura\izlozba.jpg', '1'),
    (16, 403, NULL, 1, NULL, 'tura\kviz.jpg', '1'),
    (17, 504, NULL, 1, NULL, 'tura\prelaz.jpg', '1'),
    (18, 509, NULL, 1, NULL, 'tura\pitanje1.jpg', '1');

INSERT INTO Prev (Mr_id_1, Prev_jezik_id, Prev_Polje_naziv_teh_dok_o, Prev_tekst_html) VALUES
    -- the museum
    (100, 1, '031', 'Muzej Norvinije'),
    (100, 2, '031', 'Norvinia Museum'),
    (100, 1, '032', '<p>Muzej Norvinije čuva predmete iz antičkog doba.</p>'),
    (100, 2, '032', '<p>The Norvinia Museum keeps objects from antiquity.</p>'),
    (100, 1, '033', '<p>Otvoren je svakog dana osim ponedeljka.</p>'),
    (100, 2, '033', '<p>It is open every day except Monday.</p>'),
    (100, 1, '048', 'Posetite Muzej Norvinije!'),
    (100, 2, '048', 'Visit the Norvinia Museum!'),
    -- the collection
    (101, 1, '031', 'Antička zbirka'),
    (101, 2, '031', 'Ancient collection'),
    -- spaces
    (200, 1, '050', 'Zgrada muzeja'),
    (200, 2, '050', 'Museum building'),
    (200, 1, '051', '<p>Zgrada sa dve sale.</p>'),
    (200, 2, '051', '<p>A building with two halls.</p>'),
    (200, 1, '048', 'Zgrada Muzeja Norvinije'),
    (200, 2, '048', 'The Norvinia Museum building'),
    (201, 1, '050', 'Velika sala'),
    (201, 2, '050', 'Great Hall'),
    (201, 1, '051', '<p>Velika sala sa antičkom zbirkom.</p>'),
    (201, 2, '051', '<p>The Great Hall holds the ancient collection.</p>'),
    (201, 1, '048', 'Velika sala Muzeja Norvinije'),
    (201, 2, '048', 'The Great Hall of the Norvinia Museum'),
    (202, 1, '050', 'Mala sala'),
    (202, 2, '050', 'Small Hall'),
    (202, 1, '051', '<p>Mala sala za povremene izložbe.</p>'),
    (202, 2, '051', '<p>The Small Hall for temporary exhibitions.</p>'),
    (202, 1, '048', 'Mala sala Muzeja Norvinije'),
    (202, 2, '048', 'The Small Hall of the Norvinia Museum'),
    -- exhibits
    (301, 1, '009', 'Amfora'),
    (301, 2, '009', 'Amphora'),
    (301, 1, '001', '<p>Glinena amfora za vino.</p>'),
    (301, 2, '001', '<p>A clay amphora for wine.</p>'),
    (301, 1, '048', 'Amfora iz Muzeja Norvinije'),
    (301, 2, '048', 'The amphora of the Norvinia Museum'),
    (302, 1, '009', 'Kaciga'),
    (302, 2, '009', 'Helmet'),
    (302, 1, '001', '<p>Bronzana kaciga vojnika.</p>'),
    (302, 2, '001', '<p>A soldier''s bronze helmet.</p>'),
    (302, 1, '048', 'Kaciga iz Muzeja Norvinije'),
    (302, 2, '048', 'The helmet of the Norvinia Museum'),
    (303, 1, '009', 'Perjanica'),
    (303, 2, '009', 'Plume'),
    (303, 1, '001', '<p>Perjanica kacige.</p>'),
    (303, 2, '001', '<p>The plume of the helmet.</p>'),
    (303, 1, '048', 'Perjanica kacige'),
    (303, 2, '048', 'The plume of the helmet'),
    (304, 1, '009', 'Vizir'),
    (304, 2, '009', 'Visor'),
    (304, 1, '001', '<p>Vizir kacige.</p>'),
    (304, 2, '001', '<p>The visor of the helmet.</p>'),
    (304, 1, '048', 'Vizir kacige'),
    (304, 2, '048', 'The visor of the helmet'),
    -- tours
    (401, 1, 'Tura_z_n', 'Obilazak muzeja'),
    (401, 2, 'Tura_z_n', 'Museum tour'),
    (401, 1, 'Tura_z_opis', '<p>Kratak obilazak obe sale.</p>'),
    (401, 2, 'Tura_z_opis', '<p>A short walk through both halls.</p>'),
    (401, 1, 'Tura_z_share_tekst', 'Obilazak Muzeja Norvinije'),
    (401, 2, 'Tura_z_share_tekst', 'A tour of the Norvinia Museum'),
    (402, 1, 'Tura_z_n', 'Antičko nasleđe'),
    (402, 2, 'Tura_z_n', 'Ancient heritage'),
    (402, 1, 'Tura_z_opis', '<p>Izložba antičkih predmeta.</p>'),
    (402, 2, 'Tura_z_opis', '<p>An exhibition of ancient objects.</p>'),
    (402, 1, 'Tura_z_share_tekst', 'Izložba Antičko nasleđe'),
    (402, 2, 'Tura_z_share_tekst', 'The Ancient heritage exhibition'),
    (403, 1, 'Tura_z_n', 'Kviz o muzeju'),
    (403, 2, 'Tura_z_n', 'Museum quiz'),
    (403, 1, 'Tura_z_opis', 'Tri pitanja o muzeju.'),
    (403, 2, 'Tura_z_opis', 'Three questions about the museum.'),
    (403, 1, 'Tura_z_share_tekst', 'Kviz Muzeja Norvinije'),
    (403, 2, 'Tura_z_share_tekst', 'The Norvinia Museum quiz'),
    -- tour items
    (501, 1, 'Tura_s_n', 'Velika sala'),
    (501, 2, 'Tura_s_n', 'Great Hall'),
    (501, 1, 'Tura_s_opis', '<p>Počnite u Velikoj sali.</p>'),
    (501, 2, 'Tura_s_opis', '<p>Start in the Great Hall.</p>'),
    (502, 1, 'Tura_s_n', 'Amfora'),
    (502, 2, 'Tura_s_n', 'Amphora'),
    (502, 1, 'Tura_s_opis', '<p>U ovoj amfori se čuvalo vino.</p>'),
    (502, 2, 'Tura_s_opis', '<p>This amphora held wine.</p>'),
    (503, 1, 'Tura_s_n', 'Kaciga'),
    (503, 2, 'Tura_s_n', 'Helmet'),
    (503, 1, 'Tura_s_opis', '<p>Kaciga je od bronze.</p>'),
    (503, 2, 'Tura_s_opis', '<p>The helmet is made of bronze.</p>'),
    (504, 1, 'Tura_s_n', 'Prelaz u Malu salu'),
    (504, 2, 'Tura_s_n', 'Walk to the Small Hall'),
    (504, 1, 'Tura_s_opis', '<p>Izađite na vrata levo.</p>'),
    (504, 2, 'Tura_s_opis', '<p>Leave by the door on the left.</p>'),
    (505, 1, 'Tura_s_n', 'Mala sala'),
    (505, 2, 'Tura_s_n', 'Small Hall'),
    (505, 1, 'Tura_s_opis', '<p>Obilazak se završava u Maloj sali.</p>'),
    (505, 2, 'Tura_s_opis', '<p>The tour ends in the Small Hall.</p>'),
    (506, 1, 'Tura_s_n', 'Amfora'),
    (506, 2, 'Tura_s_n', 'Amphora'),
    (506, 1, 'Tura_s_opis', '<p>Amfora na izložbi.</p>'),
    (506, 2, 'Tura_s_opis', '<p>The amphora in the exhibition.</p>'),
    (507, 1, 'Tura_s_n', 'Kaciga'),
    (507, 2, 'Tura_s_n', 'Helmet'),
    (507, 1, 'Tura_s_opis', '<p>Kaciga na izložbi.</p>'),
    (507, 2, 'Tura_s_opis', '<p>The helmet in the exhibition.</p>'),
    (508, 1, 'Tura_s_n', 'Vizir'),
    (508, 2, 'Tura_s_n', 'Visor'),
    (508, 1, 'Tura_s_opis', '<p>Vizir na izložbi.</p>'),
    (508, 2, 'Tura_s_opis', '<p>The visor in the exhibition.</p>'),
    -- quiz questions
    (509, 1, 'Tura_s_opis', 'Za šta se koristila amfora?'),
    (509, 2, 'Tura_s_opis', 'What was the amphora used for?'),
    (509, 1, 'Tura_s_kviz_s_pred_odg_1', 'Za oružje'),
    (509, 2, 'Tura_s_kviz_s_pred_odg_1', 'For weapons'),
    (509, 1, 'Tura_s_kviz_s_pred_odg_2', 'Za vino'),
    (509, 2, 'Tura_s_kviz_s_pred_odg_2', 'For wine'),
    (509, 1, 'Tura_s_kviz_s_pred_odg_3', 'Za novac'),
    (509, 2, 'Tura_s_kviz_s_pred_odg_3', 'For money'),
    (509, 1, 'Tura_s_kviz_s_pred_odg_4', 'Za knjige'),
    (509, 2, 'Tura_s_kviz_s_pred_odg_4', 'For books'),
    (509, 1, 'Tura_s_kviz_s_tacan_odg_koment', 'Amfora je čuvala vino i ulje.'),
    (509, 2, 'Tura_s_kviz_s_tacan_odg_koment', 'The amphora held wine and oil.'),
    (510, 1, 'Tura_s_opis', 'Od čega je kaciga?'),
    (510, 2, 'Tura_s_opis', 'What is the helmet made of?'),
    (510, 1, 'Tura_s_kviz_s_pred_odg_1', 'Od drveta'),
    (510, 2, 'Tura_s_kviz_s_pred_odg_1', 'Wood'),
    (510, 1, 'Tura_s_kviz_s_pred_odg_2', 'Od gvožđa'),
    (510, 2, 'Tura_s_kviz_s_pred_odg_2', 'Iron'),
    (510, 1, 'Tura_s_kviz_s_pred_odg_3', 'Od zlata'),
    (510, 2, 'Tura_s_kviz_s_pred_odg_3', 'Gold'),
    (510, 1, 'Tura_s_kviz_s_pred_odg_4', 'Od bronze'),
    (510, 2, 'Tura_s_kviz_s_pred_odg_4', 'Bronze'),
    (510, 1, 'Tura_s_kviz_s_tacan_odg_koment', 'Kaciga je od bronze.'),
    (510, 2, 'Tura_s_kviz_s_tacan_odg_koment', 'The helmet is made of bronze.'),
    (511, 1, 'Tura_s_opis', 'Koliko sala ima muzej?'),
    (511, 2, 'Tura_s_opis', 'How many halls does the museum have?'),
    (511, 1, 'Tura_s_kviz_s_pred_odg_1', 'Dve'),
    (511, 2, 'Tura_s_kviz_s_pred_odg_1', 'Two'),
    (511, 1, 'Tura_s_kviz_s_pred_odg_2', 'Tri'),
    (511, 2, 'Tura_s_kviz_s_pred_odg_2', 'Three'),
    (511, 1, 'Tura_s_kviz_s_pred_odg_3', 'Pet'),
    (511, 2, 'Tura_s_kviz_s_pred_odg_3', 'Five'),
    (511, 1, 'Tura_s_kviz_s_pred_odg_4', ''),
    (511, 2, 'Tura_s_kviz_s_pred_odg_4', ''),
    (511, 1, 'Tura_s_kviz_s_tacan_odg_koment', 'Muzej ima Veliku i Malu salu.'),
    (511, 2, 'Tura_s_kviz_s_tacan_odg_koment', 'The museum has a Great and a Small Hall.'),
    -- media: the amphora's photos and video
    (601, 1, 'MedijatekaNaziv', 'Amfora spreda'),
    (601, 2, 'MedijatekaNaziv', 'Amphora, front'),
    (601, 1, 'MedijatekaOpis', 'Amfora gledana spreda.'),
    (601, 2, 'MedijatekaOpis', 'The amphora seen from the front.'),
    (602, 1, 'MedijatekaNaziv', 'Amfora sa strane'),
    (602, 2, 'MedijatekaNaziv', 'Amphora, side'),
    (602, 1, 'MedijatekaOpis', 'Amfora gledana sa strane.'),
    (602, 2, 'MedijatekaOpis', 'The amphora seen from the side.'),
    (603, 1, 'MedijatekaNaziv', 'Dno amfore'),
    (603, 2, 'MedijatekaNaziv', 'Amphora, base'),
    (603, 1, 'MedijatekaOpis', 'Zašiljeno dno amfore.'),
    (603, 2, 'MedijatekaOpis', 'The pointed base of the amphora.'),
    (604, 1, 'MedijatekaOpis', 'Kako je nastala amfora'),
    (604, 2, 'MedijatekaOpis', 'How the amphora was made');
