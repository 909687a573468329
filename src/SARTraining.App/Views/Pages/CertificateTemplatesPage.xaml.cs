/*
 * Certificate templates view: it initializes the XAML-defined controls, then sets the passed-in
 * CertificateTemplatesViewModel as DataContext so that markup bindings resolve against it.
 */
using System.Windows;
using System.Windows.Controls;
using SARTraining.App.Services;
using SARTraining.App.ViewModels;

namespace SARTraining.App.Views.Pages;

public partial class CertificateTemplatesPage : Page
{
    public CertificateTemplatesPage(CertificateTemplatesViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
