using System.Diagnostics;
using Microsoft.Win32;

namespace SARTraining.App.ViewModels;

/// <summary>Asks where to save an export, writes it there and opens the written file.</summary>
internal static class ExportFile
{
    public static void SaveAndOpen(string filter, string fileName, Action<string> write)
    {
        var dialog = new SaveFileDialog
        {
            Filter = filter,
            FileName = fileName,
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
        };
        if (dialog.ShowDialog() != true) return;

        write(dialog.FileName);
        // Opened only if the exporter actually wrote it.
        if (File.Exists(dialog.FileName))
        {
            Process.Start(new ProcessStartInfo(dialog.FileName) { UseShellExecute = true });
        }
    }
}
