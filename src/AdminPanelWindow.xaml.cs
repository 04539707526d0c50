/*
 * Runs an admin window that combines a device-bound license key and a 15-day trial, the backup
 * folder setting, and the user accounts in the SQLite Kullanicilar table. The constructor fills
 * the panels. Button handlers then save a setting or change a row and re-run
 * LisansDurumunuKontrolEt or ProfilListesiniYukle so the screen matches what was stored.
 * IsLicensed and FirstRunDate in Properties.Settings.Default are read by the license buttons, the
 * Closing handler and the exit button. isEditMode and selectedUserId carry profile editing across
 * the edit, save and cancel handlers.
 */
using Microsoft.Win32;
using System;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics; // Bağlantıları tarayıcıda açmak için
using System.IO;          // Klasör kontrolü için
using System.Management;  // Cihaz Kodu (CPU bilgisi) için
using System.Security.Cryptography; // Cihaz kodu ve lisans özetleri için
using System.Text;        // Metin birleştirme için
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Media;
namespace MegaVeresiyeTakip
{
    public partial class AdminPanelWindow : Window
    {
        /// <summary>
        /// BilgileriGoster reads the name and role in the constructor, so they must be assigned
        /// before the window is created to appear on screen.
        /// </summary>
        public static int GirisYapanId { get; set; }
        public static string GirisYapanAd { get; set; }
        public static string GirisYapanRol { get; set; }

        bool isEditMode = false;
        int selectedUserId = -1;

