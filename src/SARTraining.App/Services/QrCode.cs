using QRCoder;

namespace SARTraining.App.Services;

/// <summary>QR code images for badges, certificates and record links.</summary>
public static class QrCode
{
    /// <summary>The payload as a PNG QR code, <paramref name="pixelPerModule"/> pixels per module.</summary>
    public static byte[] GeneratePng(string payload, int pixelPerModule)
    {
        using var generator = new QRCodeGenerator();
        using var data = generator.CreateQrCode(payload, QRCodeGenerator.ECCLevel.Q);
        return new PngByteQRCode(data).GetGraphic(pixelPerModule);
    }
}
