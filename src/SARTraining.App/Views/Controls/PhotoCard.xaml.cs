/*
 * User control with two bindable settings: a header that defaults to "Photo", and a Square flag
 * that defaults to false. How the image is laid out is left to the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace SARTraining.App.Views.Controls;

public partial class PhotoCard : UserControl
{
    public PhotoCard() => InitializeComponent();

    public string HeaderText
    {
        get => (string)GetValue(HeaderTextProperty);
        set => SetValue(HeaderTextProperty, value);
    }

    /// <summary>When true the image is shown square.</summary>
    public bool Square
    {
        get => (bool)GetValue(SquareProperty);
        set => SetValue(SquareProperty, value);
    }

    public static readonly DependencyProperty HeaderTextProperty =
        DependencyProperty.Register(nameof(HeaderText), typeof(string), typeof(PhotoCard), new PropertyMetadata("Photo"));

    /// <summary>
    /// With the false default, the image is not shown square unless a caller sets the flag.
    /// </summary>
    public static readonly DependencyProperty SquareProperty =
        DependencyProperty.Register(nameof(Square), typeof(bool), typeof(PhotoCard), new PropertyMetadata(false));
}
