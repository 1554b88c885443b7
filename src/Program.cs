/*
 * Starts the Windows Forms application with visual styles on a single-threaded apartment thread
 * and runs frmMain until that window closes.
 */
using System;
using System.Windows.Forms;
using Ixviren.Forms;

namespace Ixviren
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
        }
    }
}
