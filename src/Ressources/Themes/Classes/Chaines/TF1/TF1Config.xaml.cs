/*
 * Edits the TF1 settings. Clicking image1 copies three text boxes into Settings.Default, saves
 * them and closes the window. The plus and minus handlers add text to, or remove the selected
 * entry from, the TF1AddCat collection and then refresh lstEmSup.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MediaCUB.Properties;

namespace MediaCUB
{
    /// <summary>
    /// Logique d'interaction pour TF1Config.xaml
    /// </summary>
    public partial class TF1Config : Window
    {
        public TF1Config()
        {
            InitializeComponent();
        }

        private void image1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Settings.Default.TF1GetUrlParam = this.txtTF1GetUrlParam.Text;
            Settings.Default.TF1HomeUrl = this.txtTF1HomeUrl.Text;
            Settings.Default.TF1WatInterface = this.txtTF1WatInterface.Text;
            // Without Save the copied values would last only for the current run.
            Settings.Default.Save();
            this.Close();
        }

        private void textps_GotFocus(object sender, RoutedEventArgs e)
        {
            outils.ChooseFolder();
        }

        private void plus_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Empty input is ignored, and duplicates are not checked, so the same text can be
            // added twice.
            if (txtEmSup.Text != "")
            {
                Settings.Default.TF1AddCat.Add(txtEmSup.Text);
                txtEmSup.Text = "";
                lstEmSup.Items.Refresh();
            }
        }

        private void moins_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (lstEmSup.SelectedItem != null)
            {
                // Remove drops the first entry equal to the selected item's string.
                Settings.Default.TF1AddCat.Remove(lstEmSup.SelectedItem.ToString());
                lstEmSup.Items.Refresh();
            }
        }
    }
}
