/*
 * Builds certificate data from a certification, renders a payload as QR PNG bytes, and exports a
 * PDF from that data plus a template.
 */
namespace SARTraining.Core.Services;

public interface ICertificateService
{
    CertificateInfo BuildInfo(Certification certification, string recipientName, string courseTitle, double hours);
    byte[] RenderQrPng(string payload);
    void ExportPdf(CertificateInfo info, CertificateTemplate template, string filePath);
}
