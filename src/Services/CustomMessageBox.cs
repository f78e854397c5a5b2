using System.Windows;
using System.Windows.Forms;
using MelveRex.ObjetosDeValor.Enums;
using MelveRex.Windows;

namespace MelveRex.Services
{
    /// <summary>
    /// Classe que substitui MessageBox por ConfirmationWindow
    /// Para mudanças futuras, altere apenas este arquivo
    /// </summary>
    public static class CustomMessageBox
    {
        /// <summary>
        /// Substitui: MessageBox.Show(text)
        /// </summary>
        public static DialogResult Show(string text)
        {
            // Passes an empty caption and no icon, so the dialog shows a single OK button and the
            // result is always DialogResult.OK.
            return Show(text, "", MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        /// <summary>
        /// Substitui: MessageBox.Show(text, caption)
        /// </summary>
        public static DialogResult Show(string text, string caption)
        {
            return Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        /// <summary>
        /// Substitui: MessageBox.Show(text, caption, buttons)
        /// </summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            return Show(text, caption, buttons, MessageBoxIcon.None);
        }

        /// <summary>
        /// Substitui: MessageBox.Show(text, caption, buttons, icon)
        /// Este é o método PRINCIPAL que faz o trabalho
        /// </summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // Converte os botões do MessageBox para nosso enum
            var customButtons = ConvertToCustomButtons(buttons);
            // ConfirmationWindow has no three-button or Retry/Abort layout, so both conversions
            // are lossy; the original buttons are kept and passed to ConvertToDialogResult so the
            // caller still gets a DialogResult that matches what it asked for.
            var customIcon = ConvertToCustomIcon(icon);

            // Cria nossa ConfirmationWindow
            var confirmationWindow = new ConfirmationWindow(caption, text, customButtons, customIcon);

            // Define o Owner se possível (para manter comportamento modal como MessageBox)
            if (System.Windows.Application.Current.MainWindow != null &&
                System.Windows.Application.Current.MainWindow.IsLoaded)
            {
                // Only an already loaded main window can be the owner; when there is none, or it
                // is not loaded yet, the dialog opens without an owner and the remaining lines
                // behave the same.
                confirmationWindow.Owner = System.Windows.Application.Current.MainWindow;
            }

            // Mostra o diálogo e retorna resultado convertido
            confirmationWindow.ShowDialog();
            // ShowDialog's own return value is ignored here; the answer is read from
            // confirmationWindow.Result.
            return ConvertToDialogResult(confirmationWindow.Result, buttons);
        }

        /// <summary>
        /// Versão com owner específico
        /// </summary>
        public static DialogResult Show(System.Windows.Window owner, string text, string caption,
                                      MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // Unlike the overload without an owner, this one does not check the owner, so the
            // caller must pass a window that can own a dialog.
            var customButtons = ConvertToCustomButtons(buttons);
            var customIcon = ConvertToCustomIcon(icon);

            var confirmationWindow = new ConfirmationWindow(caption, text, customButtons, customIcon)
            {
                Owner = owner
            };

            confirmationWindow.ShowDialog();
            return ConvertToDialogResult(confirmationWindow.Result, buttons);
        }

        /// <summary>
        /// Converte os botões do Windows Forms para nosso enum
        /// </summary>
        private static ConfirmationButtons ConvertToCustomButtons(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OK:
                    return ConfirmationButtons.OkOnly;

                case MessageBoxButtons.OKCancel:
                    return ConfirmationButtons.OkCancel;

                case MessageBoxButtons.YesNo:
                    return ConfirmationButtons.YesNo;

                case MessageBoxButtons.YesNoCancel:
                    // A YesNoCancel caller can never receive Cancel: closing or cancelling comes
                    // back as No, as set in ConvertToDialogResult.
                    return ConfirmationButtons.YesNo; // Nossa janela não tem 3 botões, usa Yes/No

                case MessageBoxButtons.RetryCancel:
                    // A RetryCancel caller never receives Retry; the OK button comes back as
                    // DialogResult.OK.
                    return ConfirmationButtons.OkCancel; // Mapeia para Ok/Cancel

                case MessageBoxButtons.AbortRetryIgnore:
                    // An AbortRetryIgnore caller only ever receives OK or Cancel, never Abort,
                    // Retry or Ignore.
                    return ConfirmationButtons.OkCancel; // Mapeia para Ok/Cancel

                default:
                    // Any value not listed falls back to OK/Cancel, so the dialog still has a way
                    // to decline.
                    return ConfirmationButtons.OkCancel;
            }
        }

        /// <summary>
        /// Converte os ícones do Windows Forms para nosso enum
        /// </summary>
        private static ConfirmationIcon ConvertToCustomIcon(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.None:
                    return ConfirmationIcon.None;

                // Hand, Stop and Error share one numeric value in the enum, so this single case
                // covers all three.
                case MessageBoxIcon.Hand: // Error, Stop, Hand
                    return ConfirmationIcon.Error;

                case MessageBoxIcon.Question:
                    return ConfirmationIcon.Question;

                // Exclamation and Warning share one value.
                case MessageBoxIcon.Exclamation: // Warning, Exclamation
                    return ConfirmationIcon.Warning;

                // Asterisk and Information share one value.
                case MessageBoxIcon.Asterisk: // Information, Asterisk
                    return ConfirmationIcon.Info;

                default:
                    return ConfirmationIcon.None;
            }
        }

