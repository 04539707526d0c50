/*
 * Edits one existing movement row. The dialog opens pre-filled with the movement's amount and
 * description. On save it validates the amount and rewrites just those two columns of the
 * Hareketler row matched by id, without recalculating the person's balance. The dialog closes with
 * a true result only after the update runs; a failure keeps it open and shows the error.
 */
using System;
using System.Data.SQLite;
using System.Windows;

namespace MegaVeresiyeTakip
{
    public partial class HareketDuzenleWindow : Window
    {
        private int _hareketId;

        public HareketDuzenleWindow(int hareketId, string aciklama, decimal tutar)
        {
            InitializeComponent();
            _hareketId = hareketId;
            // The amount is shown in the current culture's format, which is the same culture
            // TryParse uses when reading it back.
            txtTutar.Text = tutar.ToString();
            txtAciklama.Text = aciklama;
        }

        private void btnKaydet_Click(object sender, RoutedEventArgs e)
        {
            if (decimal.TryParse(txtTutar.Text, out decimal tutar))
            {
                if (tutar <= 0)
                {
                    MessageBox.Show("Lütfen geçerli bir tutar girin.", "Uyarı", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                try
                {
                    // Sadece bu hareketin açıklaması ve tutarı değişir, kişinin bakiyesine dokunulmaz
                    using (SQLiteConnection conn = VeritabaniIslemleri.BaglantiAl())
                    {
                        conn.Open();
                        string sql = "UPDATE Hareketler SET Aciklama = @not, Tutar = @tutar WHERE ID = @id";
                        using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                        {
                            cmd.Parameters.AddWithValue("@not", txtAciklama.Text);
                            // The decimal is sent as a double, so the column receives a
                            // floating-point value.
                            cmd.Parameters.AddWithValue("@tutar", (double)tutar);
                            cmd.Parameters.AddWithValue("@id", _hareketId);
                            cmd.ExecuteNonQuery();
                        }
                    }

                    this.DialogResult = true;
                    this.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Güncelleme hatası: " + ex.Message, "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                MessageBox.Show("Lütfen tutar alanına sadece sayı giriniz.", "Hatalı Giriş", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
