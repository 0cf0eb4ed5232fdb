/*
 * Links a WPF window to a tray icon. Minimizing the window shows the icon and hides the window,
 * and clicking the icon brings the window back. Closing the window disposes the icon.
 */
using System;
using System.Reflection;
using System.Windows;

namespace MediaCUB
{
    /// <summary>
    /// Icône de la zone de notification : la fenêtre minimisée y est cachée, un clic la rétablit
    /// </summary>
    public static class MinimizeToTray
    {
        public static MinimizeToTrayInstance Enable(Window window)
        {
            return new MinimizeToTrayInstance(window);
        }

        public class MinimizeToTrayInstance
        {
            private Window _window;
            private System.Windows.Forms.NotifyIcon _notifyIcon = new System.Windows.Forms.NotifyIcon();

            public MinimizeToTrayInstance(Window window)
            {
                _window = window;
                _notifyIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location);
                _notifyIcon.Text = window.Title;
                _notifyIcon.Click += new EventHandler(NotifyIcon_Click);
                _window.StateChanged += new EventHandler(Window_StateChanged);
                _window.Closed += delegate { _notifyIcon.Dispose(); };
            }

            private void Window_StateChanged(object sender, EventArgs e)
            {
                bool minimized = _window.WindowState == WindowState.Minimized;
                // The icon's visibility follows every state change, so when the window is restored
                // the icon is hidden again.
                _notifyIcon.Visible = minimized;
                if (minimized)
                {
                    _window.Hide();
                }
            }

            private void NotifyIcon_Click(object sender, EventArgs e)
            {
                _window.Show();
                // Show makes the hidden window visible again. Setting Normal then clears the
                // minimized state, which raises StateChanged and hides the icon.
                _window.WindowState = WindowState.Normal;
                _window.Activate();
            }

            public void ShowBaloon(string text)
            {
                // The balloon is requested for 5000 milliseconds, with the window title as its
                // heading.
                _notifyIcon.ShowBalloonTip(5000, _window.Title, text, System.Windows.Forms.ToolTipIcon.Info);
            }
        }
    }
}
