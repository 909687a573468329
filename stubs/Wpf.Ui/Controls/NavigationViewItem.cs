// Stand-in replacing WPF-UI's NavigationViewItem type.
using System.Windows;
using System.Windows.Controls;

namespace Wpf.Ui.Controls;

/// <summary>
/// A clickable entry of a <see cref="NavigationView"/>'s <see cref="NavigationView.MenuItems"/> or
/// <see cref="NavigationView.FooterMenuItems"/>. Clicking it makes the view navigate to
/// <see cref="TargetPageType"/>. It shows <see cref="Icon"/> to the left of its content.
/// </summary>
public class NavigationViewItem : Button
{
    /// <summary>
    /// Identifies the <see cref="TargetPageType"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty TargetPageTypeProperty =
        DependencyProperty.Register(nameof(TargetPageType), typeof(Type), typeof(NavigationViewItem),
            new PropertyMetadata(null));

    /// <summary>
    /// Identifies the <see cref="Icon"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IconProperty =
        DependencyProperty.Register(nameof(Icon), typeof(IconElement), typeof(NavigationViewItem),
            new PropertyMetadata(null));

    static NavigationViewItem()
    {
        // Own style key, so the Button theme style (and its template) does not apply; the default
        // template below is used unless a style sets another one.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(NavigationViewItem),
            new FrameworkPropertyMetadata(typeof(NavigationViewItem)));
        TemplateProperty.OverrideMetadata(typeof(NavigationViewItem),
            new FrameworkPropertyMetadata(CreateDefaultTemplate()));
        // A transparent background makes the whole row clickable, not only its text.
        BackgroundProperty.OverrideMetadata(typeof(NavigationViewItem),
            new FrameworkPropertyMetadata(System.Windows.Media.Brushes.Transparent));
        PaddingProperty.OverrideMetadata(typeof(NavigationViewItem),
            new FrameworkPropertyMetadata(new Thickness(8, 6, 8, 6)));
        HorizontalContentAlignmentProperty.OverrideMetadata(typeof(NavigationViewItem),
            new FrameworkPropertyMetadata(HorizontalAlignment.Left));
        VerticalContentAlignmentProperty.OverrideMetadata(typeof(NavigationViewItem),
            new FrameworkPropertyMetadata(VerticalAlignment.Center));
    }

    /// <summary>
    /// The page type the owning <see cref="NavigationView"/> navigates to when this item is clicked;
    /// <see langword="null"/> makes the item do nothing.
    /// </summary>
    public Type? TargetPageType
    {
        get => (Type?)GetValue(TargetPageTypeProperty);
        set => SetValue(TargetPageTypeProperty, value);
    }

    /// <summary>
    /// The icon shown before the item's content, or <see langword="null"/> for none.
    /// </summary>
    public IconElement? Icon
    {
        get => (IconElement?)GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    /// <summary>
    /// Border holding a row of the icon and the content.
    /// </summary>
    private static ControlTemplate CreateDefaultTemplate()
    {
        var border = new FrameworkElementFactory(typeof(Border));
        border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
        border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
        border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
        border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));

        var row = new FrameworkElementFactory(typeof(DockPanel));
        row.SetValue(DockPanel.LastChildFillProperty, true);

        var icon = new FrameworkElementFactory(typeof(ContentPresenter));
        icon.SetValue(DockPanel.DockProperty, Dock.Left);
        icon.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
        icon.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 8, 0));
        icon.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(IconProperty));

        var content = new FrameworkElementFactory(typeof(ContentPresenter));
        content.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(ContentProperty));
        content.SetValue(ContentPresenter.ContentTemplateProperty, new TemplateBindingExtension(ContentTemplateProperty));
        content.SetValue(FrameworkElement.HorizontalAlignmentProperty, new TemplateBindingExtension(HorizontalContentAlignmentProperty));
        content.SetValue(FrameworkElement.VerticalAlignmentProperty, new TemplateBindingExtension(VerticalContentAlignmentProperty));
        content.SetValue(UIElement.SnapsToDevicePixelsProperty, true);

        row.AppendChild(icon);
        row.AppendChild(content);
        border.AppendChild(row);

        return new ControlTemplate(typeof(NavigationViewItem)) { VisualTree = border };
    }
}
