/*
 * Handles all work on one SQLite file kept in the application folder: creating the schema, license
 * and trial-day values in a settings table, hashing user passwords, customer and movement rows,
 * and zip backup and restore. Each database method opens its own short-lived connection, mostly
 * through BaglantiAl, so no connection is shared between calls. The data methods expect the four
 * tables that VeritabaniniHazirla creates. A customer's money is kept in one Bakiye column:
 * TumMusterileriGetir splits it into Alacak or Borc by Tip, and callers write a new value back
 * with BakiyeGuncelle and log the amount with HareketEkle.
 */
using System;
using System.Data.SQLite;
using System.Collections.Generic;
using System.Windows;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MegaVeresiyeTakip
{
    public static class VeritabaniIslemleri
    {
        /// <summary>
        /// Static, so one value is shared by the whole process.
        /// </summary>
        public static int GirisYapanID { get; set; }
        public static string GirisYapanRol { get; set; }
        
        /// <summary>
        /// Resolved against the application base directory, not the working directory; YedekleZip
        /// and YedekGeriYukle build the same path on their own, so a new file name has to be
        /// changed in all three places.
        /// </summary>
        private static string dbYolu = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MegaVeri.db");
        private static string baglantiCumlesi = $"Data Source={dbYolu};Version=3;";

        private static readonly string SifrelemeAnahtari = "CHANGE_ME_ENCRYPTION_KEY";
        /// <summary>
        /// Public and not readonly, so other code can change the trial length at run time;
        /// KalanGunHesapla reads it on every call.
        /// </summary>
        public static int DemoGunSayisi = 15;

        // --- VERİTABANI KURULUMU ---
        public static void VeritabaniniHazirla()
        {
            // The file is created only when it is absent, and the statements below then fill in
            // any missing tables.
            if (!File.Exists(dbYolu))
                SQLiteConnection.CreateFile(dbYolu);

            using (SQLiteConnection baglanti = new SQLiteConnection(baglantiCumlesi))
            {
                baglanti.Open();
                // IF NOT EXISTS turns each statement into a no-op on an existing database, so this
                // method can run on every start, but it never alters a table that already exists,
                // so a column added here will not appear in an older file.
                string sql = @"CREATE TABLE IF NOT EXISTS Kullanicilar (
                                ID INTEGER PRIMARY KEY AUTOINCREMENT, 
                                KullaniciAdi TEXT UNIQUE, 
                                Sifre TEXT, 
                                Rol TEXT)";
                using (SQLiteCommand komut = new SQLiteCommand(sql, baglanti)) komut.ExecuteNonQuery();

                // Bakiye is REAL, so writers cast decimal to double and readers convert back with
                // Convert.ToDecimal. SonIslemTarihi is text written by BakiyeGuncelle in
                // dd.MM.yyyy HH:mm form.
                string sqlMusteri = @"CREATE TABLE IF NOT EXISTS Musteriler (
                                ID INTEGER PRIMARY KEY AUTOINCREMENT,
                                Tip TEXT,
                                AdSoyad TEXT,
                                Unvan TEXT,
                                Telefon TEXT,
                                Bakiye REAL DEFAULT 0,
                                SonIslemTarihi TEXT,
                                Aciklama TEXT)";
                using (SQLiteCommand komut = new SQLiteCommand(sqlMusteri, baglanti)) komut.ExecuteNonQuery();

                // MusteriId is a plain integer with no foreign key, so KisiSil deletes the
                // matching rows itself. Tarih is written by HareketEkle as yyyy-MM-dd text.
                string sqlHareket = @"CREATE TABLE IF NOT EXISTS Hareketler (
                                ID INTEGER PRIMARY KEY AUTOINCREMENT,
                                MusteriId INTEGER,
                                IslemTipi TEXT,
                                Aciklama TEXT,
                                Tutar REAL,
                                Tarih TEXT)";
                using (SQLiteCommand komut = new SQLiteCommand(sqlHareket, baglanti)) komut.ExecuteNonQuery();

                // --- AYARLAR / LİSANS TABLOSU ---
                string sqlAyarlar = @"CREATE TABLE IF NOT EXISTS Ayarlar (
                                AyarAdi TEXT PRIMARY KEY,
                                AyarDegeri TEXT)";
                // Key-value table; AyarAdi is the primary key, which lets LisansAktifEt overwrite
                // its row with INSERT OR REPLACE. The keys used in this class are LisansDurumu and
                // KurulumTarihi.
                using (SQLiteCommand komut = new SQLiteCommand(sqlAyarlar, baglanti)) komut.ExecuteNonQuery();

                // The admin row is inserted only when no user with that name exists, so a later
                // password or role change for it is not undone on the next start.
                string adminKontrol = "SELECT COUNT(*) FROM Kullanicilar WHERE KullaniciAdi='Mega'";
                using (SQLiteCommand cmdKontrol = new SQLiteCommand(adminKontrol, baglanti))
                    if (Convert.ToInt32(cmdKontrol.ExecuteScalar()) == 0)
                    {
                        // The seeded password is plain text; SifreDogrula compares any value not
                        // in PBKDF2$salt$hash form directly, so this row can log in until
                        // KullaniciGuncelle stores a hash for it.
                        string sqlAdmin = "INSERT INTO Kullanicilar (KullaniciAdi, Sifre, Rol) VALUES ('Mega', 'CHANGE_ME_PASSWORD', 'Admin')";
                        using (SQLiteCommand cmdAdmin = new SQLiteCommand(sqlAdmin, baglanti))
                            cmdAdmin.ExecuteNonQuery();
                    }
            }
        }

        // =================================================================
        //               LİSANS YÖNETİMİ
        // =================================================================

        public static bool LisansOnayliMi()
        {
            try
            {
                // Returns true only when the stored LisansDurumu value decrypts to exactly the
                // text LisansAktifEt encrypts; a missing row, a value SifreCoz cannot decrypt (it
                // returns HATA) or any database exception all give false.
                using (SQLiteConnection baglanti = BaglantiAl())
                {
                    baglanti.Open();
                    string sql = "SELECT AyarDegeri FROM Ayarlar WHERE AyarAdi = 'LisansDurumu'";

                    using (SQLiteCommand cmd = new SQLiteCommand(sql, baglanti))
                    {
                        object sonuc = cmd.ExecuteScalar();
                        if (sonuc == null) return false;

                        // Şifreli değeri çöz ve lisans anahtarıyla karşılaştır
                        string cozulmus = SifreCoz(sonuc.ToString());
                        return (cozulmus == "LISANS_AKTIF_2026_MEGA");
                    }
                }
            }
            catch { return false; }
        }

        /// <summary>
        /// Keyed on AyarAdi, so activating repeatedly keeps a single LisansDurumu row. Opening the
        /// connection or running the statement can throw; unlike LisansOnayliMi, nothing is caught
        /// here.
        /// </summary>
        public static void LisansAktifEt()
        {
            using (SQLiteConnection baglanti = BaglantiAl())
            {
                baglanti.Open();

                // Değeri şifreleyerek kaydet
                string lisansAnahtari = Sifrele("LISANS_AKTIF_2026_MEGA");
                string sql = "INSERT OR REPLACE INTO Ayarlar (AyarAdi, AyarDegeri) VALUES ('LisansDurumu', @deger)";

                using (SQLiteCommand cmd = new SQLiteCommand(sql, baglanti))
                {
                    cmd.Parameters.AddWithValue("@deger", lisansAnahtari);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        // --- ŞİFRELEME YARDIMCI METOTLARI ---
        private static string Sifrele(string hamMetin)
        {
            using (Aes aes = Aes.Create())
            {
                // The key text is padded with spaces or cut to 32 characters and then UTF-8
                // encoded; AES takes only 16, 24 or 32 byte keys, so a character that encodes to
                // several bytes makes the array longer than 32 and the Key assignment throws.
                byte[] keyBytes = Encoding.UTF8.GetBytes(SifrelemeAnahtari.PadRight(32).Substring(0, 32));
                aes.Key = keyBytes;
                aes.IV = new byte[16]; // Sabit IV (Basitlik için)

                using (MemoryStream ms = new MemoryStream())
                {
                    // Leaving this inner using closes the writer and the CryptoStream, which
                    // writes the final padded block into ms; ToArray still works after ms has been
                    // closed along with them.
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    using (StreamWriter sw = new StreamWriter(cs))
                    {
                        sw.Write(hamMetin);
                    }
                    // Base64 turns the cipher bytes into text that fits the TEXT column of
                    // Ayarlar.
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        /// <summary>
        /// Any failure, such as bad Base64, a key or IV that differs from Sifrele, or broken
        /// padding, returns HATA instead of throwing. LisansOnayliMi treats that as a mismatch, and
        /// in KalanGunHesapla DateTime.Parse then throws and the method returns 0.
        /// </summary>
        private static string SifreCoz(string sifreliMetin)
        {
            try
            {
                using (Aes aes = Aes.Create())
                {
                    byte[] keyBytes = Encoding.UTF8.GetBytes(SifrelemeAnahtari.PadRight(32).Substring(0, 32));
                    aes.Key = keyBytes;
                    // Key and IV must match Sifrele byte for byte, or the padding check fails and
                    // the catch answers HATA.
                    aes.IV = new byte[16];

                    using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(sifreliMetin)))
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Read))
                    using (StreamReader sr = new StreamReader(cs))
                    {
                        return sr.ReadToEnd();
                    }
                }
            }
            catch { return "HATA"; }
        }

        // --- KULLANICI ŞİFRESİ: tuzlu PBKDF2 özeti ("PBKDF2$tuz$özet") ---
        public static string SifreOzetle(string sifre)
        {
            // A new random 16-byte salt on every call, so hashing the same password twice gives
            // two different strings. Base64 never contains '$', so SifreDogrula's Split always
            // gets exactly three parts from this format.
            byte[] tuz = RandomNumberGenerator.GetBytes(16);
            return "PBKDF2$" + Convert.ToBase64String(tuz) + "$" + Convert.ToBase64String(OzetHesapla(sifre, tuz));
        }

        public static bool SifreDogrula(string sifre, string kayitli)
        {
            // A null stored value becomes an empty string so Split can run. Anything that is not
            // three parts headed PBKDF2 is compared as plain text, for example a stored "abc"
            // splits into one part and matches only the input "abc".
            string[] parca = (kayitli ?? "").Split('$');
            // Özetsiz eski kayıtlar (ör. ilk kurulumdaki Mega hesabı) düz metin olarak karşılaştırılır
            if (parca.Length != 3 || parca[0] != "PBKDF2") return sifre == kayitli;
            // Recomputes the hash with the stored salt; FixedTimeEquals takes the same time
            // wherever the first differing byte is and returns false when lengths differ.
            // Malformed Base64 in either part throws FormatException out of this method.
            return CryptographicOperations.FixedTimeEquals(OzetHesapla(sifre, Convert.FromBase64String(parca[1])), Convert.FromBase64String(parca[2]));
        }

        // Özetleme ve doğrulama aynı parametreleri kullanmalı
        private static byte[] OzetHesapla(string sifre, byte[] tuz)
        {
            // 600000 iterations of PBKDF2 with HMAC-SHA256, 32 output bytes. The stored string
            // holds only salt and hash, so changing any of these numbers makes every existing hash
            // fail verification.
            return Rfc2898DeriveBytes.Pbkdf2(sifre, tuz, 600000, HashAlgorithmName.SHA256, 32);
        }

        // --- MÜŞTERİ / HAREKET METOTLARI ---
        public static List<Musteri> TumMusterileriGetir()
        {
            // Loads every row ordered by AdSoyad and turns the single Bakiye column into Alacak
            // for MÜŞTERİ rows or Borc for TOPTANCI rows. Musteri.Bakiye is left unset, so its
            // getter gives Alacak - Borc: a customer stored with 250 reads back as 250, a supplier
            // stored with 250 as -250.
            List<Musteri> liste = new List<Musteri>();
            using (SQLiteConnection conn = BaglantiAl())
            {
                conn.Open();
                string sql = "SELECT * FROM Musteriler ORDER BY AdSoyad ASC";
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                using (SQLiteDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        string tip = dr["Tip"]?.ToString() ?? "MÜŞTERİ";
                        // A NULL Bakiye reads as 0.
                        decimal bakiye = dr["Bakiye"] != DBNull.Value ? Convert.ToDecimal(dr["Bakiye"]) : 0m;
                        decimal alacak = 0m;
                        decimal borc = 0m;

                        // The comparison is exact and case-sensitive; any other Tip value, an
                        // empty one included, leaves both Alacak and Borc at zero.
                        if (tip == "MÜŞTERİ")
                        {
                            alacak = bakiye;
                            borc = 0m;
                        }
                        else if (tip == "TOPTANCI")
                        {
                            alacak = 0m;
                            borc = bakiye;
                        }

                        liste.Add(new Musteri
                        {
                            Id = Convert.ToInt32(dr["ID"]),
                            Tip = tip,
                            AdSoyad = dr["AdSoyad"]?.ToString(),
                            Unvan = dr["Unvan"]?.ToString(),
                            Telefon = dr["Telefon"]?.ToString(),
                            Not = dr["Aciklama"]?.ToString(),
                            Alacak = alacak,
                            Borc = borc
                        });
                    }
                }
            }
            return liste;
        }

        /// <summary>
        /// The opening Bakiye is taken from m.Borc for either Tip; m.Alacak and m.Bakiye are not
        /// written. Null text fields are stored as empty strings, Tip is passed as it is, and
        /// SonIslemTarihi stays NULL until the first BakiyeGuncelle.
        /// </summary>
        public static void MusteriEkle(Musteri m)
        {
            using (SQLiteConnection conn = BaglantiAl())
            {
                conn.Open();
                string sql = @"INSERT INTO Musteriler (Tip, AdSoyad, Unvan, Telefon, Bakiye, Aciklama) 
                               VALUES (@tip, @ad, @unvan, @tel, @bakiye, @not)";
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@tip", m.Tip);
                    cmd.Parameters.AddWithValue("@ad", m.AdSoyad ?? "");
                    cmd.Parameters.AddWithValue("@unvan", m.Unvan ?? "");
                    cmd.Parameters.AddWithValue("@tel", m.Telefon ?? "");
                    cmd.Parameters.AddWithValue("@bakiye", (double)m.Borc);
                    cmd.Parameters.AddWithValue("@not", m.Not ?? "");
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Writes an absolute balance, not a difference: the payment windows compute it first, for
        /// example 500 minus a payment of 120 is written as 380. It also overwrites Aciklama and
        /// stamps SonIslemTarihi with local time. An unknown id updates zero rows and raises no
        /// error.
        /// </summary>
        public static void BakiyeGuncelle(int id, decimal yeniBakiye, string aciklama)
        {
            using (SQLiteConnection conn = BaglantiAl())
            {
                conn.Open();
                string sql = @"UPDATE Musteriler 
                               SET Bakiye = @bakiye, 
                                   Aciklama = @not, 
                                   SonIslemTarihi = @tarih 
                               WHERE ID = @id";
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@bakiye", (double)yeniBakiye);
                    cmd.Parameters.AddWithValue("@not", aciklama);
                    cmd.Parameters.AddWithValue("@tarih", DateTime.Now.ToString("dd.MM.yyyy HH:mm"));
                    cmd.Parameters.AddWithValue("@id", id);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Gives 0 both for a missing row and for a NULL Bakiye, so the caller cannot tell these
        /// apart from a real zero balance.
        /// </summary>
        public static decimal BakiyeGetir(int id)
        {
            using (SQLiteConnection conn = BaglantiAl())
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT Bakiye FROM Musteriler WHERE ID = @id", conn))
                {
                    cmd.Parameters.AddWithValue("@id", id);
                    object sonuc = cmd.ExecuteScalar();
                    return sonuc != null && sonuc != DBNull.Value ? Convert.ToDecimal(sonuc) : 0m;
                }
            }
        }

        /// <summary>
        /// Movements are removed first so no Hareketler row is left with this MusteriId. An unknown
        /// id deletes nothing and raises no error.
        /// </summary>
        public static void KisiSil(int id)
        {
            using (SQLiteConnection conn = BaglantiAl())
            {
                conn.Open();

                // 1. Önce bu kişiye ait tüm hareketleri sil
                string sqlHareketSil = "DELETE FROM Hareketler WHERE MusteriId = @id";
                using (SQLiteCommand cmd1 = new SQLiteCommand(sqlHareketSil, conn))
                {
                    cmd1.Parameters.AddWithValue("@id", id);
                    cmd1.ExecuteNonQuery();
                }

                // 2. Sonra kişiyi müşteriler tablosundan sil
                string sqlKisiSil = "DELETE FROM Musteriler WHERE ID = @id";
                using (SQLiteCommand cmd2 = new SQLiteCommand(sqlKisiSil, conn))
                {
                    cmd2.Parameters.AddWithValue("@id", id);
                    cmd2.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Tutar is stored as given and the direction comes from islemTipi, for which the payment
        /// windows pass TAHSİLAT or ÖDEME. Tarih keeps only the date in yyyy-MM-dd form, which
        /// sorts as text in calendar order.
        /// </summary>
        public static void HareketEkle(int musteriId, string islemTipi, decimal tutar, string aciklama)
        {
            using (SQLiteConnection baglanti = BaglantiAl())
            {
                baglanti.Open();
                string sql = "INSERT INTO Hareketler (MusteriId, IslemTipi, Tutar, Aciklama, Tarih) " +
                             "VALUES (@mid, @tip, @tutar, @not, @tarih)";
                using (SQLiteCommand cmd = new SQLiteCommand(sql, baglanti))
                {
                    cmd.Parameters.AddWithValue("@mid", musteriId);
                    cmd.Parameters.AddWithValue("@tip", islemTipi);
                    cmd.Parameters.AddWithValue("@tutar", (double)tutar);
                    cmd.Parameters.AddWithValue("@not", aciklama);
                    cmd.Parameters.AddWithValue("@tarih", DateTime.Now.ToString("yyyy-MM-dd"));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns a new connection that is not yet open; each caller opens it and disposes it
        /// through using.
        /// </summary>
        public static SQLiteConnection BaglantiAl() { return new SQLiteConnection(baglantiCumlesi); }

        // --- YEDEKLEME: HEDEF KLASÖR + ZIP ---
        public static void YedekleZip(string hedefKlasor = "Backups", bool sessizMi = true)
        {
            // With sessizMi at its default of true, every error, including a missing or unwritable
            // folder, is dropped without a message.
            try
            {
                // 1. HEDEF KLASÖRÜ BELİRLE
                // Ayarda kayıtlı mı? Yoksa varsayılan C:\Mega
                string anaYedekKlasoru = MegaVeresiyeTakip.Properties.Settings.Default.YedeklemeYolu;

                if (string.IsNullOrEmpty(anaYedekKlasoru))
                {
                    anaYedekKlasoru = @"C:\Mega"; // Varsayılan emniyetli konum
                }

                // Klasör yoksa oluştur (Örn: C:\Mega)
                if (!Directory.Exists(anaYedekKlasoru)) Directory.CreateDirectory(anaYedekKlasoru);

                string uygulamaYolu = AppDomain.CurrentDomain.BaseDirectory;
                // When this file is missing, no zip is written and nothing is reported.
                string dbDosyasi = Path.Combine(uygulamaYolu, "MegaVeri.db");

                // Çıktı Dosyası: C:\Mega\Yedek_2026_01_28_2000.zip
                string zipDosyaYolu = Path.Combine(anaYedekKlasoru, $"Yedek_{DateTime.Now:yyyy_MM_dd_HHmm}.zip");

                // 2. ZIP İŞLEMİ
                if (File.Exists(dbDosyasi))
                {
                    // Zip'i belirlenen yere oluştur
                    using (FileStream zipToCreate = new FileStream(zipDosyaYolu, FileMode.Create))
                    using (System.IO.Compression.ZipArchive archive = new System.IO.Compression.ZipArchive(zipToCreate, System.IO.Compression.ZipArchiveMode.Create))
                    {
                        // The single entry is named MegaVeri.db at the archive root;
                        // YedekGeriYukle checks for exactly that name and extracts into the
                        // application folder, so renaming the entry breaks restore. The zip name
                        // only goes down to the minute, so two backups at 14:05:10 and 14:05:50
                        // both target the _1405 file and FileMode.Create overwrites the first.
                        System.IO.Compression.ZipFileExtensions.CreateEntryFromFile(archive, dbDosyasi, "MegaVeri.db");
                    }
                }
            }
            catch (Exception ex)
            {
                if (!sessizMi) System.Windows.MessageBox.Show("Yedekleme hatası: " + ex.Message);
            }
        }

        // --- LİSANS SİLME (SIFIRLAMA) ---
        public static void LisansSil()
        {
            using (SQLiteConnection baglanti = BaglantiAl())
            {
                baglanti.Open();
                // Removes only LisansDurumu; KurulumTarihi stays, so the trial days keep counting
                // from the first recorded run.
                string sql = "DELETE FROM Ayarlar WHERE AyarAdi = 'LisansDurumu'";

                using (SQLiteCommand cmd = new SQLiteCommand(sql, baglanti))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }

        // --- KALAN GÜN HESAPLA ---
        public static int KalanGunHesapla()
        {
            // On the first call, with no KurulumTarihi row, today is stored encrypted and the
            // result is DemoGunSayisi. Any failure, such as a value that does not decrypt or
            // parse, returns 0.
            try
            {
                using (SQLiteConnection baglanti = BaglantiAl())
                {
                    baglanti.Open();

                    // Veritabanından kurulum tarihini çek
                    string sql = "SELECT AyarDegeri FROM Ayarlar WHERE AyarAdi = 'KurulumTarihi'";

                    using (SQLiteCommand cmd = new SQLiteCommand(sql, baglanti))
                    {
                        object sonuc = cmd.ExecuteScalar();
                        DateTime kurulumTarihi;

                        if (sonuc == null)
                        {
                            // Hiç kayıt yoksa bugünü kurulum say ve kaydet (İlk açılış!)
                            kurulumTarihi = DateTime.Now;
                            string sifreliTarih = Sifrele(kurulumTarihi.ToString("yyyy-MM-dd"));

                            string sqlKayit = "INSERT INTO Ayarlar (AyarAdi, AyarDegeri) VALUES ('KurulumTarihi', @deger)";
                            using (SQLiteCommand cmdKayit = new SQLiteCommand(sqlKayit, baglanti))
                            {
                                cmdKayit.Parameters.AddWithValue("@deger", sifreliTarih);
                                cmdKayit.ExecuteNonQuery();
                            }
                        }
                        else
                        {
                            // Kayıt varsa çöz ve tarihi al
                            string cozulmus = SifreCoz(sonuc.ToString());
                            kurulumTarihi = DateTime.Parse(cozulmus);
                        }

                        // Only dates are compared, so the time of day does not count: stored on
                        // the 10th and asked on the 14th gives 4 days and 15 - 4 = 11; after 15 or
                        // more days the result is held at 0.
                        TimeSpan gecenSure = DateTime.Now.Date - kurulumTarihi.Date;
                        int kalanGun = DemoGunSayisi - gecenSure.Days;

                        return kalanGun < 0 ? 0 : kalanGun;
                    }
                }
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Lets the user pick a zip in the backup folder, checks it in a temporary folder, replaces
        /// the live database with it and restarts the program. The 30-day cleanup at the end runs
        /// whether a file was chosen, the dialog was cancelled or the restore failed.
        /// </summary>
        public static void YedekGeriYukle()
        {
            // Yedeklerin olduğu klasör (Ayarlardan çekiyoruz)
            string yedekKlasoru = MegaVeresiyeTakip.Properties.Settings.Default.YedeklemeYolu;

            // Eğer ayarda yol yoksa varsayılan olarak C:\Mega'yı kullan
            if (string.IsNullOrEmpty(yedekKlasoru))
            {
                yedekKlasoru = @"C:\Mega";
            }

            // Klasör yoksa oluştur ki hata almayalım
            if (!Directory.Exists(yedekKlasoru)) Directory.CreateDirectory(yedekKlasoru);

            // Dosya Seçim Penceresi
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "Zip Dosyası (*.zip)|*.zip";
            dlg.InitialDirectory = yedekKlasoru; // Açınca yedeklerimizin olduğu yerde açılır

            if (dlg.ShowDialog() == true)
            {
                try
                {
                    string uygulamaYolu = AppDomain.CurrentDomain.BaseDirectory;
                    string hedefDbYolu = Path.Combine(uygulamaYolu, "MegaVeri.db");

                    // Önce yedeği geçici klasöre açıp dene: bozuk ya da veritabanı içermeyen yedek canlı veriyi sildirmesin
                    string denemeKlasoru = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    // The random temp folder name makes a fresh folder; a corrupt zip throws here
                    // and reaches the catch while the live database is still in place.
                    System.IO.Compression.ZipFile.ExtractToDirectory(dlg.FileName, denemeKlasoru);
                    bool dbVar = File.Exists(Path.Combine(denemeKlasoru, "MegaVeri.db"));
                    // The check folder is removed before the live file is touched, and a zip
                    // without MegaVeri.db is refused through the catch with its message.
                    Directory.Delete(denemeKlasoru, true);
                    if (!dbVar) throw new FileNotFoundException("Seçilen yedekte MegaVeri.db bulunamadı.");

                    // 1. ADIM: Eski veritabanı dosyasını sil
                    if (File.Exists(hedefDbYolu))
                    {
                        // Kilitleri zorla kaldır (Garanti olsun diye)
                        GC.Collect();
                        // Runs the finalizers of objects no longer referenced before the delete,
                        // so a handle that is only waiting for finalization lets go of the file.
                        GC.WaitForPendingFinalizers();
                        File.Delete(hedefDbYolu);
                    }

                    // 2. ADIM: Zip'i aç ve içine yaz
                    System.IO.Compression.ZipFile.ExtractToDirectory(dlg.FileName, uygulamaYolu);

                    MessageBox.Show("✅ Veriler başarıyla geri yüklendi! Program yeniden başlatılacak.");

                    // Programı yeniden başlat ki geri yüklenen veriler devreye girsin
                    System.Diagnostics.Process.Start(Environment.ProcessPath ?? System.Windows.Application.ResourceAssembly.Location);
                    // The new process is started before Shutdown, so the restored file is opened
                    // by a fresh instance.
                    System.Windows.Application.Current.Shutdown();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("❌ Geri yükleme hatası: " + ex.Message);
                }
            }

            // --- İÇERİDEN OTOMATİK SİLME (30 GÜN) ---
            try
            {
                // Klasördeki tüm zip dosyalarını tara
                if (Directory.Exists(yedekKlasoru))
                {
                    DirectoryInfo klasor = new DirectoryInfo(yedekKlasoru);
                    foreach (FileInfo dosya in klasor.GetFiles("*.zip"))
                    {
                        // Age is judged by CreationTime, so a backup older than 30 days whose file
                        // was copied in recently counts as new and is kept. Errors such as a file
                        // in use are ignored by the empty catch.
                        if (dosya.CreationTime < DateTime.Now.AddDays(-30))
                            dosya.Delete();
                    }
                }
            }
            catch { }
        }

        public static void KullaniciGuncelle(int id, string yeniKullaniciAdi, string yeniSifre, string yeniRol)
        {
            using (SQLiteConnection conn = BaglantiAl())
            {
                conn.Open();
                // Şifre boşsa sadece adı ve rolü değiştir, doluysa hepsini değiştir
                string sql;
                // A blank or whitespace-only password keeps the stored hash; otherwise the new one
                // replaces it.
                if (string.IsNullOrWhiteSpace(yeniSifre))
                    sql = "UPDATE Kullanicilar SET KullaniciAdi = @kadi, Rol = @rol WHERE ID = @id";
                else
                    sql = "UPDATE Kullanicilar SET KullaniciAdi = @kadi, Sifre = @sifre, Rol = @rol WHERE ID = @id";

                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    // A null user name throws here. A name already used by another row violates
                    // the UNIQUE column and the SQLite exception reaches the caller.
                    cmd.Parameters.AddWithValue("@kadi", yeniKullaniciAdi.Trim());
                    cmd.Parameters.AddWithValue("@rol", yeniRol);
                    cmd.Parameters.AddWithValue("@id", id);
                    if (!string.IsNullOrWhiteSpace(yeniSifre))
                        cmd.Parameters.AddWithValue("@sifre", SifreOzetle(yeniSifre.Trim()));

                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