        /// <summary>
        /// Converte o resultado da nossa janela para DialogResult
        /// </summary>
        private static DialogResult ConvertToDialogResult(ConfirmationResult result, MessageBoxButtons originalButtons)
        {
            switch (result)
            {
                // Yes is the positive answer for every button set; here it becomes OK, except for
                // YesNo and YesNoCancel, which get Yes.
                case ConfirmationResult.Yes:
                    // Dependendo dos botões originais, retorna o equivalente
                    switch (originalButtons)
                    {
                        case MessageBoxButtons.OK:
                        case MessageBoxButtons.OKCancel:
                            return DialogResult.OK;
                        case MessageBoxButtons.YesNoCancel:
                        case MessageBoxButtons.YesNo:
                            return DialogResult.Yes;
                        case MessageBoxButtons.RetryCancel:
                            return DialogResult.OK;
                        case MessageBoxButtons.AbortRetryIgnore:
                            return DialogResult.OK;
                        default:
                            return DialogResult.OK;
                    }

                case ConfirmationResult.Cancel:
                case ConfirmationResult.No:
                    // Dependendo dos botões originais, retorna o equivalente
                    switch (originalButtons)
                    {
                        case MessageBoxButtons.OK:
                            // With only an OK button, declining or closing still gives OK, so
                            // callers of the single-button overloads always see OK.
                            return DialogResult.OK; // Para OK, retorna OK mesmo em "cancel"
                        case MessageBoxButtons.OKCancel:
                            return DialogResult.Cancel;
                        case MessageBoxButtons.YesNoCancel:
                        case MessageBoxButtons.YesNo:
                            return DialogResult.No;
                        case MessageBoxButtons.RetryCancel:
                            return DialogResult.Cancel;
                        case MessageBoxButtons.AbortRetryIgnore:
                            return DialogResult.Cancel;
                        default:
                            return DialogResult.Cancel;
                    }

                default:
                    // A Result outside Yes, No and Cancel is treated as a refusal.
                    return DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Classe para uso direto da ConfirmationWindow
        /// </summary>
        private static class Custom
        {
            /// <summary>
            /// Método simples para confirmação Sim/Não
            /// </summary>
            public static bool Show(string mensagem)
            {
                // These overloads return true only when ShowDialog returns true; false and null
                // both give false.
                return Show("Confirmação", mensagem, ConfirmationButtons.YesNo, ConfirmationIcon.Question);
            }

            /// <summary>
            /// Método com título personalizado
            /// </summary>
            public static bool Show(string titulo, string mensagem)
            {
                return Show(titulo, mensagem, ConfirmationButtons.YesNo, ConfirmationIcon.Question);
            }

            /// <summary>
            /// Método com título e tipo de botões
            /// </summary>
            public static bool Show(string titulo, string mensagem, ConfirmationButtons buttons)
            {
                return Show(titulo, mensagem, buttons, ConfirmationIcon.Question);
            }

            /// <summary>
            /// Método completo com todos os parâmetros
            /// </summary>
            public static bool Show(string titulo, string mensagem, ConfirmationButtons buttons, ConfirmationIcon icon)
            {
                var confirmationWindow = new ConfirmationWindow(titulo, mensagem, buttons, icon);

                if (System.Windows.Application.Current.MainWindow != null &&
                    System.Windows.Application.Current.MainWindow.IsLoaded)
                {
                    confirmationWindow.Owner = System.Windows.Application.Current.MainWindow;
                }

                // A null from ShowDialog counts as declined.
                return confirmationWindow.ShowDialog() ?? false;
            }

            /// <summary>
            /// Método com owner específico
            /// </summary>
            public static bool Show(System.Windows.Window owner, string titulo, string mensagem,
                                  ConfirmationButtons buttons, ConfirmationIcon icon)
            {
                var confirmationWindow = new ConfirmationWindow(titulo, mensagem, buttons, icon)
                {
                    Owner = owner
                };

                return confirmationWindow.ShowDialog() ?? false;
            }
        }

        /// <summary>
        /// Métodos de conveniência para uso comum
        /// </summary>
        public static class Quick
        {
            /// <summary>
            /// Pergunta Sim/Não simples
            /// </summary>
            public static bool Question(string mensagem)
            {
                // All Quick helpers go through Custom.Show, so they use the main window as owner
                // only when it is loaded.
                return Custom.Show("Pergunta", mensagem, ConfirmationButtons.YesNo, ConfirmationIcon.Question);
            }

            /// <summary>
            /// Aviso com Ok/Cancelar
            /// </summary>
            public static bool Warning(string mensagem)
            {
                return Custom.Show("Atenção", mensagem, ConfirmationButtons.OkCancel, ConfirmationIcon.Warning);
            }

            /// <summary>
            /// Confirmação de exclusão
            /// </summary>
            public static bool Delete(string mensagem)
            {
                return Custom.Show("Confirmar Exclusão", mensagem, ConfirmationButtons.DeleteCancel, ConfirmationIcon.Warning);
            }

            /// <summary>
            /// Confirmação de salvamento
            /// </summary>
            public static bool Save(string mensagem)
            {
                return Custom.Show("Salvar", mensagem, ConfirmationButtons.SaveCancel, ConfirmationIcon.Question);
            }

            /// <summary>
            /// Informação simples
            /// </summary>
            public static void Info(string mensagem)
            {
                // The result is dropped, so Info, Error and Success show OK/Cancel buttons, but
                // either choice has the same effect for the caller.
                Custom.Show("Informação", mensagem, ConfirmationButtons.OkCancel, ConfirmationIcon.Info);
            }

            /// <summary>
            /// Mensagem de erro
            /// </summary>
            public static void Error(string mensagem)
            {
                Custom.Show("Erro", mensagem, ConfirmationButtons.OkCancel, ConfirmationIcon.Error);
            }

            /// <summary>
            /// Mensagem de sucesso
            /// </summary>
            public static void Success(string mensagem)
            {
                Custom.Show("Sucesso", mensagem, ConfirmationButtons.OkCancel, ConfirmationIcon.Success);
            }
        }
    }
}
