namespace MelveRex
{
    public partial class App
    {
        /// <summary>
        /// Runs only when the app starts through the WPF pipeline; Main creates App directly and
        /// sets no shutdown mode, so this override is what keeps the process alive once every
        /// window is hidden.
        /// </summary>
        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            // Chama o OnStartup da classe base
            base.OnStartup(e);
            
            // Define o método de shutdown como nunca fechar automaticamente
            // Isso mantém a aplicação rodando mesmo sem janelas abertas
            this.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
        }
    }
}
