using System.Windows;

namespace MelveRex;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : Window
{
    /// <summary>
    /// Never shown to the user; it exists only so its Dispatcher can marshal work onto the UI
    /// thread.
    /// </summary>
    public MainWindow()
    {
        InitializeComponent();
    }
}
