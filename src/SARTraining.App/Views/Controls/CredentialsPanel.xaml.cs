/*
 * User control with one bindable setting, a header text that falls back to "Credentials" when none
 * is given.
 */
using System.Windows;
using System.Windows.Controls;

namespace SARTraining.App.Views.Controls;

public partial class CredentialsPanel : UserControl
{
    public CredentialsPanel() => InitializeComponent();

    public string HeaderText
    {
        get => (string)GetValue(HeaderTextProperty);
        set => SetValue(HeaderTextProperty, value);
    }

    /// <summary>
    /// Registered as a dependency property so markup can bind or style the header.
    /// </summary>
    public static readonly DependencyProperty HeaderTextProperty =
        DependencyProperty.Register(nameof(HeaderText), typeof(string), typeof(CredentialsPanel),
            new PropertyMetadata("Credentials"));
}
