/*
 * Defines the result returned by authentication and a container that pairs certificate templates
 * with the identifier of the active one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.Core.Services;

namespace SARTraining.Core.Services
{
    // Auth result record
    public record AuthResult(bool Success, Models.Account? Account = null, string? Error = null);

    public class TemplateSet
    {
        /// <summary>
        /// Nothing here checks that this identifier matches an entry in Templates.
        /// </summary>
        public Guid ActiveId { get; set; }
        /// <summary>
        /// Starts as an empty list.
        /// </summary>
        public List<Models.CertificateTemplate> Templates { get; set; } = new();
    }
}
