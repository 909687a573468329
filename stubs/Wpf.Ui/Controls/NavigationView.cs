// Stand-in replacing WPF-UI's NavigationView type.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Navigation;
using Wpf.Ui.Abstractions;

namespace Wpf.Ui.Controls;

/// <summary>
/// A left-hand menu of <see cref="NavigationViewItem"/>s (with a footer list at its bottom) beside a
/// content area that shows the current page. Pages come from the
/// <see cref="INavigationViewPageProvider"/> given to <see cref="SetPageProviderService"/>.
/// The visual tree is built in code; this control takes no template.
/// </summary>
public class NavigationView : Control
{
    private readonly Grid _root;
    private readonly Frame _frame;
    private INavigationViewPageProvider? _pageProvider;

    static NavigationView()
    {
        // Own style key, so no theme style can give this control a template that would clash with
        // the code-built tree.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(NavigationView),
            new FrameworkPropertyMetadata(typeof(NavigationView)));
    }

    /// <summary>
    /// Creates the view with empty menus and an empty content area.
    /// </summary>
    public NavigationView()
    {
        var menuList = new ItemsControl { ItemsSource = MenuItems, Focusable = false };
        var footerList = new ItemsControl { ItemsSource = FooterMenuItems, Focusable = false };
        DockPanel.SetDock(footerList, Dock.Bottom);

        var menuScroller = new ScrollViewer
        {
            Content = menuList,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
            Focusable = false,
        };

        // The footer is added first so that it docks at the bottom and the menu fills the rest.
        var pane = new DockPanel { LastChildFill = true, Margin = new Thickness(4) };
        pane.Children.Add(footerList);
        pane.Children.Add(menuScroller);
        Grid.SetColumn(pane, 0);

        _frame = new Frame
        {
            NavigationUIVisibility = NavigationUIVisibility.Hidden,
            Focusable = false,
        };
        Grid.SetColumn(_frame, 1);

        _root = new Grid();
        _root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(240) });
        _root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        _root.Children.Add(pane);
        _root.Children.Add(_frame);
        _root.SetBinding(Panel.BackgroundProperty, new Binding(nameof(Background)) { Source = this });

        AddLogicalChild(_root);
        AddVisualChild(_root);

        AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnItemClick));
    }

    /// <summary>
    /// Raised after <see cref="Navigate"/> has put a page in the content area.
    /// </summary>
    public event TypedEventHandler<NavigationView, NavigatedEventArgs>? Navigated;

    /// <summary>
    /// The main menu entries, normally <see cref="NavigationViewItem"/>s. The menu follows changes to
    /// this collection (clearing and adding items).
    /// </summary>
    public IList MenuItems { get; } = new ObservableCollection<object>();

    /// <summary>
    /// Entries listed at the bottom of the menu pane, normally <see cref="NavigationViewItem"/>s. The
    /// pane follows changes to this collection.
    /// </summary>
    public IList FooterMenuItems { get; } = new ObservableCollection<object>();

    /// <summary>
    /// Sets where <see cref="Navigate"/> gets its pages from.
    /// </summary>
    /// <param name="pageProvider">Gives the page instance for a page type.</param>
    public void SetPageProviderService(INavigationViewPageProvider pageProvider)
    {
        _pageProvider = pageProvider;
    }

    /// <summary>
    /// Asks the page provider for a <paramref name="pageType"/> page, shows it in the content area and
    /// raises <see cref="Navigated"/>.
    /// </summary>
    /// <param name="pageType">The page type to show; nothing happens when no provider is set or it
    /// gives no page.</param>
    public void Navigate(Type pageType)
    {
        ArgumentNullException.ThrowIfNull(pageType);

        var page = _pageProvider?.GetPage(pageType);
        if (page is null)
        {
            return;
        }

        _frame.Navigate(page);
        Navigated?.Invoke(this, new NavigatedEventArgs(page));
    }

    /// <summary>
    /// Navigates for clicks on this view's own items only; clicks inside the shown page also bubble
    /// up here and are ignored.
    /// </summary>
    private void OnItemClick(object sender, RoutedEventArgs e)
    {
        if (e.OriginalSource is NavigationViewItem { TargetPageType: { } pageType } item
            && (MenuItems.Contains(item) || FooterMenuItems.Contains(item)))
        {
            Navigate(pageType);
        }
    }

    /// <inheritdoc />
    protected override int VisualChildrenCount => 1;

    /// <inheritdoc />
    protected override Visual GetVisualChild(int index) =>
        index == 0 ? _root : throw new ArgumentOutOfRangeException(nameof(index));

    /// <inheritdoc />
    protected override IEnumerator LogicalChildren => new object[] { _root }.GetEnumerator();

    /// <inheritdoc />
    protected override Size MeasureOverride(Size constraint)
    {
        _root.Measure(constraint);
        return _root.DesiredSize;
    }

    /// <inheritdoc />
    protected override Size ArrangeOverride(Size arrangeBounds)
    {
        _root.Arrange(new Rect(arrangeBounds));
        return arrangeBounds;
    }
}
