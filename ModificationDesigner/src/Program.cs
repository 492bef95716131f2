using System;
using System.Windows.Forms;

namespace ModificationDesigner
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
            // Blocks until MasterForm closes. STAThread is required for the Windows Forms message
            // loop and its COM-based controls.
            Application.Run(new MasterForm());


        }
    }
}
