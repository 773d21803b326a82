using System;
using System.Windows.Forms;

namespace Launcher.Extension.Utils
{
    public static class ExceptionExtension
    {
        /// <summary>
        /// Logs the full exception before showing a blocking box. With no message, the box shows
        /// the exception text itself.
        /// </summary>
        public static void HandleError(this Exception ex, string owner = "AntiCheat", string message = null)
        {
            Logger.Log(owner, "Error: " + ex.ToString());
            if (message == null)
                MessageBox.Show("Неизвестная ошибка: " + ex?.ToString(), "Ошибка!", MessageBoxButtons.OK);
            else
                MessageBox.Show(message, "Ошибка!", MessageBoxButtons.OK);
        }
    }
}
