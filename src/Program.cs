/*
 * Runs one instance of the plugin: a named mutex guards startup, a hidden window supplies the
 * dispatcher used by Invoke, the tray icon and socket server start, then app.Run blocks;
 * exceptions are logged and shown in a message box.
 */
using System;
using System.Threading;
using System.Windows;
using MelveRex.Windows;
using MelveRex.Services;

namespace MelveRex
{
    static class Program
    {
        private static readonly Mutex Mutex = new Mutex(false, "Talrotec_Impressora_Service");
        static Window MainWindow { get; set; }

        public static ConfigWindow ConfigWindowInstance { get; set; }

        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                // Waits up to one second; if another process holds the mutex, Main returns and
                // nothing starts.
                if (!Mutex.WaitOne(TimeSpan.FromSeconds(1), false)) return;

                var app = new App();
                app.InitializeComponent();
                MainWindow = new MainWindow();
                MainWindow.Show();
                MainWindow.Hide();

                IconeTaskbar.Inicializar();

                SocketServer.Executar();
                Log.Write("Plugin Impressora iniciado");
                
                app.Run();


            }
            catch (Exception e)
            {
                Log.Write($"Erro: {e.Message}");
                CustomMessageBox.Show($"Erro: {e.Message}", "Erro", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }


        internal static void Invoke(Action p)
        {
            // Blocks until p has run on MainWindow's thread; MainWindow must already have been
            // created in Main.
            MainWindow.Dispatcher.Invoke(p);
        }
    }
}
