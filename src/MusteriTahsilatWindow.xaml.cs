using System;
using System.Windows;

namespace MegaVeresiyeTakip
{
    public partial class MusteriTahsilatWindow : Window
    {
        private Musteri _gelenMusteri;

        public MusteriTahsilatWindow(Musteri secili)
        {
            InitializeComponent();
            _gelenMusteri = secili;

            // Başlığa müşterinin adını ve bakiyesini yansıtıyoruz
            lblMusteriAd.Text = "Müşteri: " + _gelenMusteri.AdSoyad;
            // This shows the computed Bakiye, so a customer with no assigned balance shows Alacak
            // minus Borc.
            lblBakiye.Text = _gelenMusteri.Bakiye.ToString("N2") + " ₺";
        }

        private void btnKaydet_Click(object sender, RoutedEventArgs e)
        {
            // TryParse uses the current culture, so the decimal separator typed must match it.
            if (decimal.TryParse(txtTutar.Text, out decimal tutar))
            {
                // Zero and negative amounts are refused. An amount equal to the balance is allowed
                // and leaves exactly zero.
                if (tutar <= 0)
                {
                    MessageBox.Show("Lütfen geçerli bir tutar girin.", "Uyarı", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // --- BAKİYE KONTROLÜ (SINIR) ---
                // Müşterinin mevcut gerçek borç-alacak durumunu alıyoruz
                decimal mevcutDurum = _gelenMusteri.Bakiye > 0 ? _gelenMusteri.Bakiye : _gelenMusteri.Alacak;

                // Eğer girilen tutar, müşterinin borcundan BÜYÜKSE uyarı veriyoruz (Eksiye Düşmeyi Engeller)
                if (tutar > mevcutDurum)
                {
                    MessageBox.Show($"Müşterinin borcu {mevcutDurum:N2} ₺. Daha fazlasını tahsil edemezsiniz!",
                                    "Limit Aşımı", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The cap is Bakiye when it is positive, otherwise Alacak. Example: with a balance
                // of 250, collecting 100 leaves 150. Each write below opens its own connection, so
                // if HareketEkle throws, the new balance written by BakiyeGuncelle stays in place.
                try
                {
                    // Tahsilat yapıldığı için müşterinin bakiyesi azalır
                    decimal yeniBakiye = mevcutDurum - tutar;

                    // 1. ADIM: Veritabanındaki asıl bakiyeyi düşür
                    VeritabaniIslemleri.BakiyeGuncelle(_gelenMusteri.Id, yeniBakiye, txtAciklama.Text);

                    // 2. ADIM: Tahsilatı cari ekstreye hareket olarak işle
                    VeritabaniIslemleri.HareketEkle(_gelenMusteri.Id, "TAHSİLAT", tutar, txtAciklama.Text);

                    // 3. ADIM: Panodaki / Hareketler listesindeki modeli anında güncelle (Ekranın yenilenmesine gerek kalmaz)
                    _gelenMusteri.Bakiye = yeniBakiye;
                    // Alacak is set too because TumMusterileriGetir maps a MÜŞTERİ row's Bakiye
                    // into Alacak, so the model matches what a reload would give.
                    _gelenMusteri.Alacak = yeniBakiye; // Müşteri bakiyesi her zaman Alacak tarafında tutulur
                    _gelenMusteri.Not = txtAciklama.Text;

                    MessageBox.Show("Tahsilat başarıyla kaydedildi.", "Başarılı", MessageBoxButton.OK, MessageBoxImage.Information);

                    // 4. ADIM: Pencereyi BAŞARILI olarak kapat (Pano formda bu DialogResult = true bilgisini alacak)
                    this.DialogResult = true;
                    // DialogResult true tells the caller of ShowDialog that the record changed.
                    // The model is modified only after both writes have returned.
                    this.Close();
                }
                catch (Exception ex)
                {
                    // On failure the window stays open and the model keeps its old values.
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
