/*
 * Loads the alerts once at construction and exposes them with a count per severity. EmailDigest
 * turns the non-info alerts into a mailto link and hands it to the shell, so the user's mail
 * client composes the digest.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

public partial class AlertsViewModel : ObservableObject
{
    public AlertsViewModel(IAlertsService alerts)
    {
        // All three counts come from this one snapshot. They are not recomputed if the Alerts
        // collection changes later, and HasNoAlerts raises no change notification.
        var all = alerts.GetAlerts();
        Alerts = new ObservableCollection<Alert>(all);
        CriticalCount = all.Count(a => a.Severity == AlertSeverity.Critical);
        WarningCount = all.Count(a => a.Severity == AlertSeverity.Warning);
        InfoCount = all.Count(a => a.Severity == AlertSeverity.Info);
    }

    public ObservableCollection<Alert> Alerts { get; }
    public int CriticalCount { get; }
    public int WarningCount { get; }
    public int InfoCount { get; }
    public bool HasNoAlerts => Alerts.Count == 0;

    /// <summary>
    /// Opens the default mail client with the actionable alerts in the body.
    /// </summary>
    [RelayCommand]
    private void EmailDigest()
    {
        var actionable = Alerts.Where(a => a.Severity != AlertSeverity.Info).ToList();

        string subject = $"Rescue 712 — Readiness digest ({CriticalCount} critical, {WarningCount} warnings)";
        var body = new StringBuilder()
            .AppendLine($"Rescue 712 readiness as of {System.DateTime.Now:f}")
            .AppendLine();
        if (actionable.Count == 0)
        {
            body.AppendLine("All clear — nothing needs attention.");
        }
        else
        {
            // Only the first 40 actionable alerts are listed, which bounds the length of the
            // mailto URL. The subject counts still include every alert.
            foreach (var a in actionable.Take(40))
                body.AppendLine($"[{a.Severity}] {a.Category}: {a.Title} — {a.Detail} ({a.When})");
        }

        // Both parts are percent-encoded so that spaces, line breaks and ampersands in alert text
        // do not break the mailto query string.
        string url = "mailto:?subject=" + System.Uri.EscapeDataString(subject)
                   + "&body=" + System.Uri.EscapeDataString(body.ToString());

        try
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
        }
        catch
        {
            // No mail client registered.
        }
    }
}
