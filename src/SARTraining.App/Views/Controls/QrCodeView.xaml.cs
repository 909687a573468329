/*
 * Shows a QR code for its Payload and lets the user save the code as a PNG. A Payload change runs
 * Render, which generates the PNG bytes, keeps them in _png and decodes them into the image. The
 * save handler writes those same bytes.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using SARTraining.App.Services;

namespace SARTraining.App.Views.Controls;

public partial class QrCodeView : UserControl
{
    /// <summary>
    /// Holds the last rendered PNG. It is null while the payload is blank or before anything has
    /// rendered, and saving does nothing in that case.
    /// </summary>
    private byte[]? _png;

    public QrCodeView() => InitializeComponent();

    /// <summary>URL or text the QR code carries.</summary>
    public string Payload
    {
        get => (string)GetValue(PayloadProperty);
        set => SetValue(PayloadProperty, value);
    }

    public string HeaderText
    {
        get => (string)GetValue(HeaderTextProperty);
        set => SetValue(HeaderTextProperty, value);
    }

    /// <summary>Optional caption.</summary>
    public string Caption
    {
        get => (string)GetValue(CaptionProperty);
        set => SetValue(CaptionProperty, value);
    }

    private static void OnPayloadChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        => ((QrCodeView)d).Render();

    private void Render()
    {
        // A blank payload clears both the cached bytes and the image, so a later save does
        // nothing.
        if (string.IsNullOrWhiteSpace(Payload))
        {
            _png = null;
            QrImage.Source = null;
            return;
        }

        _png = QrCode.GeneratePng(Payload, pixelPerModule: 10);
        var image = new BitmapImage();
        using var stream = new MemoryStream(_png);
        image.BeginInit();
        // OnLoad reads the whole stream during EndInit, which allows the stream to be disposed
        // when this method returns.
        image.CacheOption = BitmapCacheOption.OnLoad;
        image.StreamSource = stream;
        image.EndInit();
        image.Freeze();
        QrImage.Source = image;
    }

    private void OnSave(object sender, RoutedEventArgs e)
    {
        if (_png is null) return;
        // For example, the header "Team QR" suggests the file name Team-QR.png, and a blank header
        // gives qr.png.
        string name = string.IsNullOrWhiteSpace(HeaderText) ? "qr" : HeaderText;
        var dialog = new Microsoft.Win32.SaveFileDialog
        {
            Filter = "PNG image (*.png)|*.png",
            FileName = (name + ".png").Replace(' ', '-'),
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
        };
        if (dialog.ShowDialog() == true)
            File.WriteAllBytes(dialog.FileName, _png);
    }

    public static readonly DependencyProperty PayloadProperty =
        DependencyProperty.Register(nameof(Payload), typeof(string), typeof(QrCodeView),
            new PropertyMetadata(string.Empty, OnPayloadChanged));

    public static readonly DependencyProperty HeaderTextProperty =
        DependencyProperty.Register(nameof(HeaderText), typeof(string), typeof(QrCodeView),
            new PropertyMetadata("QR code"));

    public static readonly DependencyProperty CaptionProperty =
        DependencyProperty.Register(nameof(Caption), typeof(string), typeof(QrCodeView),
            new PropertyMetadata(string.Empty));
}
