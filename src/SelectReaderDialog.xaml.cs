/*
 * Fills a dialog's combo box with the reader names returned by GetReaders and preselects the
 * reader name saved in user settings. On OK, the combo text is written back to settings, the
 * settings are saved, and the dialog closes with a true result.
 */
using System.Collections;
using System.Windows;

namespace CCCT
{
    /// <summary>
    /// Interaction logic for SelectReaderDialog.xaml
    /// </summary>
    public partial class SelectReaderDialog
    {
        public SelectReaderDialog()
        {
            InitializeComponent();

            //get list of readers
            CCCT_CardFunctions.SmartCard card = new CCCT_CardFunctions.SmartCard();
            ArrayList readers = new ArrayList();
            card.GetReaders(readers);
            for (int i = 0; i < readers.Count; i++)
            {
                string s = (string)readers[i];
                SelectReaderCombo.Items.Add(s);
            }

            SelectReaderCombo.Text = Properties.Settings.Default.ReaderName;  
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.ReaderName = SelectReaderCombo.Text;
            Properties.Settings.Default.Save();

            // Setting DialogResult closes a dialog opened with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }
    }
}
