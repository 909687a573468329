/*
 * Keeps an in-memory list of certificate templates and the id of the active one, loads both from
 * an optional repository at construction, and writes the whole set back after every change.
 * Without a repository it works purely in memory. When nothing is stored, it seeds one template
 * named after the current user's organization and saves it, so the list is never empty at startup.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services.Mock;

/// <summary>In-memory CRUD over certificate templates.</summary>
public class CertificateTemplateService : ICertificateTemplateService
{
    private readonly ICertificateTemplateRepository? _repo;
    private readonly List<CertificateTemplate> _templates = [];
    private Guid _activeId;

    public CertificateTemplateService(IUserService users, ICertificateTemplateRepository? repository = null)
    {
        _repo = repository;

        var saved = repository?.Load();
        if (saved is { Templates.Count: > 0 })
        {
            _templates.AddRange(saved.Templates);
            _activeId = saved.ActiveId;
        }
        else
        {
            var seed = new CertificateTemplate { Name = "Classic Blue", OrganizationName = users.GetCurrentUser().OrganizationName };
            _templates.Add(seed);
            _activeId = seed.Id;
            Persist();
        }

        // Falls back to the first template when the stored active id matches no template in the
        // list.
        if (!_templates.Any(t => t.Id == _activeId))
            _activeId = _templates[0].Id;
    }

    public IReadOnlyList<CertificateTemplate> Templates => _templates;
    public CertificateTemplate Active => _templates.FirstOrDefault(t => t.Id == _activeId) ?? _templates[0];

    public CertificateTemplate Create()
    {
        var t = new CertificateTemplate { Name = $"New Template {_templates.Count + 1}" };
        _templates.Add(t);
        Persist();
        return t;
    }

    public CertificateTemplate Duplicate(CertificateTemplate template)
    {
        var copy = template.Clone();
        _templates.Add(copy);
        Persist();
        return copy;
    }

    public void Delete(CertificateTemplate template)
    {
        // Refuses to delete the last template, so Active and the _templates[0] fallbacks always
        // have an entry to return.
        if (_templates.Count <= 1) return;
        _templates.Remove(template);
        if (_activeId == template.Id) _activeId = _templates[0].Id;
        Persist();
    }

    public void SetActive(CertificateTemplate template)
    {
        _activeId = template.Id;
        Persist();
    }

    public void Save() => Persist();

    private void Persist() => _repo?.Save(new TemplateSet { Templates = [.. _templates], ActiveId = _activeId });
}
