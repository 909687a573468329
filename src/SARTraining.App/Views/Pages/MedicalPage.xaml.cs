using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using SARTraining.App.ViewModels;

namespace SARTraining.App.Views.Pages;

public partial class MedicalPage : Page
{
    /// <summary>
    /// The supplied view model becomes the binding source for this page's XAML. A passphrase box
    /// is emptied when the view model clears its property after using it.
    /// </summary>
    public MedicalPage(MedicalViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
        viewModel.PropertyChanged += (_, e) =>
        {
            foreach (var box in new[] { SetupBox, SetupConfirmBox, UnlockBox, NewBox, NewConfirmBox })
                if (Equals(box.Tag, e.PropertyName) && box.Password.Length > 0 && Property(box).GetValue(viewModel) is "")
                    box.Clear();
        };
    }

    private static PropertyInfo Property(PasswordBox box) => typeof(MedicalViewModel).GetProperty((string)box.Tag)!;

    /// <summary>
    /// PasswordBox.Password cannot be bound, so each box copies what is typed into the view-model
    /// property its Tag names.
    /// </summary>
    private void OnPassphraseChanged(object sender, RoutedEventArgs e)
    {
        var box = (PasswordBox)sender;
        Property(box).SetValue(DataContext, box.Password);
    }
}
