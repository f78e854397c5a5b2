/*
 * Shows a confirmation dialog whose title, message, button captions and icon are set by the
 * four-argument constructor. Sizing and bringing to front wait for the Loaded event, when the
 * message can be measured with its resolved font and DPI. Either button records Result, sets
 * DialogResult and closes. Holding the left mouse button lets the user drag the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using MelveRex.ObjetosDeValor.Enums;

namespace MelveRex.Windows
{
    public partial class ConfirmationWindow
    {
        /// <summary>
        /// Set only by the two button handlers: Yes from the confirm button, Cancel from the cancel
        /// button.
        /// </summary>
        public ConfirmationResult Result { get; private set; }

        public ConfirmationWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Calls the parameterless constructor first so the XAML controls exist before their text,
        /// captions and icon are set; the last two steps only subscribe to Loaded.
        /// </summary>
        public ConfirmationWindow(string titulo, string mensagem, ConfirmationButtons buttons, ConfirmationIcon icon) 
            : this()
        {
            txtTitulo.Text = titulo;
            txtMensagem.Text = mensagem;
            ConfigurarBotoes(buttons);
            ConfigurarIcone(icon);
            AjustarAlturaParaTexto();
            CentralizarJanela();
        }

        /// <summary>
        /// Height is recalculated from the rendered message text at the window's DPI, wrapped at
        /// txtMensagem's MaxWidth.
        /// </summary>
        private void AjustarAlturaParaTexto()
        {
            Loaded += (s, e) =>
            {
                var formattedText = new FormattedText(
                    txtMensagem.Text,
                    System.Globalization.CultureInfo.CurrentCulture,
                    System.Windows.FlowDirection.LeftToRight,
                    new Typeface(txtMensagem.FontFamily, txtMensagem.FontStyle, txtMensagem.FontWeight, txtMensagem.FontStretch),
                    txtMensagem.FontSize,
                    Brushes.Black,
                    VisualTreeHelper.GetDpi(this).PixelsPerDip)
                {
                    MaxTextWidth = txtMensagem.MaxWidth
                };

                // Fixed parts add up to 60 + 68 + 25 = 153, and the message area is at least 80.
                // E.g. a text height of 40 gives 153 + 80 = 233; a height of 500 gives 653, which
                // is capped at 600.
                var textHeight = formattedText.Height;
                var altBarraTitulo = 60;
                var altMensagem = Math.Max(80, textHeight);
                var altBotoes = 68; 
                var altBordas = 25;

                var altTotal = altBarraTitulo + altMensagem + altBotoes + altBordas;
                if (altTotal < 200) altTotal = 200;
                if (altTotal > 600) altTotal = 600;

                Height = altTotal;
            }; 
        }

        private void CentralizarJanela()
        {
            // Uses Owner as it is when the constructor runs: CenterOwner if one is already set,
            // otherwise CenterScreen.
            WindowStartupLocation = Owner != null ? System.Windows.WindowStartupLocation.CenterOwner : System.Windows.WindowStartupLocation.CenterScreen;
            // Topmost puts the window above others when it appears; Loaded turns it off again so
            // it does not stay above other windows, then activates and focuses it.
            Topmost = true;
            
            Loaded += (s, e) =>
            {
                Topmost = false;
                Activate();
                Focus();
            };
        }

        private void ConfigurarBotoes(ConfirmationButtons buttons)
        {
            // Only the captions change per case; any unlisted value gets the CONFIRMAR and
            // CANCELAR pair.
            switch (buttons)
            {
                case ConfirmationButtons.YesNo:
                    btnCancelar.Content = "NÃO";
                    btnConfirmar.Content = "SIM";
                    break;
                case ConfirmationButtons.OkCancel:
                    btnCancelar.Content = "CANCELAR";
                    btnConfirmar.Content = "OK";
                    break;
                case ConfirmationButtons.DeleteCancel:
                    btnCancelar.Content = "CANCELAR";
                    btnConfirmar.Content = "EXCLUIR";
                    // Same colour as the Error icon's fill, marking the confirm button of a
                    // delete.
                    btnConfirmar.Background = new SolidColorBrush(Color.FromRgb(231, 76, 60));
                    break;
                case ConfirmationButtons.SaveCancel:
                    btnCancelar.Content = "CANCELAR";
                    btnConfirmar.Content = "SALVAR";
                    break;
                case ConfirmationButtons.ConfirmCancel:
                default:
                    btnCancelar.Content = "CANCELAR";
                    btnConfirmar.Content = "CONFIRMAR";
                    break;
            }
        }

        private void ConfigurarIcone(ConfirmationIcon icon)
        {
            // Each case sets a fill colour and path geometry for pathIcon; Question and Info share
            // the same fill colour.
            switch (icon)
            {
                case ConfirmationIcon.Question:
                    pathIcon.Fill = new SolidColorBrush(Color.FromRgb(52, 152, 219));
                    pathIcon.Data = Geometry.Parse("M12,2A10,10 0 0,1 22,12A10,10 0 0,1 12,22A10,10 0 0,1 2,12A10,10 0 0,1 12,2M12,4A8,8 0 0,0 4,12A8,8 0 0,0 12,20A8,8 0 0,0 20,12A8,8 0 0,0 12,4M12,6A1.5,1.5 0 0,1 13.5,7.5A1.5,1.5 0 0,1 12,9A1.5,1.5 0 0,1 10.5,7.5A1.5,1.5 0 0,1 12,6M12,17A1,1 0 0,1 11,16V10A1,1 0 0,1 12,9A1,1 0 0,1 13,10V16A1,1 0 0,1 12,17Z");
                    break;
                case ConfirmationIcon.Warning:
                    pathIcon.Fill = new SolidColorBrush(Color.FromRgb(243, 156, 18));
                    pathIcon.Data = Geometry.Parse("M13,14H11V10H13M13,18H11V16H13M1,21H23L12,2L1,21Z");
                    break;
                case ConfirmationIcon.Error:
                    pathIcon.Fill = new SolidColorBrush(Color.FromRgb(231, 76, 60));
                    pathIcon.Data = Geometry.Parse("M12,2A10,10 0 0,1 22,12A10,10 0 0,1 12,22A10,10 0 0,1 2,12A10,10 0 0,1 12,2M12,4A8,8 0 0,0 4,12A8,8 0 0,0 12,20A8,8 0 0,0 20,12A8,8 0 0,0 12,4M14.5,9L13,7.5L12,8.5L11,7.5L9.5,9L10.5,10L9.5,11L11,12.5L12,11.5L13,12.5L14.5,11L13.5,10L14.5,9Z");
                    break;
                case ConfirmationIcon.Success:
                    pathIcon.Fill = new SolidColorBrush(Color.FromRgb(39, 174, 96));
                    pathIcon.Data = Geometry.Parse("M12,2A10,10 0 0,1 22,12A10,10 0 0,1 12,22A10,10 0 0,1 2,12A10,10 0 0,1 12,2M12,4A8,8 0 0,0 4,12A8,8 0 0,0 12,20A8,8 0 0,0 20,12A8,8 0 0,0 12,4M11,16.5L6.5,12L7.91,10.59L11,13.67L16.59,8.09L18,9.5L11,16.5Z");
                    break;
                case ConfirmationIcon.Info:
                    pathIcon.Fill = new SolidColorBrush(Color.FromRgb(52, 152, 219));
                    pathIcon.Data = Geometry.Parse("M13,9H11V7H13M13,17H11V11H13M12,2A10,10 0 0,1 22,12A10,10 0 0,1 12,22A10,10 0 0,1 2,12A10,10 0 0,1 12,2Z");
                    break;
                // None and any unlisted value hide the icon; Collapsed also frees its layout
                // space.
                case ConfirmationIcon.None:
                default:
                    pathIcon.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        private void BtnConfirmar_Click(object sender, RoutedEventArgs e)
        {
            Result = ConfirmationResult.Yes;
            // Setting DialogResult closes a window shown with ShowDialog and becomes its return
            // value; WPF throws if the window was opened with Show instead.
            DialogResult = true;
            Close();
        }

        private void BtnCancelar_Click(object sender, RoutedEventArgs e)
        {
            Result = ConfirmationResult.Cancel;
            DialogResult = false;
            Close();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // DragMove throws unless the left button is down, hence the check before starting the
            // drag.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
    }
}
