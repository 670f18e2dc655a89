/*
 * Runs the message loop without a main form, so closing the window does not end the app, which
 * lives in the tray.
 */
using System;
using System.Windows.Forms;
using BellNotifier.Properties;

namespace BellNotifier
{
    static class Program
    {
        static MainForm main;

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            main = new MainForm();
            Application.Run();
        }
    }
}
