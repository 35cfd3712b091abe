using System.Windows.Forms;

namespace PororoCustomPlayer
{
    internal static class ApplicationConfiguration
    {
        /// <summary>
        /// net48 has no generated ApplicationConfiguration, so this one does what that one does there.
        /// </summary>
        public static void Initialize()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }
    }
}
