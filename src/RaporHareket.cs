namespace MegaVeresiyeTakip
{
    // Hareket raporundaki bir satır (ekranda ve çıktıda)
    public class RaporHareket
    {
        public int ID { get; set; }
        public string Tarih { get; set; }
        public string Aciklama { get; set; }
        public string IslemTipi { get; set; }
        public decimal Borc { get; set; }
        public decimal Odeme { get; set; }
    }
}
