/*
 * Appends lines stamped with date and time to log.txt in the application's base directory. Any
 * failure to write is swallowed, so a Write call never throws to its caller.
 */
using System;
using System.IO;

namespace MelveRex.Services
{
    public static class Log
    {
        private static readonly string LogPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log.txt");

        public static void Write(string mensagem)
        {
            try
            {
                string linha = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] {mensagem}";
                File.AppendAllText(LogPath, linha + Environment.NewLine);
            }
            catch
            {
            }
        }
    }
}
