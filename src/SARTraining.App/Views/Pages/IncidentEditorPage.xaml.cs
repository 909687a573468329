/*
 * Incident editor view: it initializes the XAML-defined controls, then sets the passed-in
 * IncidentEditorViewModel as DataContext so that its bindings resolve against it.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using SARTraining.App.Services;
using SARTraining.App.ViewModels;

namespace SARTraining.App.Views.Pages;

public partial class IncidentEditorPage : Page
{
    public IncidentEditorPage(IncidentEditorViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
