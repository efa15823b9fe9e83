/*
 * Restarts the program: the WinForms Restart call starts a new process, then the current WPF
 * application shuts down.
 */
using System.Windows;

namespace ValmeZo
{
    public static class RestartApp
    {
        static RestartApp()
        {
        }

        public static void Now()
        {
            System.Windows.Forms.Application.Restart();
            Application.Current.Shutdown();
        }
    }
}
