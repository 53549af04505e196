/*
 * Shows an Open dialog and then a Save dialog, both on the folder from the first argument or else
 * the current directory, and prints each dialog's result and chosen file name.
 */
using System;

namespace NETCFFileDialog.Example
{
    static class Program
    {
        /// <summary>
        /// Windows Forms dialogs need a single-threaded apartment on the main thread.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string strFolder = args.Length > 0 ? args[0] : Environment.CurrentDirectory;

            OpenFileDialog open = new OpenFileDialog();
            open.Filter = "Text files|*.txt|All files|*.*";
            open.InitialDir = strFolder;
            Console.WriteLine("Open: " + open.ShowDialog() + " " + open.FileName);

            SaveFileDialog save = new SaveFileDialog();
            save.Filter = "Text files|*.txt|All files|*.*";
            save.InitialDir = strFolder;
            save.DefaultExt = ".txt";
            Console.WriteLine("Save: " + save.ShowDialog() + " " + save.FileName);
        }
    }
}
