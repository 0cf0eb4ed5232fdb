using System.ComponentModel;
using System.Windows;

namespace MediaCUB
{
    /// <summary>
    /// Logique d'interaction pour term.xaml : la fenêtre de journal
    /// </summary>
    public partial class term : Window
    {
        public delegate void AddTextToLogCallBack(string text);

        private static term instance;

        private term()
        {
            InitializeComponent();
            Visibility = Visibility.Hidden;
        }

        public static term GetInstance()
        {
            if (instance == null)
            {
                instance = new term();
            }
            return instance;
        }

        public void AddTextToLog(string text)
        {
            textBox1.AppendText(text);
        }

        //La fermeture cache seulement la fenêtre : image5 la réaffiche
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
