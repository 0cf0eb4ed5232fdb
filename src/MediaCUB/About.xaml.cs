/*
 * Shows an About window whose label reads "MediaCUB" followed by the executing assembly's
 * four-part version, for example MediaCUB 1.2.0.0.
 */
using System.Reflection;
using System.Windows;

namespace MediaCUB
{
    /// <summary>
    /// Logique d'interaction pour About.xaml
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
            lblVersion.Content = "MediaCUB " + Assembly.GetExecutingAssembly().GetName().Version;
        }
    }
}
