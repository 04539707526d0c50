using System;
using System.Windows;

namespace MegaVeresiyeTakip
{
    public partial class ToptanciOdemeWindow : Window
    {
        private Musteri _gelenToptanci;

        public ToptanciOdemeWindow(Musteri secili)
        {
            InitializeComponent();
            _gelenToptanci = secili;
            
            // Firma unvanını ve bugünkü borcumuzu ekranda isim/tutar olarak gösteriyoruz
            lblToptanciAd.Text = "Firma: " + (!string.IsNullOrEmpty(_gelenToptanci.Unvan) ? _gelenToptanci.Unvan : _gelenToptanci.AdSoyad);
            // The label shows Borc, while the cap below falls back to Bakiye when Borc is zero or
            // less.
            lblBakiye.Text = _gelenToptanci.Borc.ToString("N2") + " ₺";
        }

        private void btnKaydet_Click(object sender, RoutedEventArgs e)
        {
            if (decimal.TryParse(txtTutar.Text, out decimal tutar))
            {
                // Zero and negative amounts are refused. Paying the whole debt is allowed and
                // leaves zero.
                if (tutar <= 0)
                {
                    MessageBox.Show("Lütfen geçerli bir tutar girin.");
                    return;
                }

                // --- ÖDEMEDE BAKİYE KONTROLÜ (LIMIT) ---
                // Toptancılar paneli için borç bilgisini alıyoruz
                decimal borc = _gelenToptanci.Borc > 0 ? _gelenToptanci.Borc : _gelenToptanci.Bakiye;

                // Eğer girilen tutar toptancıya olan borcumuzdan BÜYÜKSE uyarı veriyoruz
                if (tutar > borc)
                {
                    MessageBox.Show($"Toptancıya borcunuz {borc:N2} ₺. Daha fazlasını ödeyemezsiniz!");
                    return;
                }

                // The cap is Borc when it is positive, otherwise Bakiye. Example: with Borc 1,000,
                // paying 400 leaves 600. The two writes use separate connections, so a failed
                // movement insert leaves the new balance already stored.
                try
                {
                    // Ödeme yapıldığı için toptancının borcu (veya bakiyesi) azalır
                    decimal yeniBorc = borc - tutar;

                    // 1. Toptancının hesabından ödeme tutarını düş
                    VeritabaniIslemleri.BakiyeGuncelle(_gelenToptanci.Id, yeniBorc, txtAciklama.Text);
                    
                    // 2. Yapılan ödemeyi cari ekstreye hareket olarak işle
                    VeritabaniIslemleri.HareketEkle(_gelenToptanci.Id, "ÖDEME", tutar, txtAciklama.Text);

                    // 3. Panodaki / Hareketler listesindeki toptancı modelini anında güncelle
                    _gelenToptanci.Borc = yeniBorc;
                    // Bakiye is assigned explicitly, because otherwise it would be computed as
                    // Alacak minus Borc. For a supplier that gives 0 - 600 = -600.
                    _gelenToptanci.Bakiye = yeniBorc;
                    _gelenToptanci.Not = txtAciklama.Text;

                    MessageBox.Show("Ödeme başarıyla kaydedildi.", "Başarılı");

                    // 4. Pencereyi BAŞARILI olarak kapat (Pano formda DialogResult = true bilgisini alacak)
                    this.DialogResult = true;
                    // DialogResult true signals to the caller that the supplier record was
                    // changed.
                    this.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Hata oluştu: " + ex.Message);
                }
            }
            else
            {
                MessageBox.Show("Lütfen tutar kısmına geçerli bir sayı giriniz.");
            }
        }
    }
}
