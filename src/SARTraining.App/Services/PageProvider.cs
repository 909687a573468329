using Microsoft.Extensions.DependencyInjection;
using Wpf.Ui.Abstractions;

namespace SARTraining.App.Services;

/// <summary>
/// Hands the main window's NavigationView its pages from the service provider; pages are
/// registered as transient, so each navigation gets a new page with a new view model.
/// </summary>
public class PageProvider : INavigationViewPageProvider
{
    private readonly IServiceProvider _services;

    public PageProvider(IServiceProvider services) => _services = services;

    public object? GetPage(Type pageType) => _services.GetService(pageType);
}
