/*
 * Placeholder card that exposes an icon, header, subtext, phase label and a bullet source as
 * dependency properties for its markup to bind. It has no logic beyond registering those
 * properties with their defaults.
 */
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;

namespace SARTraining.App.Views.Controls;

public partial class ModulePlaceholder : UserControl
{
    public ModulePlaceholder() => InitializeComponent();

    public SymbolRegular Symbol
    {
        get => (SymbolRegular)GetValue(SymbolProperty);
        set => SetValue(SymbolProperty, value);
    }

    public string HeaderText
    {
        get => (string)GetValue(HeaderTextProperty);
        set => SetValue(HeaderTextProperty, value);
    }

    public string SubText
    {
        get => (string)GetValue(SubTextProperty);
        set => SetValue(SubTextProperty, value);
    }

    public string PhaseText
    {
        get => (string)GetValue(PhaseTextProperty);
        set => SetValue(PhaseTextProperty, value);
    }

    /// <summary>
    /// Typed as object, so any value is accepted without a check here; how it is displayed is
    /// decided by the markup.
    /// </summary>
    public object? Bullets
    {
        get => GetValue(BulletsProperty);
        set => SetValue(BulletsProperty, value);
    }

    /// <summary>
    /// Falls back to a question-mark icon when no symbol is set.
    /// </summary>
    public static readonly DependencyProperty SymbolProperty =
        DependencyProperty.Register(nameof(Symbol), typeof(SymbolRegular), typeof(ModulePlaceholder),
            new PropertyMetadata(SymbolRegular.QuestionCircle24));

    public static readonly DependencyProperty HeaderTextProperty =
        DependencyProperty.Register(nameof(HeaderText), typeof(string), typeof(ModulePlaceholder), new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty SubTextProperty =
        DependencyProperty.Register(nameof(SubText), typeof(string), typeof(ModulePlaceholder), new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty PhaseTextProperty =
        DependencyProperty.Register(nameof(PhaseText), typeof(string), typeof(ModulePlaceholder), new PropertyMetadata(string.Empty));

    /// <summary>
    /// This registration is given no metadata, so its default is null, whereas the three string
    /// properties default to empty.
    /// </summary>
    public static readonly DependencyProperty BulletsProperty =
        DependencyProperty.Register(nameof(Bullets), typeof(object), typeof(ModulePlaceholder));
}
