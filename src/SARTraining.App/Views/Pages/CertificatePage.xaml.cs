/*
 * Certificate view whose code-behind only loads its markup and sets the CertificateViewModel it
 * receives as the DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using SARTraining.App.Services;
using SARTraining.App.ViewModels;

namespace SARTraining.App.Views.Pages;

public partial class CertificatePage : Page
{
    public CertificatePage(CertificateViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
