using System.Windows;
using System.Windows.Controls;

namespace MegaVeresiyeTakip
{
    public class Musteri
    {
        public int Id { get; set; }
        public string Tip { get; set; } // "MÜŞTERİ" veya "TOPTANCI"
        public string Unvan { get; set; }
        public string AdSoyad { get; set; }
        public string Telefon { get; set; }

        // Arayüzdeki "Notlar" kutucuğuna denk gelir
        public string Not { get; set; }

        // Müşteriler için Alacak, Toptancılar için Borç
        public decimal Alacak { get; set; }
        public decimal Borc { get; set; }

        /// <summary>
        /// Null means no Bakiye was assigned, so the getter computes Alacak minus Borc. Once the
        /// setter runs, the stored value wins even if Alacak or Borc change later.
        /// </summary>
        private decimal? _bakiye;

        // Eğer özel bir Bakiye atanmamışsa
        // (Alacak - Borc) formülüyle otomatik hesaplar.
        public decimal Bakiye
        {
            get => _bakiye ?? (Alacak - Borc);
            set => _bakiye = value;
        }
    }
}
