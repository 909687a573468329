/*
 * Turns uploaded image bytes into two PNG copies. Process decodes the same source twice through
 * Encode, once bounded by fullMax and once by thumbMax, and returns them as a Thumb/Full pair.
 * Encode loads the bitmap, shrinks it uniformly when its longer side exceeds the limit, and
 * re-encodes it as PNG, which is what ContentType describes.
 */
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SARTraining.App.Services;

/// <summary>Downscales + normalizes an uploaded image into a thumbnail and a larger
/// display copy (PNG).</summary>
public static class ImageProcessing
{
    public const string ContentType = "image/png";

    public static (byte[] Thumb, byte[] Full) Process(byte[] source, int thumbMax = 256, int fullMax = 1400)
    {
        var full = Encode(source, fullMax);
        return (Encode(source, thumbMax), full);
    }

    private static byte[] Encode(byte[] source, int maxDim)
    {
        var image = new BitmapImage();
        using (var input = new MemoryStream(source))
        {
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = input;
            image.EndInit();
        }
        image.Freeze();

        double largest = Math.Max(image.PixelWidth, image.PixelHeight);
        BitmapSource output = image;
        if (largest > maxDim && largest > 0)   // keep aspect; never upscale small images
        {
            // A uniform scale taken from the longer side: a 2800×1400 image with maxDim 1400 gives
            // 0.5 and comes out at 1400×700.
            double scale = maxDim / largest;
            output = new TransformedBitmap(image, new ScaleTransform(scale, scale));
        }

        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(output));
        using var ms = new MemoryStream();
        encoder.Save(ms);
        return ms.ToArray();
    }
}
