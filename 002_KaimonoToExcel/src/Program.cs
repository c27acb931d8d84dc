/*
 * Entry point: ends any running WebViewHost processes, makes the exe's folder the working
 * directory, where PelriraXml's setting.txt and shops.txt then resolve, and runs Form1.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace KaimonoToExcel
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            foreach (Process p in Process.GetProcessesByName("WebViewHost"))
            {
                try
                {
                    // A failure to end a process is only written to the console, so startup
                    // continues.
                    p.Kill();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error killing process: " + ex.Message);
                }
            }

            // The program's relative paths (the browser's cache folder, its batch files) are
            // beside the exe.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }

    }
}
