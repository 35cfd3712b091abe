/*
 * Starts the Windows Forms app on an STA thread and opens the player window with the command-line
 * arguments.
 */
using System;
using System.Windows.Forms;

namespace PororoCustomPlayer
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            ApplicationConfiguration.Initialize();
            Application.Run(new Form1(args));
        }
    }
}
