/*
 * Places the application in the Windows notification area and gives the user its controls there. A
 * double-click or the Configuração menu item opens the configuration window, and Sair removes the
 * icon and ends the process. Inicializar must run first, because it creates the shared icon that
 * the menu builder and Sair both use. Window creation is sent to the WPF UI thread through
 * Program.Invoke.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MelveRex.Properties;
using MelveRex.Windows;

namespace MelveRex.Services
{
    public static class IconeTaskbar
    {
        private static NotifyIcon _notifyIcon;
        private static ContextMenuStrip _contextMenu;
        
        public static void Inicializar()
        {
            Log.Write("Talrotec - Plugin Impressora iniciado");

            _notifyIcon = new NotifyIcon();
            // When the embedded icon resource is null, the stock application icon is used so the
            // tray entry still shows an image.
            _notifyIcon.Icon = Resources.icone ?? SystemIcons.Application;
            _notifyIcon.Text = "Talrotec - Plugin Impressora";
            _notifyIcon.Visible = true;
            
            CriarMenuContexto();

            _notifyIcon.DoubleClick += (s, e) => AbrirConfiguracao();
        }

        private static void CriarMenuContexto()
        {
            _contextMenu = new ContextMenuStrip();
            
            // Adiciona opção de configuração
            var menuConfig = new ToolStripMenuItem("Configuração");
            menuConfig.Click += (s, e) => AbrirConfiguracao();
            
            // Adiciona separador
            var separador = new ToolStripSeparator();
            
            // Adiciona opção de sair
            var menuSair = new ToolStripMenuItem("Sair");
            menuSair.Click += (s, e) => Sair();
            
            _contextMenu.Items.Add(menuConfig);
            _contextMenu.Items.Add(separador);
            _contextMenu.Items.Add(menuSair);
            
            // Without this assignment a right-click on the icon would show no menu, even though
            // the items are built.
            _notifyIcon.ContextMenuStrip = _contextMenu;
        }

        /// <summary>
        /// Each call creates a new ConfigWindow and does not check Program.ConfigWindowInstance, so
        /// repeated double-clicks can open several windows.
        /// </summary>
        private static void AbrirConfiguracao()
        {
            try
            {
                // Executa na thread da UI do WPF
                Program.Invoke(() =>
                {
                    var configWindow = new ConfigWindow();
                    configWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                    configWindow.Show();
                    configWindow.Activate();
                    configWindow.Focus();
                });
            }
            catch (Exception ex)
            {
              CustomMessageBox.Show($"Erro ao abrir configuração: {ex.Message}", "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
              Log.Write("Erro ao abrir ConfigWindow: " + ex.Message);
            }
        }

        private static void Sair()
        {
            Log.Write("Talrotec - Plugin Impressora finalizado");
            
            // Remove o ícone da taskbar
            _notifyIcon.Visible = false;
            // The icon is hidden and then disposed, so the tray entry is gone before the
            // application shuts down.
            _notifyIcon.Dispose();

            // When a WPF Application object exists, shutdown goes through it so its normal exit
            // runs. Otherwise the process is ended directly with exit code 0.
            if (System.Windows.Application.Current != null)
            {
                System.Windows.Application.Current.Shutdown();
            }
            else
            {
                Environment.Exit(0);
            }
        }
    }
}
