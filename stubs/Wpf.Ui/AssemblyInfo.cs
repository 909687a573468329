// Stand-in replacing WPF-UI's XAML namespace mapping for its controls.
using System.Windows.Markup;

// Lets XAML write xmlns:ui="http://schemas.lepo.co/wpfui/2022/xaml" for the types in Wpf.Ui.Controls.
[assembly: XmlnsDefinition("http://schemas.lepo.co/wpfui/2022/xaml", "Wpf.Ui.Controls")]
