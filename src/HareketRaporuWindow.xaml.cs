/*
 * Shows one account's movement statement. It reads the account's title and phone, lists its
 * Hareketler rows newest first, puts each amount in a debt or payment column, and shows the totals
 * and net balance. VerileriYukle is the only loader. Edit, delete, quick debt and quick payment
 * each change data through a dialog or a delete, then reload through FiltreliYukle so the date
 * range in the pickers stays applied, and ask an owning MainWindow to refresh. Printing builds a
 * document from the grid's current list and the total labels, so it matches what was last loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Data.SQLite;

namespace MegaVeresiyeTakip
{
    public partial class HareketRaporuWindow : Window
    {
        /// <summary>
        /// Account id that scopes both queries and is passed to the quick debt and payment dialogs;
        /// it is set once, in the constructor.
        /// </summary>
        private int _kisiId;
        private string _adSoyad;
        /// <summary>
        /// Title and phone are filled by VerileriYukle and read only when printing; if no
        /// Musteriler row matches the id they keep their previous values, which are empty at first.
        /// </summary>
        private string _unvan = "";
        private string _telefon = "";

        public HareketRaporuWindow(int kisiId, string adSoyad)
        {
            InitializeComponent();
            _kisiId = kisiId;
            _adSoyad = adSoyad;
            lblKisiAd.Text = adSoyad;
            this.ShowInTaskbar = false; // Pencereyi görev çubuğunda gizle
            // Called with no dates, so the window opens on the account's full history.
            VerileriYukle();
        }

        /// <summary>
        /// Empty strings mean no date limit, and the range is added only when both dates are
        /// non-empty, so with just one date the whole history loads. Totals cover only the loaded
        /// rows, so a filtered view shows that range's totals, not the account's overall figures.
        /// </summary>
        void VerileriYukle(string baslangic = "", string bitis = "")
        {
            List<RaporHareket> liste = new List<RaporHareket>();
            decimal toplamBorc = 0, toplamOdeme = 0;

            try
            {
                using (SQLiteConnection conn = VeritabaniIslemleri.BaglantiAl())
                {
                    conn.Open();

                    // Firma bilgilerini al
                    string sqlFirma = "SELECT Unvan, Telefon FROM Musteriler WHERE ID = @id";
                    using (var c = new SQLiteCommand(sqlFirma, conn))
                    {
                        c.Parameters.AddWithValue("@id", _kisiId);
                        using (var reader = c.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                _unvan = reader["Unvan"]?.ToString() ?? "";
                                _telefon = reader["Telefon"]?.ToString() ?? "";
                            }
                        }
                    }

                    // Normal Rapor verileri
                    string sql = "SELECT * FROM Hareketler WHERE MusteriId = @id";
                    // BETWEEN compares text and includes both ends; if a stored Tarih has a time
                    // part after the day, on the end day it sorts after the plain end date string
                    // and is left out.
                    if (!string.IsNullOrEmpty(baslangic) && !string.IsNullOrEmpty(bitis))
                    {
                        sql += " AND Tarih BETWEEN @tar1 AND @tar2";
                    }
                    // Ordering by ID descending lists the most recently inserted rows first,
                    // whatever their Tarih text says.
                    sql += " ORDER BY ID DESC";

                    using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                    {
                        cmd.Parameters.AddWithValue("@id", _kisiId);
                        if (!string.IsNullOrEmpty(baslangic))
                        {
                            cmd.Parameters.AddWithValue("@tar1", baslangic);
                            cmd.Parameters.AddWithValue("@tar2", bitis);
                        }

                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // A NULL amount counts as zero, so it adds nothing to either
                                // total.
                                decimal tutar = reader["Tutar"] != DBNull.Value ? Convert.ToDecimal(reader["Tutar"]) : 0;
                                string islemTipi = reader["IslemTipi"]?.ToString() ?? "BORÇ";
                                // Upper-casing makes the type check ignore case; ToUpper follows
                                // the current culture, which is why both the dotted TAHSİLAT and
                                // the plain TAHSILAT spellings are accepted below.
                                string islemUpper = islemTipi.ToUpper();

                                var hareket = new RaporHareket
                                {
                                    ID = Convert.ToInt32(reader["ID"]),
                                    Tarih = reader["Tarih"]?.ToString() ?? "",
                                    Aciklama = reader["Aciklama"]?.ToString() ?? "",
                                    IslemTipi = islemUpper
                                };

                                // Only these three payment spellings go to the payment column;
                                // every other type, unknown ones included, is counted as debt.
                                // Example: a 500 debt row and a 200 TAHSİLAT row give toplamBorc
                                // 500, toplamOdeme 200 and a net of 300.
                                if (islemUpper == "TAHSİLAT" || islemUpper == "ÖDEME" || islemUpper == "TAHSILAT")
                                {
                                    hareket.Odeme = tutar;
                                    toplamOdeme += tutar;
                                }
                                else
                                {
                                    hareket.Borc = tutar;
                                    toplamBorc += tutar;
                                }
                                liste.Add(hareket);
                            }
                        }
                    }
                }

                // Clearing first makes the grid drop the old rows and rebind. The source must stay
                // a List<RaporHareket>, because printing casts it back to that type.
                dgHareketler.ItemsSource = null;
                dgHareketler.ItemsSource = liste;

                // N2 gives two decimals using the current culture's separators.
                lblToplamBorc.Text = $"{toplamBorc:N2} ₺";
                lblToplamOdeme.Text = $"{toplamOdeme:N2} ₺";
                // A positive net means the account still owes. A negative net means payments
                // exceed debts (200 debt and 300 paid give -100) and is shown in sky blue; zero
                // and above are green.
                decimal net = toplamBorc - toplamOdeme;
                lblGuncelBakiye.Text = $"{net:N2} ₺";
                lblGuncelBakiye.Foreground = net < 0 
                    ? Brushes.SkyBlue 
                    : new SolidColorBrush(Color.FromRgb(46, 204, 113));
            }
            catch (Exception ex) 
            { 
                // On failure the grid and totals keep what the last successful load set, since
                // they are assigned only after both queries finish.
                MessageBox.Show("Rapor yüklenirken hata oluştu: " + ex.Message); 
            }
        }

        /// <summary>
        /// Each row's button has that row's RaporHareket as DataContext; clicks from anything
        /// without one are ignored.
        /// </summary>
        private void btnDuzenle_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            var item = btn?.DataContext as RaporHareket;
            if (item == null) return;

            // A row has only Borc or only Odeme set, so this passes whichever is non-zero; a
            // zero-amount row passes 0.
            decimal tutar = item.Borc > 0 ? item.Borc : item.Odeme;
            HareketDuzenleWindow wnd = new HareketDuzenleWindow(item.ID, item.Aciklama ?? "", tutar);
            wnd.Owner = this;
            // Only a confirmed edit triggers the reload, and the main window is refreshed only
            // when it is this window's owner.
            if (wnd.ShowDialog() == true)
            {
                FiltreliYukle();
                if (this.Owner is MainWindow ana) ana.Guncelle();
            }
        }

        private void btnSil_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            var item = btn?.DataContext as RaporHareket;
            if (item == null) return;

            // Nothing is deleted unless the user answers Yes.
            MessageBoxResult result = MessageBox.Show("Bu hareketi silmek istediğinize emin misiniz?", "Silme Onayı", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    using (SQLiteConnection conn = VeritabaniIslemleri.BaglantiAl())
                    {
                        conn.Open();
                        string sql = "DELETE FROM Hareketler WHERE ID = @id";
                        using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                        {
                            cmd.Parameters.AddWithValue("@id", item.ID);
                            // Deletes the single row by its id; the reload after it recomputes the
                            // totals from the rows that remain.
                            cmd.ExecuteNonQuery();
                        }
                    }
                    FiltreliYukle();
                    if (this.Owner is MainWindow ana) ana.Guncelle();
                }
                catch (Exception ex) { MessageBox.Show("Silme hatası: " + ex.Message); }
            }
        }

        private void btnFiltrele_Click(object sender, RoutedEventArgs e)
        {
            // Both dates are required here, even though FiltreliYukle itself loads everything when
            // either date is missing.
            if (dpBaslangic.SelectedDate == null || dpBitis.SelectedDate == null)
            {
                MessageBox.Show("Lütfen her iki tarihi de seçiniz!", "Uyarı", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            FiltreliYukle();
        }

        // Loads the range the date pickers show; the filter button and every reload after a
        // change use it, so the grid and the printout keep matching the visible filter. Both
        // dates are formatted as "yyyy-MM-dd" to match the text comparison in VerileriYukle.
        void FiltreliYukle()
        {
            VerileriYukle(dpBaslangic.SelectedDate?.ToString("yyyy-MM-dd") ?? "", dpBitis.SelectedDate?.ToString("yyyy-MM-dd") ?? "");
        }

        private void btnFiltreSifirla_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the pickers matters, because later reloads through FiltreliYukle read them
            // and would otherwise apply the old range again.
            dpBaslangic.SelectedDate = null;
            dpBitis.SelectedDate = null;
            VerileriYukle();
        }

        private void btnHizliBorc_Click(object sender, RoutedEventArgs e)
        {
            // The debt dialog gets the id and name; the list and main window are refreshed only if
            // it reports success.
            var wnd = new BorcEkleWindow(_kisiId, _adSoyad);
            wnd.Owner = this;
            if (wnd.ShowDialog() == true)
            {
                FiltreliYukle();
                if (this.Owner is MainWindow ana) ana.Guncelle();
            }
        }

        private void btnHizliOdeme_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The wait cursor is restored in finally, even if the balance lookup or a dialog
                // throws.
                this.Cursor = Cursors.Wait;

                // The balance is the person's stored Bakiye, as the main window passes it, so an
                // active date filter does not narrow it. The sign is kept, so an overpayment
                // (negative) is not taken for a remaining debt.
                decimal netBakiye = VeritabaniIslemleri.BakiyeGetir(_kisiId);

                // Firmanın tipini pencere başlığından tespit et
                string firmaTip = this.Title.ToUpper().Contains("TOPTANCI") ? "TOPTANCI" : "MÜŞTERİ";

                Musteri hizliMusteri = new Musteri
                {
                    Id = _kisiId,
                    AdSoyad = _adSoyad,
                    Tip = firmaTip,
                    Borc = firmaTip == "TOPTANCI" ? netBakiye : 0, // ToptanciOdemeWindow bakiyeyi Borc'tan gösterir
                    Bakiye = netBakiye
                };

                if (firmaTip == "TOPTANCI")
                {
                    ToptanciOdemeWindow wnd = new ToptanciOdemeWindow(hizliMusteri);
                    wnd.Owner = this;
                    // The statement reloads only when the payment dialog confirms a save.
                    if (wnd.ShowDialog() == true) FiltreliYukle();
                }
                else
                {
                    MusteriTahsilatWindow wnd = new MusteriTahsilatWindow(hizliMusteri);
                    wnd.Owner = this;
                    if (wnd.ShowDialog() == true) FiltreliYukle();
                }

                // The main window is refreshed after either dialog closes, whether or not a
                // payment was saved.
                if (this.Owner is MainWindow ana) ana.Guncelle();
            }
            catch (Exception ex) { MessageBox.Show("Hata: " + ex.Message); }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Builds a printable statement from what the window shows now, not from a new query: the
        /// rows come from the grid's list and the totals from the label text, so an active date
        /// filter carries into the printout.
        /// </summary>
        private void btnYazdir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // FlowDocument'i sıfırdan oluştur
                FlowDocument doc = new FlowDocument();
                doc.PagePadding = new Thickness(40);
                doc.FontFamily = new System.Windows.Media.FontFamily("Segoe UI");
                doc.FontSize = 11;
                // A wide ColumnWidth keeps the flow content in a single column instead of
                // splitting it into several side-by-side columns.
                doc.ColumnWidth = 1000;

                // Üst Başlık
                var baslik = new Paragraph { TextAlignment = TextAlignment.Center, FontSize = 22, FontWeight = FontWeights.Bold, Foreground = Brushes.DarkBlue };
                baslik.Inlines.Add("MEGA VERESİYE TAKİP");
                doc.Blocks.Add(baslik);

                // Alt Başlık
                var altBaslik = new Paragraph { TextAlignment = TextAlignment.Center, FontSize = 14, FontWeight = FontWeights.Bold };
                altBaslik.Inlines.Add("CARİ HAREKET EKSTRESİ");
                doc.Blocks.Add(altBaslik);
                doc.Blocks.Add(new Paragraph(new Run(" ")));

                // Firma Bilgileri Tablosu
                var firmaTable = new Table();
                firmaTable.Columns.Add(new TableColumn { Width = new GridLength(150) });
                firmaTable.Columns.Add(new TableColumn());
                var firmaGroup = new TableRowGroup();
                firmaTable.RowGroups.Add(firmaGroup);

                var r1 = new TableRow();
                r1.Cells.Add(new TableCell(new Paragraph(new Bold(new Run("Cari Adı")))));
                r1.Cells.Add(new TableCell(new Paragraph(new Run(_adSoyad))));
                firmaGroup.Rows.Add(r1);

                var r2 = new TableRow();
                r2.Cells.Add(new TableCell(new Paragraph(new Bold(new Run("Ünvan")))));
                r2.Cells.Add(new TableCell(new Paragraph(new Run(_unvan))));
                firmaGroup.Rows.Add(r2);

                var r3 = new TableRow();
                r3.Cells.Add(new TableCell(new Paragraph(new Bold(new Run("Telefon")))));
                r3.Cells.Add(new TableCell(new Paragraph(new Run(_telefon))));
                firmaGroup.Rows.Add(r3);

                var r4 = new TableRow();
                r4.Cells.Add(new TableCell(new Paragraph(new Bold(new Run("Tarih")))));
                // This row shows the print time, not the filtered date range.
                r4.Cells.Add(new TableCell(new Paragraph(new Run(DateTime.Now.ToString("dd.MM.yyyy HH:mm")))));
                firmaGroup.Rows.Add(r4);

                doc.Blocks.Add(firmaTable);
                doc.Blocks.Add(new Paragraph(new Run(" ")));

                // Hareket Tablosu
                var table = new Table();
                // Fixed widths for date, description, debt and payment, so long descriptions wrap
                // inside their column instead of widening the table.
                table.Columns.Add(new TableColumn { Width = new GridLength(160) });
                table.Columns.Add(new TableColumn { Width = new GridLength(350) });
                table.Columns.Add(new TableColumn { Width = new GridLength(120) });
                table.Columns.Add(new TableColumn { Width = new GridLength(120) });

                var rowGroup = new TableRowGroup();
                table.RowGroups.Add(rowGroup);

                // Tablo Başlığı
                var headerRow = new TableRow { Background = new SolidColorBrush(Color.FromRgb(44, 62, 80)) };
                headerRow.Cells.Add(new TableCell(new Paragraph(new Bold(new Run("TARİH")))) { Foreground = Brushes.White });
                headerRow.Cells.Add(new TableCell(new Paragraph(new Bold(new Run("AÇIKLAMA")))) { Foreground = Brushes.White });
                headerRow.Cells.Add(new TableCell(new Paragraph(new Bold(new Run("BORÇ (+)")))) { Foreground = Brushes.White });
                headerRow.Cells.Add(new TableCell(new Paragraph(new Bold(new Run("ÖDEME (-)")))) { Foreground = Brushes.White });
                rowGroup.Rows.Add(headerRow);

                // Hareketler
                var liste = dgHareketler.ItemsSource as List<RaporHareket>;
                if (liste != null)
                {
                    foreach (var h in liste)
                    {
                        var tableRow = new TableRow();
                        tableRow.Cells.Add(new TableCell(new Paragraph(new Run(h.Tarih ?? ""))));
                        tableRow.Cells.Add(new TableCell(new Paragraph(new Run(h.Aciklama ?? ""))));
                        // Zero amounts print as blank cells, so each row shows only its debt or
                        // only its payment.
                        tableRow.Cells.Add(new TableCell(new Paragraph(new Run(h.Borc > 0 ? h.Borc.ToString("N2") + " ₺" : ""))) { Foreground = Brushes.Red });
                        tableRow.Cells.Add(new TableCell(new Paragraph(new Run(h.Odeme > 0 ? h.Odeme.ToString("N2") + " ₺" : ""))) { Foreground = Brushes.Green });
                        rowGroup.Rows.Add(tableRow);
                    }
                }

                doc.Blocks.Add(table);
                doc.Blocks.Add(new Paragraph(new Run(" ")));

                // Özet Bilgiler
                var ozet = new Paragraph { FontSize = 13, FontWeight = FontWeights.Bold };
                ozet.Inlines.Add(new Run("TOPLAM BORÇ : ") { Foreground = Brushes.Black });
                ozet.Inlines.Add(new Run(lblToplamBorc.Text) { Foreground = Brushes.Red });
                ozet.Inlines.Add(new LineBreak());
                ozet.Inlines.Add(new Run("TOPLAM ÖDEME : ") { Foreground = Brushes.Black });
                ozet.Inlines.Add(new Run(lblToplamOdeme.Text) { Foreground = Brushes.Green });
                ozet.Inlines.Add(new LineBreak());
                ozet.Inlines.Add(new Run("GÜNCEL BAKİYE : ") { Foreground = Brushes.Black });
                ozet.Inlines.Add(new Run(lblGuncelBakiye.Text) { Foreground = Brushes.DarkBlue });
                doc.Blocks.Add(ozet);
                doc.Blocks.Add(new Paragraph(new Run(" ")));

                // Alt Bilgi
                var footer = new Paragraph { TextAlignment = TextAlignment.Center, Foreground = Brushes.Gray };
                footer.Inlines.Add("Bu belge Mega Veresiye Takip tarafından oluşturulmuştur.");
                doc.Blocks.Add(footer);

                // Önizleme penceresini aç
                PrintPreviewWindow wnd = new PrintPreviewWindow(doc);
                wnd.Owner = this;
                wnd.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Önizleme hatası:\n\n" + ex.Message, "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
