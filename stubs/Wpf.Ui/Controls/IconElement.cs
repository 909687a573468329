// Stand-in replacing WPF-UI's IconElement type.
using System.Windows;

namespace Wpf.Ui.Controls;

/// <summary>
/// Base type for icons, such as the one set on <see cref="NavigationViewItem.Icon"/>.
/// </summary>
public abstract class IconElement : FrameworkElement
{
}
