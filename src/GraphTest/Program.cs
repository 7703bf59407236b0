using System;
using System.Windows.Forms;

namespace GraphTest
{
    static class Program
    {
        /// <summary>
        /// Opens the panel on the screen that MainForm.View2TV numbers.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            MainForm form = new MainForm();
            form.Location = Screen.AllScreens[MainForm.View2TV].Bounds.Location;
            Application.Run(form);
        }
    }
}
