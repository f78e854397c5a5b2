/*
 * Lets the user map each print type to one installed printer, kept through ConfiguracaoService.
 * The constructor binds the grid to an observable list, then loads the type combo, the printer
 * combo and the saved map. Save and remove edit the in-memory dictionary, persist all of it, then
 * reload it from the service and rebuild the grid rows; results and errors are shown through
 * ShowNotification.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Media;
using MelveRex.Extensions;
using MelveRex.ObjetosDeValor.Enums;
using MelveRex.Services;

namespace MelveRex.Windows;

public partial class ConfigWindow
{
    /// <summary>
    /// Print type to printer name; the type is the key, so each type has at most one printer and
    /// saving a type again replaces it.
    /// </summary>
    private Dictionary<TipoImpressao, string> _configuracoes;
    /// <summary>
    /// One instance for the window's life; refilling it updates the grid without rebinding.
    /// </summary>
    private readonly ObservableCollection<ConfiguracaoItem> _configuracoesLista;

    public ConfigWindow()
    {
        InitializeComponent();
        
        _configuracoesLista = new ObservableCollection<ConfiguracaoItem>();
        
        // Bound before CarregarDados so rows added during loading reach the grid through change
        // notifications.
        dgvConfiguracoes.ItemsSource = _configuracoesLista;
        CarregarDados();
    }

    private void CarregarDados()
    {
        CarregarTiposImpressao();
        CarregarImpressoras();
        CarregarConfiguracoes();
        var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString();
        Title = $"Plugin Impressora - Configuração - v{version}";
    }

    private void CarregarTiposImpressao()
    {
        cmbTipoImpressao.Items.Clear();
        foreach (TipoImpressao tipo in Enum.GetValues(typeof(TipoImpressao)))
        {
            cmbTipoImpressao.Items.Add(new TipoImpressaoItem
            {
                Text = tipo.GetDescription(),
                Value = tipo
            });
        }
        cmbTipoImpressao.DisplayMemberPath = "Text";
        cmbTipoImpressao.SelectedValuePath = "Value";
    }

    private void CarregarImpressoras()
    {
        cmbImpressora.Items.Clear();
        foreach (string impressora in PrinterSettings.InstalledPrinters)
        {
            // Names are listed upper-cased, so the saved printer name is that form, e.g. Office
            // Laser is saved as OFFICE LASER.
            cmbImpressora.Items.Add(impressora.ToUpper());
        }
    }

    private void CarregarConfiguracoes()
    {
        // Replaces the dictionary with what the service returns and rebuilds the rows in its
        // enumeration order.
        _configuracoes = ConfiguracaoService.CarregarConfiguracoes();
        _configuracoesLista.Clear();
        
        foreach (var config in _configuracoes)
        {
            _configuracoesLista.Add(new ConfiguracaoItem
            {
                TipoImpressao = config.Key,
                TipoImpressaoTexto = config.Key.GetDescription(),
                NomeImpressora = config.Value
            });
        }
    }

    private void BtnSalvar_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // Both combos need a selection; otherwise it warns and saves nothing.
            if (cmbTipoImpressao.SelectedItem == null)
            {
                ShowNotification("Selecione um tipo de impressão", false);
                return;
            }

            if (cmbImpressora.SelectedItem == null)
            {
                ShowNotification("Selecione uma impressora", false);
                return;
            }

            // The cast holds because this combo is filled only with TipoImpressaoItem objects.
            var tipoImpressao = ((TipoImpressaoItem)cmbTipoImpressao.SelectedItem).Value;
            var nomeImpressora = cmbImpressora.SelectedItem.ToString();

            // Adds a new type or overwrites an existing type's printer; the whole dictionary is
            // then written.
            _configuracoes[tipoImpressao] = nomeImpressora;
            ConfiguracaoService.SalvarConfiguracoes(_configuracoes);

            CarregarConfiguracoes();
            LimparCampos();

            lblStatus.Text = "Configuração salva com sucesso!";
            ShowNotification("Configuração salva com sucesso!", true);
        }
        catch (Exception ex)
        {
            lblStatus.Text = $"Erro: {ex.Message}";
            ShowNotification($"Erro ao salvar: {ex.Message}", false);
        }
    }

    private void BtnCancelar_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void BtnRemover_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // The row comes from the clicked button's Tag, so each remove button must carry its
            // ConfiguracaoItem; a missing or other Tag only warns.
            var button = sender as System.Windows.Controls.Button;
            var item = button?.Tag as ConfiguracaoItem;

            if (item == null)
            {
                ShowNotification("Selecione uma configuração para remover", false);
                return;
            }
            var result = CustomMessageBox.Show(
                "Esta ação não pode ser desfeita. anTem certeza que deseja remover esta configuração?",
                "Remover Configuração",
                System.Windows.Forms.MessageBoxButtons.YesNo,
                System.Windows.Forms.MessageBoxIcon.Question);

            // Any answer but Yes returns before anything is removed or saved.
            if (result != System.Windows.Forms.DialogResult.Yes) return;
            // Removing a type no longer present does nothing, yet the dictionary is still saved
            // and reloaded.
            _configuracoes.Remove(item.TipoImpressao);
            ConfiguracaoService.SalvarConfiguracoes(_configuracoes);

            CarregarConfiguracoes();
            lblStatus.Text = "Configuração removida com sucesso!";
            ShowNotification("Configuração removida com sucesso!", true);
        }
        catch (Exception ex)
        {
            lblStatus.Text = $"Erro: {ex.Message}";
            ShowNotification($"Erro ao remover: {ex.Message}", false);
        }
    }

    /// <summary>
    /// Index -1 clears both selections, so the next save needs both chosen again.
    /// </summary>
    private void LimparCampos()
    {
        cmbTipoImpressao.SelectedIndex = -1;
        cmbImpressora.SelectedIndex = -1;
    }

    /// <summary>
    /// Sets the status text, fades the label from opacity 0 to 1 over 0.3 seconds with a new
    /// storyboard on each call, and colours the icon green on success, red otherwise.
    /// </summary>
    private void ShowNotification(string message, bool isSuccess = false)
    {
        lblStatus.Text = message;
        
        var storyboard = new System.Windows.Media.Animation.Storyboard();
        var animation = new System.Windows.Media.Animation.DoubleAnimation
        {
            From = 0,
            To = 1,
            Duration = new Duration(TimeSpan.FromSeconds(0.3))
        };
        System.Windows.Media.Animation.Storyboard.SetTarget(animation, lblStatus);
        System.Windows.Media.Animation.Storyboard.SetTargetProperty(animation, new PropertyPath("Opacity"));
        storyboard.Children.Add(animation);
        storyboard.Begin();

        lblIcone.Fill = isSuccess
            ? new SolidColorBrush(Colors.Green)
            : new SolidColorBrush(Colors.Red);
    }
}

/// <summary>
/// DisplayMemberPath and SelectedValuePath name these properties as strings, so renaming them
/// breaks the combo's display and value.
/// </summary>
public class TipoImpressaoItem
{
    public string Text { get; set; }
    public TipoImpressao Value { get; set; }
}

/// <summary>
/// Each setter raises PropertyChanged with its property's name, even when the value is unchanged.
/// </summary>
public class ConfiguracaoItem : System.ComponentModel.INotifyPropertyChanged
{
    private TipoImpressao _tipoImpressao;
    private string _tipoImpressaoTexto;
    private string _nomeImpressora;

    public TipoImpressao TipoImpressao
    {
        get => _tipoImpressao;
        set
        {
            _tipoImpressao = value;
            OnPropertyChanged(nameof(TipoImpressao));
        }
    }

    public string TipoImpressaoTexto
    {
        get => _tipoImpressaoTexto;
        set
        {
            _tipoImpressaoTexto = value;
            OnPropertyChanged(nameof(TipoImpressaoTexto));
        }
    }

    public string NomeImpressora
    {
        get => _nomeImpressora;
        set
        {
            _nomeImpressora = value;
            OnPropertyChanged(nameof(NomeImpressora));
        }
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }
}