        public AdminPanelWindow()
        {
            // Must come first because it creates the named controls that the calls below write to.
            InitializeComponent();
            this.Closing += AdminPanelWindow_Closing;
            BilgileriGoster();

            // Sayfa açılınca Profil listesini ve Ayarlar sekmesindeki yolu getir
            ProfilListesiniYukle();
            YedeklemeYolunuGetir();
            HardwareIDGoster();      // Cihaz kodunu ekranda göster
            // On a first unlicensed run this also stores FirstRunDate. The Closing handler and
            // exit button subtract that date from now, and an unset DateTime.MinValue would give
            // far more than 15 days and shut the app down.
            LisansDurumunuKontrolEt(); // Kilidi kontrol et (Açık/Kapalı)
        }
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // UseShellExecute lets the system open the URL in its default handler; Handled is set
            // only when that succeeds, otherwise the error is shown.
            try
            {
                // Tarayıcıda açma komutu
                Process.Start(new ProcessStartInfo
                {
                    FileName = e.Uri.AbsoluteUri,
                    UseShellExecute = true
                });
                e.Handled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Sayfa açılamadı: " + ex.Message);
            }
        } 
        /// <summary>
        /// Fires on every close of this window, title bar included, and ends the whole application
        /// for an expired trial. Here kalanGun holds elapsed whole days: a first run 15 days and 3
        /// hours ago gives 15 and shuts down, matching the 15 - 15 = 0 that LisansDurumunuKontrolEt
        /// shows as expired.
        /// </summary>
        private void AdminPanelWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Eğer lisanslı değilse ve süre bittiyse uygulamayı tamamen kapat
            if (!Properties.Settings.Default.IsLicensed)
            {
                int kalanGun = (DateTime.Now - Properties.Settings.Default.FirstRunDate).Days;
                if (kalanGun >= 15)
                {
                    System.Windows.Application.Current.Shutdown();
                }
            }
        }

        private void btnKopyala_Click(object sender, RoutedEventArgs e)
        {
            // The copied text keeps the MEGA- prefix, which SifreUret strips again.
            if (!string.IsNullOrEmpty(txtHardwareID.Text))
            {
                Clipboard.SetText(txtHardwareID.Text);
                MessageBox.Show("Cihaz kodu panoya kopyalandı! Lisans almak için bu kodu iletebilirsiniz.", "Bilgi", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        /// <summary>
        /// Shows "MEGA-" plus the first 8 of the 64 hex characters: a hash starting 3F9A0C1B...
        /// becomes MEGA-3F9A0C1B. Any exception shows the fixed fallback instead, and
        /// btnLisansla_Click derives the key from whatever this box displays.
        /// </summary>
        private void HardwareIDGoster()
        {
            try
            {
                string uniqueID = GetMachineGuid();
                
                // ID'nin başına okunabilir bir kodun parçasını koyalım (Örn: MEGA-A1B2C3D4...)
                txtHardwareID.Text = "MEGA-" + uniqueID.Substring(0, 8).ToUpper();
            }
            catch
            {
                txtHardwareID.Text = "MEGA-HATA-01";
            }
        }

        /// <summary>
        /// Takes ProcessorId from the first WMI processor instance only, then hashes it with
        /// SHA-256. A null id becomes GENERICID, and with no instances the empty id is hashed.
        /// BitConverter yields dash-separated uppercase pairs, and removing the dashes leaves 64
        /// hex characters.
        /// </summary>
        private string GetMachineGuid()
        {
            string id = "";
            // Bilgisayarın işlemci (CPU) ID'sini bulur ve karıştırılmaz bir anahtar yapar
            using (ManagementClass mc = new ManagementClass("win32_processor"))
            {
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    id = mo.Properties["ProcessorId"].Value?.ToString() ?? "GENERICID";
                    break;
                }
            }
            // SHA256 özeti al ki kimse ID'yi okuyup tahmin edemesin
            using (SHA256 sha = SHA256.Create())
            {
                byte[] bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(id));
                return BitConverter.ToString(bytes).Replace("-", "");
            }
        }

        /// <summary>
        /// Licensed: green label, key entry locked, remove button shown. Otherwise the trial counts
        /// from FirstRunDate, which is stored here when it is still DateTime.MinValue.
        /// </summary>
        private void LisansDurumunuKontrolEt()
        {
            bool lisansli = Properties.Settings.Default.IsLicensed;

            if (lisansli)
            {
                // SENARYO 1: YAZILIM LİSANSLI (SINIRSIZ)
                lblLisansDurumu.Text = "✅ Durum: Yazılım Lisanslı (Sınırsız)";
                lblLisansDurumu.Foreground = System.Windows.Media.Brushes.Green;
                btnLisansla.IsEnabled = false;       // Tekrar lisans girilmesin
                txtLicenseKey.IsEnabled = false;     // Anahtar kutusu kilitlensin
                btnLisansSil.Visibility = Visibility.Visible; // İptal butonu aktif olsun
            }
            else
            {
                // SENARYO 2: DENEME SÜRÜMÜ (15 GÜNLÜK SAYAÇ)

                // 1. Eğer daha önce hiç açılmadıysa bugünü başlangıç tarihi yap
                if (Properties.Settings.Default.FirstRunDate == DateTime.MinValue)
                {
                    Properties.Settings.Default.FirstRunDate = DateTime.Now;
                    Properties.Settings.Default.Save();
                }

                // 2. Kalan Günü Hesapla
                DateTime ilkTarih = Properties.Settings.Default.FirstRunDate;
                // Only whole days count: 3 days 20 hours elapsed gives Days = 3 and 12 days left,
                // and from 15 days on the result is 0 or less.
                int kalanGun = 15 - (DateTime.Now - ilkTarih).Days;

                if (kalanGun <= 0)
                {
                    lblLisansDurumu.Text = "❌ Durum: Deneme Süresi Doldu!";
                    lblLisansDurumu.Foreground = System.Windows.Media.Brushes.Red;
                }
                else
                {
                    lblLisansDurumu.Text = $"⏳ Durum: Ücretsiz Deneme ({kalanGun} Gün Kaldı)";
                    lblLisansDurumu.Foreground = System.Windows.Media.Brushes.Orange;
                }

                // Butonları deneme moduna göre ayarla
                btnLisansla.IsEnabled = true;
                // Key entry stays enabled in both trial states, the expired one included, so a key
                // can still be entered.
                txtLicenseKey.IsEnabled = true;
                btnLisansSil.Visibility = Visibility.Collapsed; // Silme butonu gizlensin
            }
        }
        /// <summary>
        /// The typed key is trimmed and upper-cased before it is compared with SifreUret's
        /// uppercase result, so lowercase or padded input still matches. On success the license is
        /// recorded in the database and in settings, and then the panel is refreshed.
        /// </summary>
        private void btnLisansla_Click(object sender, RoutedEventArgs e)
        {
            // 1. Müşterinin yazdığı kodu al
            string girilenKod = txtLicenseKey.Text.Trim().ToUpper();

            // 2. Şu anki cihazın kimliği (Hardware ID)
            string cihazKimligi = txtHardwareID.Text;

            // 3. Matematiksel olarak hesaplanan doğru şifre
            string dogruSifre = SifreUret(cihazKimligi);

            // 4. Doğrulama
            if (girilenKod == dogruSifre)
            {
                // Lisans Geçerli!
                VeritabaniIslemleri.LisansAktifEt();
                Properties.Settings.Default.IsLicensed = true;
                Properties.Settings.Default.Save();
                MessageBox.Show("🚀 Tebrikler! Yazılım başarıyla lisanslandı.", "Lisans Başarılı");

                // Ekrandaki durumu güncelle
                LisansDurumunuKontrolEt();
            }
            else
            {
                MessageBox.Show("❌ Geçersiz Lisans Anahtarı!", "Hata");
            }
        }
        /// <summary>
        /// Strips MEGA- (leaving e.g. 3F9A0C1B) and appends the salt. It then MD5-hashes the result
        /// into 16 bytes, which X2 renders as 32 uppercase hex characters. Only the first 8 are
        /// kept: a hash starting A1B2C3D4... gives MV-A1B2-C3D4- followed by the fixed suffix.
        /// </summary>
        private string SifreUret(string id)
        {
            // MEGA- önekini temizle, sadece ham ID kalsın
            string tempID = id.Replace("MEGA-", "").Trim().ToUpper();

            // Özel anahtar
            string privateSalt = "LICENSE_SALT_PLACEHOLDER";

            using (MD5 md5 = MD5.Create())
            {
                // Birleştirme: (ID + Gizli Anahtar)
                byte[] inputBytes = Encoding.UTF8.GetBytes(tempID + privateSalt);
                byte[] hashBytes = md5.ComputeHash(inputBytes);

                // HEX formatina cevir
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++) sb.Append(hashBytes[i].ToString("X2"));
                string fullHash = sb.ToString();

                return $"MV-{fullHash.Substring(0, 4)}-{fullHash.Substring(4, 4)}-2026";
            }
        }
        // LİSANS SİLME BUTONU
        private void btnLisansSil_Click(object sender, RoutedEventArgs e)
        {
            // On Yes, the database record is removed before the settings flag, so if LisansSil
            // throws, settings still say licensed and the error is shown.
            MessageBoxResult sonuc = MessageBox.Show(
                "Lisansı kaldırmak istediğinize emin misiniz?\n\nBu işlemden sonra program kısıtlı moda geçecektir.",
                "Lisans İptal Onayı",
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            if (sonuc == MessageBoxResult.Yes)
            {
                try
                {
                    // 1. Veritabanındaki kaydı sil
                    VeritabaniIslemleri.LisansSil();

                    // 2. Settings dosyasındaki kaydı sil
                    Properties.Settings.Default.IsLicensed = false;
                    Properties.Settings.Default.Save();

                    // 3. Ekranda anahtar kutusunu temizle
                    txtLicenseKey.Text = "";

                    // 4. Durumu tekrar kontrol et (Ekranda deneme durumu yazacak)
                    LisansDurumunuKontrolEt();

                    MessageBox.Show("Lisans başarıyla kaldırıldı. Program deneme moduna geri döndü.", "Bilgi", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Hata: " + ex.Message);
                }
            }
        }
        // --- AYARLAR SEKMESİ İŞLEMLERİ ---

        // 1. Kayıtlı yolu ekrana getir
        private void YedeklemeYolunuGetir()
        {
            // C:\Mega is only displayed as a default; nothing is stored until btnYolKaydet_Click.
            string kayitliYol = Properties.Settings.Default.YedeklemeYolu;

            // Eğer daha önce kaydedilmemişse boş değil, varsayılan C:\Mega bas
            if (string.IsNullOrEmpty(kayitliYol))
            {
                txtYedekYolu.Text = @"C:\Mega";
            }
            else
            {
                txtYedekYolu.Text = kayitliYol;
            }
        }

        // 2. Klasör Bul Butonu
        private void btnGozat_Click(object sender, RoutedEventArgs e)
        {
            OpenFolderDialog dialog = new OpenFolderDialog();
            if (dialog.ShowDialog() == true)
            {
                txtYedekYolu.Text = dialog.FolderName;
            }
        }

        // 3. Yolu Kaydet Butonu
        private void btnYolKaydet_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // CreateDirectory also creates missing parent folders. An empty or invalid path
                // throws and lands in the catch, so the setting is saved only for a folder that
                // exists.
                string secilenYol = txtYedekYolu.Text;

                // Klasör yoksa oluştur
                if (!System.IO.Directory.Exists(secilenYol))
                {
                    System.IO.Directory.CreateDirectory(secilenYol);
                }

                // Ayarlara kaydet
                Properties.Settings.Default.YedeklemeYolu = secilenYol;
                Properties.Settings.Default.Save();

                MessageBox.Show("✅ Konum kaydedildi.");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Hata: " + ex.Message);
            }
        }
        // Kullanıcı Bilgisi
        private void BilgileriGoster()
        {
            // Null or empty values fall back to placeholder text.
            lblGirisYapanAd.Text = "👤 " + (string.IsNullOrEmpty(GirisYapanAd) ? "Kullanıcı" : GirisYapanAd);
            lblGirisYapanRol.Text = "Yetki: " + (string.IsNullOrEmpty(GirisYapanRol) ? "-" : GirisYapanRol);
        }

        // Listeyi Yenile
        private void ProfilListesiniYukle()
        {
            // Fill copies the rows into dt, so the grid keeps its data after the connection is
            // disposed. The insert, update and delete handlers call this to refresh the grid.
            try
            {
                using (SQLiteConnection conn = VeritabaniIslemleri.BaglantiAl())
                {
                    conn.Open();
                    SQLiteDataAdapter da = new SQLiteDataAdapter("SELECT ID, KullaniciAdi, Rol FROM Kullanicilar", conn);
                    DataTable dt = new DataTable();
                    da.Fill(dt);
                    dgProfiller.ItemsSource = dt.DefaultView;
                }
            }
            catch (Exception ex) { MessageBox.Show("Liste yükleme hatası: " + ex.Message); }
        }
        // Profil Ekle
        private void btnEkle_Click(object sender, RoutedEventArgs e)
        {
            // Without a user name nothing happens. If no role item is selected, rol is null and is
            // bound as @p3.
            if (string.IsNullOrEmpty(txtYeniKadi.Text)) return;
            string rol = (cmbYeniRol.SelectedItem as ComboBoxItem)?.Content.ToString();

            try
            {
                using (SQLiteConnection conn = VeritabaniIslemleri.BaglantiAl())
                {
                    conn.Open();
                    // INSERT when adding; in edit mode, an empty password box picks the UPDATE
                    // that leaves Sifre untouched. The @p2 binding below uses the same test, so it
                    // is added exactly when the SQL contains @p2.
                    string sql = isEditMode
                        ? (string.IsNullOrEmpty(txtYeniSifre.Password) ? "UPDATE Kullanicilar SET KullaniciAdi=@p1, Rol=@p3 WHERE ID=@id" : "UPDATE Kullanicilar SET KullaniciAdi=@p1, Sifre=@p2, Rol=@p3 WHERE ID=@id")
                        : "INSERT INTO Kullanicilar (KullaniciAdi, Sifre, Rol) VALUES (@p1, @p2, @p3)";

                    using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                    {
                        cmd.Parameters.AddWithValue("@p1", txtYeniKadi.Text.Trim());
                        cmd.Parameters.AddWithValue("@p3", rol);
                        // The trimmed password goes through SifreOzetle before storage. When
                        // adding, an empty password is still hashed and stored.
                        if (!isEditMode || !string.IsNullOrEmpty(txtYeniSifre.Password)) cmd.Parameters.AddWithValue("@p2", VeritabaniIslemleri.SifreOzetle(txtYeniSifre.Password.Trim()));
                        if (isEditMode) cmd.Parameters.AddWithValue("@id", selectedUserId);
                        cmd.ExecuteNonQuery();
                    }
                }
                MessageBox.Show("İşlem başarılı!");
                ResetInputs();
                ProfilListesiniYukle();
                // After ResetInputs, the button label is set again, so this path ends showing
                // "Ekle".
                isEditMode = false;
                btnEkle.Content = "Ekle";
                btnVazgec.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex) { MessageBox.Show("Hata: " + ex.Message); }
        }
        // Profil Düzenle/Sil
        private void btnProfilDuzenle_Click(object sender, RoutedEventArgs e)
        {
            // Only the user name is loaded into the form. The role combo and password box keep
            // their current contents, and saving with an empty password keeps the stored one.
            if (dgProfiller.SelectedItem == null) return;
            DataRowView row = (DataRowView)dgProfiller.SelectedItem;
            selectedUserId = Convert.ToInt32(row["ID"]);
            txtYeniKadi.Text = row["KullaniciAdi"].ToString();
            isEditMode = true;
            btnEkle.Content = "💾 Güncelle";
            btnVazgec.Visibility = Visibility.Visible;
        }

        private void btnProfilSil_Click(object sender, RoutedEventArgs e)
        {
            if (dgProfiller.SelectedItem == null) return;
            DataRowView row = (DataRowView)dgProfiller.SelectedItem;
            // Deletes by the row's ID only after Yes, then reloads the grid.
            if (MessageBox.Show("Siliyoruz?", "Onay", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                using (SQLiteConnection conn = VeritabaniIslemleri.BaglantiAl())
                {
                    conn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand("DELETE FROM Kullanicilar WHERE ID=@p1", conn))
                    {
                        cmd.Parameters.AddWithValue("@p1", row["ID"]);
                        cmd.ExecuteNonQuery();
                    }
                }
                ProfilListesiniYukle();
            }
        }

        private void ResetInputs()
        {
            txtYeniKadi.Clear();
            txtYeniSifre.Clear();
            isEditMode = false;
            btnEkle.Content = "➕ Kullanıcı Ekle";
            btnVazgec.Visibility = Visibility.Collapsed;
        }
        private void btnVazgec_Click(object sender, RoutedEventArgs e) => ResetInputs();
        // ÇIKIŞ BUTONU KODLARI
        private void btnCikis_Click(object sender, RoutedEventArgs e)
        {
            // 1. Lisans kontrolü (Lisanssız ve süresi bitmişse onay sormadan kapat)
            if (!Properties.Settings.Default.IsLicensed)
            {
                // Same 15-day rule as the Closing handler, but the user is told before shutdown
                // and is not asked to confirm.
                int kalanGun = (DateTime.Now - Properties.Settings.Default.FirstRunDate).Days;
                if (kalanGun >= 15)
                {
                    MessageBox.Show("15 günlük deneme süreniz dolmuştur.", "Süre Doldu");
                    Application.Current.Shutdown();
                    return;
                }
            }

            // 2. Çıkış Onayı
            MessageBoxResult sonuc = MessageBox.Show(
                "Programdan çıkmak istediğinize emin misiniz?",
                "Çıkış Onayı",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);

            // Eğer kullanıcı "Evet" derse programı kapat
            if (sonuc == MessageBoxResult.Yes)
            {
                // Shutdown ends the whole application; answering No leaves it running.
                System.Windows.Application.Current.Shutdown();
            }
        }
    }
}
