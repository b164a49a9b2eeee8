using System;
using System.Windows.Forms;

namespace DotNetDemoApp
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Blocks until the form closes or Application.Exit is called; disposing the form saves
            // the cached fields.
            Application.Run(new Autovue());
        }
    }
}
