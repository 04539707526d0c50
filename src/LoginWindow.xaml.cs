/*
 * Handles sign-in. The constructor first prepares the database through VeritabaniIslemleri, then
 * pre-fills a remembered user name. On click, the user row is looked up by name with a
 * parameterized query, and the typed password is passed with the stored Sifre value to
 * SifreDogrula. On success, the ID, role and name go into static fields on both
 * VeritabaniIslemleri and AdminPanelWindow before MainWindow is created. The remember-me choice is
 * then saved and the login window is replaced. Any exception is reported as a connection error.
 */
using System;
using System.Data.SQLite;
using System.Windows;
using MegaVeresiyeTakip;

namespace MegaVeresiyeTakip
{
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();

            // Uygulama açılışında veritabanı dosyasını ve tablosunu garantiye al
            VeritabaniIslemleri.VeritabaniniHazirla();

            // --- HATIRLA ÖZELLİĞİ ---
            if (!string.IsNullOrEmpty(MegaVeresiyeTakip.Properties.Settings.Default.KayitliKullanici))
            {
                // The ticked box means a later successful login will save the name again.
                // Unticking it before that login clears the stored name.
                txtKullanici.Text = MegaVeresiyeTakip.Properties.Settings.Default.KayitliKullanici;
                chkBeniHatirla.IsChecked = true;
            }
        }

        // GİRİŞ BUTONU (Tasarımda Click="BtnGiris_Click" yazdığımız isim)
        public void BtnGiris_Click(object sender, RoutedEventArgs e)
        {
            string kadi = txtKullanici.Text;
            string sifre = txtSifre.Password;

            // Only empty strings are rejected here. A name made of spaces passes and simply fails
            // the lookup.
            if (string.IsNullOrEmpty(kadi) || string.IsNullOrEmpty(sifre))
            {
                MessageBox.Show("Lütfen tüm alanları doldurun!", "Uyarı", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            try
            {
                using (SQLiteConnection baglanti = VeritabaniIslemleri.BaglantiAl())
                {
                    baglanti.Open();
                    // SQL Sorgusu: Kullanıcıyı bul, şifresini kayıtlı özetle karşılaştır
                    string sorgu = "SELECT ID, Rol, KullaniciAdi, Sifre FROM Kullanicilar WHERE KullaniciAdi=@p1";
                    using (SQLiteCommand komut = new SQLiteCommand(sorgu, baglanti))
                    {
                        komut.Parameters.AddWithValue("@p1", kadi);

                        using (SQLiteDataReader dr = komut.ExecuteReader())
                        {
                            // An unknown user and a wrong password take the same branch and show
                            // the same message. A database NULL in Sifre arrives as DBNull, whose
                            // ToString gives an empty string.
                            if (dr.Read() && VeritabaniIslemleri.SifreDogrula(sifre, dr["Sifre"]?.ToString()))
                            {
                                // --- BAŞARILI GİRİŞ ---
                                // Giriş Yapanın Bilgilerini Al
                                int girenId = dr.GetInt32(0);     // ID
                                // Columns are read by position in SELECT order. GetString throws
                                // if Rol or KullaniciAdi is NULL, and the catch below reports that
                                // as a connection error.
                                string girenRol = dr.GetString(1); // Rol
                                VeritabaniIslemleri.GirisYapanID = girenId;
                                VeritabaniIslemleri.GirisYapanRol = girenRol;
                                string girenAd = dr.GetString(2);  // Aktif kullanıcı adı

                                // 2. AdminPanel için statik proplara da aktar (Yetki kontrolü buradan okunuyor)
                                AdminPanelWindow.GirisYapanId = girenId;
                                // Both static sets are written from the same values, so they agree
                                // after each login.
                                AdminPanelWindow.GirisYapanRol = girenRol;
                                AdminPanelWindow.GirisYapanAd = girenAd;

                                // "Beni Hatırla" işaretliyse kaydet
                                if (chkBeniHatirla.IsChecked == true)
                                {
                                    // The setting is only persisted by the Save below. That Save
                                    // runs on every successful login, whether the name is stored
                                    // or cleared.
                                    MegaVeresiyeTakip.Properties.Settings.Default.KayitliKullanici = kadi;
                                }
                                else
                                {
                                    MegaVeresiyeTakip.Properties.Settings.Default.KayitliKullanici = "";
                                }
                                MegaVeresiyeTakip.Properties.Settings.Default.Save();

                                // Ana Ekranı Aç
                                MainWindow anaEkran = new MainWindow();
                                anaEkran.Show();
                                // Close runs after MainWindow is shown. The reader, command and
                                // connection are disposed as the using blocks unwind afterwards.
                                this.Close(); // Giriş ekranını kapat
                            }
                            else
                            {
                                // --- HATALI GİRİŞ ---
                                MessageBox.Show("Kullanıcı adı veya şifre hatalı!", "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached for any exception in the try, not only connection failures. For example,
                // a failed GetInt32 or GetString read also lands here.
                MessageBox.Show("Bağlantı hatası: " + ex.Message);
            }
        }
    }
}
