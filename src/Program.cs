using System;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

namespace KidSudoku
{
    /// <summary>
    /// Holds the install directory and starts the main form; fpath is evaluated once on first use.
    /// </summary>
    static class Program
    {

        /// <summary>
        /// Location yields the assembly's file path (CodeBase is a file:// URI), so GetDirectoryName gives its folder.
        /// </summary>
        public static string fpath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread]
        static void Main()
        {

            Application.Run(new Form1());
        }
    }
}
