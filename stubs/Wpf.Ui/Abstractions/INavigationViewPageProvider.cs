// Stand-in replacing WPF-UI's INavigationViewPageProvider interface.
namespace Wpf.Ui.Abstractions;

/// <summary>
/// Creates or looks up the page instance that a <see cref="Controls.NavigationView"/> shows for a page type.
/// </summary>
public interface INavigationViewPageProvider
{
    /// <summary>
    /// Returns the page to show for <paramref name="pageType"/>, or <see langword="null"/> when there is none.
    /// </summary>
    /// <param name="pageType">The page type being navigated to.</param>
    object? GetPage(Type pageType);
}
