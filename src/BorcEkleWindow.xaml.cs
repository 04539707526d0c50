/*
 * Records a new debt for one person: the typed amount is validated, added to the person's stored
 * balance, and then logged as a "BORÇ" movement with the same description. The person id and
 * display name come in through the constructor, and a true DialogResult tells the opener that the
 * save succeeded.
 */
using System;
using System.Windows;

namespace MegaVeresiyeTakip
{
    public partial class BorcEkleWindow : Window
    {
        private int _kisiId;

        public BorcEkleWindow(int kisiId, string adSoyad)
        {
            InitializeComponent();
            _kisiId = kisiId;
            lblKisiAd.Text = "Kişi: " + adSoyad;
        }

        private void btnKaydet_Click(object sender, RoutedEventArgs e)
        {
            // Parsing follows the current culture, so the accepted decimal separator depends on
            // the machine's regional settings.
            if (decimal.TryParse(txtTutar.Text, out decimal tutar))
            {
                if (tutar <= 0)
                {
                    MessageBox.Show("Lütfen geçerli bir tutar girin.", "Uyarı", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // The balance is read fresh and written back as old plus amount, so 150 + 50
                // stores 200; the movement is added only after the balance write returns.
                try
                {
                    // Kişinin veritabanındaki güncel bakiyesini oku
                    decimal mevcutBakiye = VeritabaniIslemleri.BakiyeGetir(_kisiId);

                    // 1. ADIM: Borç eklendiği için bakiye artar
                    VeritabaniIslemleri.BakiyeGuncelle(_kisiId, mevcutBakiye + tutar, txtAciklama.Text);

                    // 2. ADIM: Borcu cari ekstreye hareket olarak işle
                    VeritabaniIslemleri.HareketEkle(_kisiId, "BORÇ", tutar, txtAciklama.Text);

                    MessageBox.Show("Borç başarıyla kaydedildi.", "Başarılı", MessageBoxButton.OK, MessageBoxImage.Information);
                    this.DialogResult = true;
                    this.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("İşlem sırasında bir hata oluştu: " + ex.Message, "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                MessageBox.Show("Lütfen tutar alanına sadece sayı giriniz.", "Hatalı Giriş", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
