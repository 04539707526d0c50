/*
 * Sets the application-wide database path and connection string. At startup, after the base
 * startup work, VeritabaniIslemleri.VeritabaniniHazirla prepares the database.
 * VeritabaniSisteminiKur creates the Musteriler and Hareketler tables on its own connection.
 */
using System;
using System.Data.SQLite;
using System.Windows;

namespace MegaVeresiyeTakip
{
    public partial class App : Application
    {
        /// <summary>
        /// The file sits in the application's base directory. Static initializers run in textual
        /// order, so this is set before BaglantiCumlesi uses it.
        /// </summary>
        public static string VeritabaniYolu = System.IO.Path.Combine(
    AppDomain.CurrentDomain.BaseDirectory, "MegaVeri.db");

        public static string BaglantiCumlesi = $"Data Source={VeritabaniYolu};Version=3;";
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            VeritabaniIslemleri.VeritabaniniHazirla();
        }

        // Veritabanı Kurulum Kontrolü
        private void VeritabaniSisteminiKur()
        {
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(BaglantiCumlesi))
                {
                    conn.Open();
                    string sqlMusteriler = @"
                        CREATE TABLE IF NOT EXISTS Musteriler (
                            ID INTEGER PRIMARY KEY AUTOINCREMENT,
                            Tip TEXT,
                            Unvan TEXT,
                            AdSoyad TEXT,
                            Telefon TEXT,
                            Bakiye REAL DEFAULT 0,
                            SonIslemTarihi TEXT
                        );";

                    string sqlHareketler = @"
                        CREATE TABLE IF NOT EXISTS Hareketler (
                            ID INTEGER PRIMARY KEY AUTOINCREMENT,
                            MusteriId INTEGER,
                            IslemTipi TEXT,
                            Aciklama TEXT,
                            Tutar REAL,
                            Tarih TEXT
                        );";

                    // IF NOT EXISTS makes repeated runs harmless. One command object runs both
                    // statements in turn, and a failure is shown, not rethrown.
                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        cmd.CommandText = sqlMusteriler;
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = sqlHareketler;
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Veritabanı yapılandırma hatası: " + ex.Message);
            }
        }
    }
}
