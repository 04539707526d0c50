/*
 * Main screen that lists every person from the database in a grid and opens the dialogs that act
 * on the selected row. Each action takes the selected Musteri, opens a modal child window owned by
 * this one, and reloads the grid through Guncelle when the child reports a change. Startup checks
 * the trial and license state before the app can be used, and every close of this window triggers
 * a silent zip backup.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MegaVeresiyeTakip
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            this.Loaded += MainWindow_Loaded;
            this.Closing += MainWindow_Closing;

            // Yönetim Paneli sadece Admin rolüne açık
            btnYonetimPaneli.IsEnabled = AdminPanelWindow.GirisYapanRol == "Admin";
            // The grid is filled in the constructor, before the window is shown, so it is already
            // populated when Loaded runs its trial check.
            Guncelle();
        }

        // Deneme süresi kontrolü (lisanssız ve süre dolmuşsa lisans ekranı)
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The license dialog appears only when the app is unlicensed and no trial days remain;
            // if it closes without a true result, the whole application shuts down.
            if (!Properties.Settings.Default.IsLicensed && VeritabaniIslemleri.KalanGunHesapla() == 0)
            {
                LisansWindow wnd = new LisansWindow();
                wnd.Owner = this;
                if (wnd.ShowDialog() != true)
                {
                    Application.Current.Shutdown();
                }
            }
        }

        // Kapanırken otomatik (sessiz) yedek al
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            VeritabaniIslemleri.YedekleZip();
        }

        // Listeyi Yenile
        public void Guncelle()
        {
            try
            {
                // If loading fails, the previous ItemsSource stays in place and only the error
                // text is shown.
                dgKisiler.ItemsSource = VeritabaniIslemleri.TumMusterileriGetir();
            }
            catch (Exception ex) { MessageBox.Show("Liste yükleme hatası: " + ex.Message); }
        }

        // Kişi Ekle
        private void btnEkle_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtAdSoyad.Text))
            {
                MessageBox.Show("Lütfen Ad Soyad giriniz!", "Uyarı", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            try
            {
                // Tip takes the selected ComboBoxItem's content text, or null when nothing is
                // selected; the inputs are cleared only after the insert succeeds.
                VeritabaniIslemleri.MusteriEkle(new Musteri
                {
                    Tip = (cmbTip.SelectedItem as ComboBoxItem)?.Content.ToString(),
                    AdSoyad = txtAdSoyad.Text.Trim(),
                    Unvan = txtUnvan.Text.Trim(),
                    Telefon = txtTelefon.Text.Trim()
                });
                txtAdSoyad.Clear();
                txtUnvan.Clear();
                txtTelefon.Clear();
                Guncelle();
            }
            catch (Exception ex) { MessageBox.Show("Hata: " + ex.Message); }
        }

        private void btnHareketRaporu_Click(object sender, RoutedEventArgs e)
        {
            if (!(dgKisiler.SelectedItem is Musteri m)) return;
            HareketRaporuWindow wnd = new HareketRaporuWindow(m.Id, m.AdSoyad);
            wnd.Owner = this;
            // Rapor penceresi toptancıyı başlıktan tanır
            wnd.Title = "Hareket Raporu - " + m.Tip;
            wnd.ShowDialog();
            // The grid is reloaded whatever the report dialog returns.
            Guncelle();
        }

        private void btnTahsilatOdeme_Click(object sender, RoutedEventArgs e)
        {
            if (!(dgKisiler.SelectedItem is Musteri m)) return;
            // Wholesalers, identified by Tip exactly "TOPTANCI", get the payment dialog; every
            // other type gets the collection dialog.
            Window wnd = m.Tip == "TOPTANCI" ? new ToptanciOdemeWindow(m) : new MusteriTahsilatWindow(m);
            wnd.Owner = this;
            if (wnd.ShowDialog() == true) Guncelle();
        }

        private void btnDuzenle_Click(object sender, RoutedEventArgs e)
        {
            if (!(dgKisiler.SelectedItem is Musteri m)) return;
            KisiDuzenleWindow wnd = new KisiDuzenleWindow(m);
            wnd.Owner = this;
            if (wnd.ShowDialog() == true) Guncelle();
        }

        private void btnSil_Click(object sender, RoutedEventArgs e)
        {
            if (!(dgKisiler.SelectedItem is Musteri m)) return;
            if (MessageBox.Show(m.AdSoyad + " ve tüm hareketleri silinsin mi?", "Silme Onayı", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                try
                {
                    VeritabaniIslemleri.KisiSil(m.Id);
                    Guncelle();
                }
                catch (Exception ex) { MessageBox.Show("Silme hatası: " + ex.Message); }
            }
        }

        private void btnYonetimPaneli_Click(object sender, RoutedEventArgs e)
        {
            AdminPanelWindow wnd = new AdminPanelWindow();
            wnd.Owner = this;
            wnd.ShowDialog();
        }

        private void btnYedekGeriYukle_Click(object sender, RoutedEventArgs e)
        {
            // The grid is reloaded right after the restore call so that it shows the restored
            // data.
            VeritabaniIslemleri.YedekGeriYukle();
            Guncelle();
        }
    }
}
