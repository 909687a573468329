// Stand-in replacing WPF-UI's FluentWindow type.
using System.Windows;

namespace Wpf.Ui.Controls;

/// <summary>
/// A plain <see cref="Window"/>; it adds no behaviour and exists so XAML and code can use it as a base type.
/// </summary>
public class FluentWindow : Window
{
}
