/*
 * Shows a license dialog with a device code and checks a pasted key against one derived from that
 * code. SifreUret builds the expected key: it removes the MEGA- prefix, appends a fixed secret,
 * hashes the text with MD5, hex-encodes the hash, and places the first eight hex digits into a
 * fixed MV- template. A match sets IsLicensed in the application settings, saves them, and closes
 * with DialogResult true. If a FirstRunDate is stored, the dialog also reports the whole days
 * since then.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows;

namespace MegaVeresiyeTakip
{
    public partial class LisansWindow : Window
    {
        public LisansWindow()
        {
            InitializeComponent();
            CihazKodunuGetir();

            // Denemeyi Hatırlat
            if (MegaVeresiyeTakip.Properties.Settings.Default.FirstRunDate != DateTime.MinValue)
            {
                // TimeSpan.Days counts whole days only, so 47 hours since the first run shows as
                // 1.
                int kacGun = (DateTime.Now - MegaVeresiyeTakip.Properties.Settings.Default.FirstRunDate).Days;
                lblSureBilgi.Text = $"Programı {kacGun} gündür kullanıyorsunuz. Devam etmek için lisans almalısınız.";
            }
        }

        private void CihazKodunuGetir()
        {
            txtCihazKodu.Text = "MEGA-ABC12345";
        }

        private void btnKopyala_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(txtCihazKodu.Text);
            MessageBox.Show("Kod kopyalandı!");
        }

        private void btnYapistir_Click(object sender, RoutedEventArgs e)
        {
            txtLisansAnahtari.Text = Clipboard.GetText();
        }

        private void btnOnayla_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtLisansAnahtari.Text))
            {
                MessageBox.Show("Lütfen bir lisans anahtarı giriniz!", "Uyarı");
                return;
            }

            // Trimming and upper-casing let a lowercase or padded paste still match, since
            // SifreUret emits upper-case hex via X2.
            string girilen = txtLisansAnahtari.Text.Trim().ToUpper();
            string dogruKod = SifreUret(txtCihazKodu.Text);

            if (girilen == dogruKod)
            {
                MegaVeresiyeTakip.Properties.Settings.Default.IsLicensed = true;
                MegaVeresiyeTakip.Properties.Settings.Default.Save();
                MessageBox.Show("✅ Lisans Doğrulandı! Program açılıyor.", "Başarılı");
                this.DialogResult = true;
                this.Close();
            }
            else
            {
                MessageBox.Show("❌ Geçersiz Lisans Anahtarı! Lütfen kontrol edip tekrar deneyiniz.", "Hata");
            }
        }

        private string SifreUret(string id)
        {
            // For the code "MEGA-ABC12345", the hashed input starts with "ABC12345". Upper-casing
            // here makes the result independent of the device code's case.
            string saf = id.Replace("MEGA-", "").Trim().ToUpper();
            string secret = "LICENSE_SECRET_PLACEHOLDER";
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(saf + secret));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash) sb.Append(b.ToString("X2"));
                string full = sb.ToString();
                // Only the first 8 of the 32 hex characters are used, split into two groups of 4.
                return $"MV-{full.Substring(0, 4)}-{full.Substring(4, 4)}-2026";
            }
        }
    }
}
