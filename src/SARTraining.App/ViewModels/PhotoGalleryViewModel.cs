using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>A display item for the gallery — the decoded image plus its id and name so it can be removed.</summary>
public class GalleryPhoto
{
    public Guid Id { get; init; }
    public string FileName { get; init; } = string.Empty;
    public ImageSource? Image { get; init; }
}

/// <summary>
/// Powers the photo-gallery control: lists an owner's image attachments decoded to bitmaps, adds new
/// ones (re-using the attachment service, so files live with the app's other attachments), and removes.
/// </summary>
public partial class PhotoGalleryViewModel : ObservableObject
{
    private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp" };

    private readonly IAttachmentService _attachments;
    private readonly string _ownerType;
    private readonly Guid _ownerId;

    public ObservableCollection<GalleryPhoto> Photos { get; } = new();

    public PhotoGalleryViewModel(IAttachmentService attachments, string ownerType, Guid ownerId)
    {
        _attachments = attachments;
        _ownerType = ownerType;
        _ownerId = ownerId;
        Reload();
    }

    public bool HasNoPhotos => Photos.Count == 0;
    public int PhotoCount => Photos.Count;

    private void Reload()
    {
        Photos.Clear();
        foreach (var a in _attachments.GetForOwner(_ownerType, _ownerId)
                                      .Where(a => ImageExtensions.Contains(a.ContentType.ToLowerInvariant())))
        {
            var bytes = _attachments.GetContent(a.Id);
            // Missing content still yields an entry with no image, so the item stays listed and
            // can be removed.
            Photos.Add(new GalleryPhoto { Id = a.Id, FileName = a.FileName, Image = bytes is null ? null : ToImage(bytes) });
        }
        // The counts are computed from Photos, so they have to be raised by hand after each
        // rebuild.
        OnPropertyChanged(nameof(HasNoPhotos));
        OnPropertyChanged(nameof(PhotoCount));
    }

    [RelayCommand]
    private void AddPhotos()
    {
        var dlg = new OpenFileDialog
        {
            Title = "Add photos",
            Filter = "Images|*.jpg;*.jpeg;*.png;*.gif;*.bmp;*.webp",
            Multiselect = true,
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)
        };
        if (dlg.ShowDialog() != true) return;

        foreach (var path in dlg.FileNames)
        {
            try
            {
                var content = File.ReadAllBytes(path);
                // Passes the full path as the name, with "Photo" as the final argument.
                _attachments.Add(_ownerType, _ownerId, path, content, "Photo");
            }
            catch { /* skip unreadable files */ }
        }
        // Reloads once after the whole batch rather than after each file.
        Reload();
    }

    [RelayCommand]
    private void RemovePhoto(GalleryPhoto? photo)
    {
        // The command can run with no item bound; in that case nothing happens.
        if (photo is null) return;
        _attachments.Delete(photo.Id);
        Reload();
    }

    /// <summary>Decodes image bytes into a frozen bitmap (loaded fully into memory, so the source can close).</summary>
    private static BitmapImage ToImage(byte[] bytes)
    {
        var bmp = new BitmapImage();
        using var ms = new MemoryStream(bytes);
        bmp.BeginInit();
        // OnLoad decodes everything during EndInit, so the stream can be disposed when the method
        // returns.
        bmp.CacheOption = BitmapCacheOption.OnLoad;
        bmp.StreamSource = ms;
        bmp.EndInit();
        // Freezing makes the bitmap read-only, so it can be used from threads other than the one
        // that built it.
        bmp.Freeze();
        return bmp;
    }
}
