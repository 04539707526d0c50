/*
 * Integration tests for the VeritabaniIslemleri data layer against a real SQLite file. Each test
 * runs on a newly constructed class instance, whose constructor deletes the database file and
 * rebuilds it. Every test therefore starts from an empty schema plus the seeded admin user.
 * Assertions read raw values back through a small scalar-query helper, and people are inserted
 * through a helper that returns their generated id.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MegaVeresiyeTakip.Tests
{
    // VeritabaniIslemleri, test derlemesinin yanındaki gerçek MegaVeri.db ile çalışır
    public class VeritabaniIslemleriTests
    {
        /// <summary>
        /// Parallel execution is disabled for the assembly because all tests share this one file;
        /// without that, deleting it here would race with another test's open connection.
        /// </summary>
        public VeritabaniIslemleriTests()
        {
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MegaVeri.db"));
            VeritabaniIslemleri.VeritabaniniHazirla();
        }

        /// <summary>
        /// Returns the first column of the first row; SQLite counts come back as long, which is why
        /// the assertions compare against 1L and 0L.
        /// </summary>
        private static object Sorgula(string sql, params (string ad, object deger)[] parametreler)
        {
            using (SQLiteConnection conn = VeritabaniIslemleri.BaglantiAl())
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    foreach (var p in parametreler) cmd.Parameters.AddWithValue(p.ad, p.deger);
                    return cmd.ExecuteScalar();
                }
            }
        }

        private static int KisiEkle(string tip, string ad, decimal bakiye = 0m)
        {
            VeritabaniIslemleri.MusteriEkle(new Musteri { Tip = tip, AdSoyad = ad, Unvan = ad + " Ltd", Telefon = "05551234567", Not = "not", Borc = bakiye });
            // Single looks the id up by name, so it throws if two people in one test share a name.
            return VeritabaniIslemleri.TumMusterileriGetir().Single(k => k.AdSoyad == ad).Id;
        }

        [Fact]
        public void VeritabaniniHazirla_MegaAdminKullanicisiniBirKezEkler()
        {
            // Running setup a second time must not insert a second admin row.
            VeritabaniIslemleri.VeritabaniniHazirla();

            Assert.Equal(1L, Sorgula("SELECT COUNT(*) FROM Kullanicilar WHERE KullaniciAdi = 'Mega'"));
            Assert.Equal("Admin", Sorgula("SELECT Rol FROM Kullanicilar WHERE KullaniciAdi = 'Mega'"));
        }

        [Fact]
        public void TumMusterileriGetir_BakiyeyiMusteriyeAlacakToptanciyaBorcOlarakVerir()
        {
            KisiEkle("MÜŞTERİ", "Ali Veli", 100m);
            KisiEkle("TOPTANCI", "Bakkal Deposu", 250m);

            var liste = VeritabaniIslemleri.TumMusterileriGetir();
            Musteri musteri = liste.Single(k => k.Tip == "MÜŞTERİ");
            Musteri toptanci = liste.Single(k => k.Tip == "TOPTANCI");

            // The balance passed in as Borc is read back by type: the customer's 100 shows as
            // Alacak with Borc 0, and the wholesaler's 250 shows as Borc with Alacak 0.
            Assert.Equal((100m, 0m), (musteri.Alacak, musteri.Borc));
            Assert.Equal((0m, 250m), (toptanci.Alacak, toptanci.Borc));
            Assert.Equal(("Ali Veli Ltd", "05551234567", "not"), (musteri.Unvan, musteri.Telefon, musteri.Not));
        }

        [Fact]
        public void Tahsilat_BakiyeyiGunceller_HareketBugununFiltresindeGorunur()
        {
            int id = KisiEkle("MÜŞTERİ", "Ali Veli", 100m);

            VeritabaniIslemleri.BakiyeGuncelle(id, 60m, "kısmi ödeme");
            VeritabaniIslemleri.HareketEkle(id, "TAHSİLAT", 40m, "kısmi ödeme");

            Musteri m = VeritabaniIslemleri.TumMusterileriGetir().Single();
            // BakiyeGuncelle sets the balance outright rather than subtracting from it, and its
            // third argument is stored as the person's note.
            Assert.Equal((60m, "kısmi ödeme"), (m.Alacak, m.Not));
            Assert.Equal("TAHSİLAT", Sorgula("SELECT IslemTipi FROM Hareketler WHERE MusteriId = @id", ("@id", id)));
            // Tutar comes back as a double, so the amount 40m is compared as 40.0.
            Assert.Equal(40.0, Sorgula("SELECT Tutar FROM Hareketler WHERE MusteriId = @id", ("@id", id)));

            // HareketRaporuWindow'un tarih filtresi: bugünden bugüne
            string bugun = DateTime.Now.ToString("yyyy-MM-dd");
            Assert.Equal(1L, Sorgula("SELECT COUNT(*) FROM Hareketler WHERE MusteriId = @id AND Tarih BETWEEN @tar1 AND @tar2",
                ("@id", id), ("@tar1", bugun), ("@tar2", bugun)));
        }

        [Fact]
        public void KisiSil_KisiyiVeHareketleriniSiler_BaskasininkiKalir()
        {
            int silinen = KisiEkle("MÜŞTERİ", "Ali Veli");
            int kalan = KisiEkle("TOPTANCI", "Bakkal Deposu");
            VeritabaniIslemleri.HareketEkle(silinen, "BORÇ", 10m, "");
            VeritabaniIslemleri.HareketEkle(kalan, "ÖDEME", 20m, "");

            // Deleting one person must remove only that person's movements.
            VeritabaniIslemleri.KisiSil(silinen);

            Assert.Equal(kalan, VeritabaniIslemleri.TumMusterileriGetir().Single().Id);
            Assert.Equal(0L, Sorgula("SELECT COUNT(*) FROM Hareketler WHERE MusteriId = @id", ("@id", silinen)));
            Assert.Equal(1L, Sorgula("SELECT COUNT(*) FROM Hareketler WHERE MusteriId = @id", ("@id", kalan)));
        }

        [Fact]
        public void KullaniciGuncelle_BosSifreEskisiniKorur_YeniSifreOzetlenir()
        {
            int id = Convert.ToInt32(Sorgula("SELECT ID FROM Kullanicilar WHERE KullaniciAdi = 'Mega'"));
            string eskiSifre = (string)Sorgula("SELECT Sifre FROM Kullanicilar WHERE ID = @id", ("@id", id));

            // An empty password keeps the old stored value while the name and role change.
            VeritabaniIslemleri.KullaniciGuncelle(id, "Kasiyer", "", "Kullanıcı");
            Assert.Equal(eskiSifre, Sorgula("SELECT Sifre FROM Kullanicilar WHERE KullaniciAdi = 'Kasiyer' AND Rol = 'Kullanıcı'"));

            // Giriş ekranı gibi: ilk kurulumdaki düz şifre de, yeni şifrenin özeti de doğrulanır
            Assert.True(VeritabaniIslemleri.SifreDogrula("CHANGE_ME_PASSWORD", eskiSifre));
            VeritabaniIslemleri.KullaniciGuncelle(id, "Kasiyer", "yeni123", "Kullanıcı");
            string kayitli = (string)Sorgula("SELECT Sifre FROM Kullanicilar WHERE ID = @id", ("@id", id));
            // The new password is not stored as plain text, yet SifreDogrula accepts it and
            // rejects a wrong one.
            Assert.DoesNotContain("yeni123", kayitli);
            Assert.True(VeritabaniIslemleri.SifreDogrula("yeni123", kayitli));
            Assert.False(VeritabaniIslemleri.SifreDogrula("yanlis", kayitli));
        }

        [Fact]
        public void Lisans_AktifEtVeSil()
        {
            VeritabaniIslemleri.LisansAktifEt();
            Assert.True(VeritabaniIslemleri.LisansOnayliMi());

            VeritabaniIslemleri.LisansSil();
            Assert.False(VeritabaniIslemleri.LisansOnayliMi());
        }

        [Fact]
        public void KalanGunHesapla_IlkAcilistaTamSure_CozulemeyenTarihteSifir()
        {
            // On the first call no setup date exists yet, so the full trial length is returned and
            // the date is written to Ayarlar.
            Assert.Equal(VeritabaniIslemleri.DemoGunSayisi, VeritabaniIslemleri.KalanGunHesapla());
            Assert.Equal(1L, Sorgula("SELECT COUNT(*) FROM Ayarlar WHERE AyarAdi = 'KurulumTarihi'"));

            Sorgula("UPDATE Ayarlar SET AyarDegeri = 'bozuk' WHERE AyarAdi = 'KurulumTarihi'");
            // An unparseable stored date counts as zero days left, which is the value MainWindow
            // treats as expired.
            Assert.Equal(0, VeritabaniIslemleri.KalanGunHesapla());
        }
    }
}
