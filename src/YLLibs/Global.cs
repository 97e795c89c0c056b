using System;
using System.Diagnostics;
using System.IO;

namespace YLLibs
{
    public static class Global
    {
        /// <summary>
        /// The folder of the running program, without a trailing separator.
        /// </summary>
        public static string ModulePath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); }
        }

        /// <summary>
        /// Opens a URL or a document with the shell. A failure is ignored.
        /// </summary>
        public static void ShellOpen(string target)
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo(target);
                psi.UseShellExecute = true;
                Process.Start(psi);
            }
            catch
            {
            }
        }
    }
}
