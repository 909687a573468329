/*
 * User control that exposes a header, defaulting to "Photos", and a caption, defaulting to empty,
 * as dependency properties for its markup to bind.
 */
using System.Windows;
using System.Windows.Controls;

namespace SARTraining.App.Views.Controls;

public partial class PhotoGalleryPanel : UserControl
{
    public PhotoGalleryPanel() => InitializeComponent();

    public string HeaderText
    {
        get => (string)GetValue(HeaderTextProperty);
        set => SetValue(HeaderTextProperty, value);
    }

    /// <summary>Optional caption.</summary>
    public string Caption
    {
        get => (string)GetValue(CaptionProperty);
        set => SetValue(CaptionProperty, value);
    }

    public static readonly DependencyProperty HeaderTextProperty =
        DependencyProperty.Register(nameof(HeaderText), typeof(string), typeof(PhotoGalleryPanel),
            new PropertyMetadata("Photos"));

    /// <summary>
    /// The empty default means an unset caption reads as an empty string rather than null.
    /// </summary>
    public static readonly DependencyProperty CaptionProperty =
        DependencyProperty.Register(nameof(Caption), typeof(string), typeof(PhotoGalleryPanel),
            new PropertyMetadata(string.Empty));
}
