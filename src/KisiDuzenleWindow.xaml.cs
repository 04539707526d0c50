/*
 * Edits an existing customer record. The constructor copies the passed Musteri's name, title and
 * phone into the form, and sets the title text from its Tip. The three phone handlers protect a
 * leading 0: they reject non-digit input, block deletion at the start, and keep the caret after
 * that 0. On update, the form values are written to the Musteriler row with the record's Id, and
 * DialogResult true signals a successful save to the caller.
 */
using System;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls; // TextBlock için
using System.Windows.Input;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace MegaVeresiyeTakip
{
    public partial class KisiDuzenleWindow : Window
    {
        private Musteri _gelenKisi;

        public KisiDuzenleWindow(Musteri seciliKisi)
        {
            InitializeComponent();
            _gelenKisi = seciliKisi;

            // Formu doldur
            txtAdSoyad.Text = _gelenKisi.AdSoyad;
            txtUnvan.Text = _gelenKisi.Unvan;

            // A null phone is treated as empty. For example, a stored "5321234567" is shown as
            // "05321234567", and an empty phone shows as just "0".
            string t = _gelenKisi.Telefon ?? "";
            if (string.IsNullOrEmpty(t)) txtTelefon.Text = "0";
            else if (!t.StartsWith("0")) txtTelefon.Text = "0" + t;
            else txtTelefon.Text = t;

            lblBaslik.Text = _gelenKisi.Tip + " DÜZENLE"; // Dinamik Başlık
        }

        // --- TELEFON KODLARI ---
        private void txtTelefon_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void txtTelefon_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // SelectionStart 1 is right after the leading 0, so Backspace there would remove it.
            // Delete is also blocked at 0 or 1, so the digit right after the 0 cannot be removed
            // with Delete from that spot.
            if ((e.Key == Key.Back || e.Key == Key.Delete) && txtTelefon.SelectionStart <= 1) e.Handled = true;
        }

        private void txtTelefon_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Keeps the caret from landing before the leading 0, so typed digits cannot go in
            // front of it.
            if (txtTelefon.SelectionStart < 1) txtTelefon.SelectionStart = 1;
        }

        private void btnGuncelle_Click(object sender, RoutedEventArgs e)
        {
            // Spaces and parentheses are stripped only for the length check, which needs at least
            // 11 characters. The unstripped box text is what gets saved.
            string ham = txtTelefon.Text.Replace(" ", "").Replace("(", "").Replace(")", "").Trim();
            if (ham.Length < 11) { MessageBox.Show("Telefon numarası 11 haneli olmalıdır!", "Hata", MessageBoxButton.OK, MessageBoxImage.Warning); return; }

            try
            {
                using (SQLiteConnection baglanti = VeritabaniIslemleri.BaglantiAl())
                {
                    baglanti.Open();
                    // Alanları güncelle
                    string sorgu = "UPDATE Musteriler SET AdSoyad=@ad, Unvan=@unvan, Telefon=@tel WHERE ID=@id";
                    using (SQLiteCommand cmd = new SQLiteCommand(sorgu, baglanti))
                    {
                        cmd.Parameters.AddWithValue("@ad", txtAdSoyad.Text);
                        cmd.Parameters.AddWithValue("@unvan", txtUnvan.Text);
                        cmd.Parameters.AddWithValue("@tel", txtTelefon.Text);
                        cmd.Parameters.AddWithValue("@id", _gelenKisi.Id);
                        cmd.ExecuteNonQuery();
                    }
                }
                // Set only after ExecuteNonQuery returns without throwing. On an exception the
                // message is shown and the window stays open.
                this.DialogResult = true; // ANA EKRANA "TAMAM" DEDİ
                this.Close();
            }
            catch (Exception ex) { MessageBox.Show("Güncelleme hatası: " + ex.Message); }
        }
    }
}
