using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>
/// The Documents list embedded in read views: attach files (optionally with a category) via the
/// Windows file picker, and open/remove the ones already attached.
/// </summary>
public partial class AttachmentsViewModel : ObservableObject
{
    private readonly IAttachmentService _attachments;
    private readonly string _ownerType;
    private readonly Guid _ownerId;

    public ObservableCollection<Attachment> Items { get; } = new();

    /// <summary>The category choices offered on upload — empty when none were supplied.</summary>
    public ObservableCollection<string> Categories { get; }

    /// <summary>True when categories were supplied (drives the picker's visibility).</summary>
    public bool HasCategories => Categories.Count > 0;

    /// <summary>The category the next upload applies.</summary>
    [ObservableProperty]
    private string _selectedCategory;

    /// <summary>True when nothing is attached (drives the empty-state line).</summary>
    public bool HasNoItems => Items.Count == 0;

    public AttachmentsViewModel(
        IAttachmentService attachments, string ownerType, Guid ownerId,
        IEnumerable<string>? categories = null)
    {
        _attachments = attachments;
        _ownerType = ownerType;
        _ownerId = ownerId;
        Categories = new ObservableCollection<string>(categories ?? Enumerable.Empty<string>());
        // With no categories the selection is empty, and uploads store an empty category.
        _selectedCategory = Categories.FirstOrDefault() ?? string.Empty;
        Reload();
    }

    private void Reload()
    {
        Items.Clear();
        foreach (var a in _attachments.GetForOwner(_ownerType, _ownerId)) Items.Add(a);
        OnPropertyChanged(nameof(HasNoItems));
    }

    [RelayCommand]
    private void AddDocument()
    {
        var dlg = new OpenFileDialog
        {
            Title = "Attach a document",
            Filter = "Documents & images|*.pdf;*.png;*.jpg;*.jpeg;*.gif;*.bmp;*.webp;*.doc;*.docx;*.xls;*.xlsx;*.txt;*.gpx;*.kml;*.kmz|All files (*.*)|*.*",
            Multiselect = true,
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
        };
        // Cancelling the picker leaves the list untouched and skips the reload.
        if (dlg.ShowDialog() != true) return;
        foreach (var path in dlg.FileNames)
        {
            try
            {
                // The whole file is read into memory before it is handed to the service.
                var data = File.ReadAllBytes(path);
                _attachments.Add(_ownerType, _ownerId, path, data,
                    HasCategories ? SelectedCategory : string.Empty);
            }
            catch
            {
                // Unreadable file (locked / removed) — skip it and keep attaching the rest.
            }
        }
        // One reload after the loop covers every file that attached; files that failed to read are
        // simply absent.
        Reload();
    }

    [RelayCommand]
    private void OpenDocument(Attachment? attachment)
    {
        if (attachment is null) return;
        var data = _attachments.GetContent(attachment.Id);
        // A null result means no content was returned, so nothing is written or opened.
        if (data is null) return;
        var dir = Path.Combine(Path.GetTempPath(), "Ralrotix", "docs");
        Directory.CreateDirectory(dir);
        // Files with the same name share one temp path, so opening one overwrites the last copy
        // shown.
        var path = Path.Combine(dir, attachment.FileName);
        try
        {
            File.WriteAllBytes(path, data);
            // UseShellExecute hands the file to whatever program Windows associates with its
            // extension.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true });
        }
        catch
        {
            // The file is gone or copy/open failed — nothing to show.
        }
    }

    [RelayCommand]
    private void DeleteDocument(Attachment? attachment)
    {
        if (attachment is null) return;
        _attachments.Delete(attachment.Id);
        Reload();
    }
}
