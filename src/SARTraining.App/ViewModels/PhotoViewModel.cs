using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using SARTraining.App.Services;
using SARTraining.Core.Services;
using System.IO;
using System.Windows.Media.Imaging;

namespace SARTraining.App.ViewModels;

/// <summary>Drives a photo picker: stores the processed image through IPhotoService and unwraps it
/// as a BitmapImage for the preview Image control.</summary>
public partial class PhotoViewModel : ObservableObject
{
    private readonly IPhotoService _photos;
    private readonly string _ownerType;
    private readonly Guid _ownerId;

    [ObservableProperty] private BitmapImage? _image;

    public bool HasPhoto => Image != null;
    public bool HasNoPhoto => Image == null;

    public PhotoViewModel(IPhotoService photos, string ownerType, Guid ownerId)
    {
        _photos = photos;
        _ownerType = ownerType;
        _ownerId = ownerId;
        // The preview loads during construction, so an owner that already has a photo shows it
        // straight away.
        LoadPreview();
    }

    private void LoadPreview()
    {
        var bytes = _photos.GetFullImage(_ownerType, _ownerId);
        // A null or zero-length result counts as no photo, so both HasPhoto and HasNoPhoto come
        // from one null check on Image.
        Image = bytes is { Length: > 0 } ? ToBitmap(bytes) : null;
    }

    /// <summary>
    /// HasPhoto and HasNoPhoto are computed from Image, so they only refresh in the UI when this
    /// raises their names.
    /// </summary>
    partial void OnImageChanged(BitmapImage? value)
    {
        OnPropertyChanged(nameof(HasPhoto));
        OnPropertyChanged(nameof(HasNoPhoto));
    }

    [RelayCommand]
    private void UploadPhoto()
    {
        var dlg = new OpenFileDialog
        {
            Title = "Choose a photo",
            Filter = "Images|*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.webp|All files (*.*)|*.*",
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)
        };
        if (dlg.ShowDialog() != true) return;
        try
        {
            // Process returns a thumbnail and the full image; 256 and 1400 are passed as given, and
            // the result is stored as PNG.
            var (thumbnail, full) = ImageProcessing.Process(File.ReadAllBytes(dlg.FileName), 256, 1400);
            _photos.SetPhoto(_ownerType, _ownerId, "image/png", thumbnail, full);
            // The preview is reloaded from the service instead of from local bytes, so the view
            // shows what was actually stored.
            LoadPreview();
        }
        catch (Exception ex)
        {
            // Corrupt/unreadable file: leave the existing photo untouched rather than blanking it.
            System.Windows.MessageBox.Show(ex.Message, "Choose a photo", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
        }
    }

    [RelayCommand]
    private void RemovePhoto()
    {
        _photos.RemovePhoto(_ownerType, _ownerId);
        Image = null;
    }

    private static BitmapImage ToBitmap(byte[] bytes)
    {
        var bitmap = new BitmapImage();
        using var ms = new MemoryStream(bytes);
        bitmap.BeginInit();
        // OnLoad decodes the whole stream during EndInit, so the bitmap stays valid after the
        // using block disposes the MemoryStream.
        bitmap.CacheOption = BitmapCacheOption.OnLoad;   // copy into memory so the stream can dispose
        bitmap.StreamSource = ms;
        bitmap.EndInit();
        // Freezing makes the bitmap read-only and usable from threads other than the one that
        // built it.
        bitmap.Freeze();
        return bitmap;
    }
}
