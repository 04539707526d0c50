/*
 * Shows a FlowDocument in the window's viewer and, when the user confirms the standard print
 * dialog, sends that same document to the chosen printer under a fixed job name.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MegaVeresiyeTakip
{
    public partial class PrintPreviewWindow : Window
    {
        private readonly FlowDocument _document;

        public PrintPreviewWindow(FlowDocument document)
        {
            InitializeComponent();
            _document = document;
            docViewer.Document = _document;
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            // Standart Windows yazıcı seçme ve yazdırma penceresini açar
            PrintDialog printDialog = new PrintDialog();
            if (printDialog.ShowDialog() == true)
            {
                // FlowDocument implements IDocumentPaginatorSource, and this cast gives access to
                // the paginator that PrintDocument needs; cancelling or closing the dialog returns
                // something other than true, so nothing is printed.
                IDocumentPaginatorSource idpSource = _document;
                printDialog.PrintDocument(idpSource.DocumentPaginator, "Mega Veresiye Ekstresi");
            }
        }
    }
}
