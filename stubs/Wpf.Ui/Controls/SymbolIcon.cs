// Stand-in replacing WPF-UI's SymbolIcon type.
using System.Windows;

namespace Wpf.Ui.Controls;

/// <summary>
/// An icon named by a <see cref="SymbolRegular"/> value. This stand-in has no icon font, so it draws
/// nothing and takes no space; it only keeps the chosen symbol.
/// </summary>
public class SymbolIcon : IconElement
{
    /// <summary>
    /// Identifies the <see cref="Symbol"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty SymbolProperty =
        DependencyProperty.Register(nameof(Symbol), typeof(SymbolRegular), typeof(SymbolIcon),
            new PropertyMetadata(default(SymbolRegular)));

    /// <summary>
    /// The symbol this icon stands for.
    /// </summary>
    public SymbolRegular Symbol
    {
        get => (SymbolRegular)GetValue(SymbolProperty);
        set => SetValue(SymbolProperty, value);
    }
}
