// Stand-in replacing WPF-UI's NavigatedEventArgs type.
using System.Windows;

namespace Wpf.Ui.Controls;

/// <summary>
/// Data for <see cref="NavigationView.Navigated"/>: the page that is now shown.
/// </summary>
public class NavigatedEventArgs : RoutedEventArgs
{
    /// <summary>
    /// Creates the event data for a navigation that showed <paramref name="page"/>.
    /// </summary>
    /// <param name="page">The page now shown.</param>
    public NavigatedEventArgs(object page)
    {
        Page = page;
    }

    /// <summary>
    /// The page instance now shown in the navigation view's content area.
    /// </summary>
    public object Page { get; }
}
