/*
 * Record holding an agent's form fields: name, optional description, host, notification,
 * credential and screen settings, plus group and work-definition bindings. Data annotations drive
 * validation, and display labels come from AgentModelResources. Only Name carries validation
 * rules; every other property is accepted as given. GroupsList supplies the selectable choices,
 * while AgentGroupIds holds the chosen identifiers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Master.Models.Enums;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace GalmeRo.BusinessLogic.Abstractions.Models.Agent;

/// <summary>Model used to create agent.</summary>
public record AgentModel
{
    /// <summary>Gets or sets the generated identifier of the new agent.</summary>
    public long Id { get; set; }

    /// <summary>
    /// Name starts as null! only to satisfy nullability analysis; Required rejects a missing value,
    /// and StringLength allows 3 to 256 characters, so "ab" (2 characters) fails validation.
    /// </summary>
    [Required(ErrorMessageResourceName = nameof(AgentModelResources.NameRequired),
              ErrorMessageResourceType = typeof(AgentModelResources))]
    [Display(Name = nameof(AgentModelResources.Name), ResourceType = typeof(AgentModelResources))]
    [StringLength(maximumLength: 256,
                  ErrorMessageResourceName = nameof(AgentModelResources.NameTooLong_1),
                  ErrorMessageResourceType = typeof(AgentModelResources),
                  MinimumLength = 3)]
    public string Name { get; set; } = null!;

    public Guid Key { get; set; }

    [Display(Name = nameof(AgentModelResources.Description), ResourceType = typeof(AgentModelResources))]
    public string? Description { get; set; }

    [Display(Name = nameof(AgentModelResources.HostId),
             ResourceType = typeof(AgentModelResources))]
    public long? HostId { get; set; }


    [Display(Name = nameof(AgentModelResources.NotificationEmail),
             ResourceType = typeof(AgentModelResources))]
    public string? NotificationEmail { get; set; }

    public NotificationStatus? NotificationStatuses { get; set; }

    /// <summary>
    /// Login and Password have no Required attribute, so validation accepts them empty whether or
    /// not WithCredential is set.
    /// </summary>
    [Display(Name = nameof(AgentModelResources.WithCredential), ResourceType = typeof(AgentModelResources))]
    public bool WithCredential { get; set; }

    [Display(Name = nameof(AgentModelResources.Login), ResourceType = typeof(AgentModelResources))]
    public string? Login { get; set; }

    [Display(
        Name = nameof(AgentModelResources.Password),
        ResourceType = typeof(AgentModelResources))]
    public string? Password { get; set; }

    /// <summary>
    /// ScreenWidth and ScreenHeight have no Range attribute, so any int, including zero or negative
    /// values, passes validation.
    /// </summary>
    [Display(Name = nameof(AgentModelResources.ScreenWidth),
             ResourceType = typeof(AgentModelResources))]
    public int? ScreenWidth { get; set; }

    [Display(Name = nameof(AgentModelResources.ScreenHeight),
             ResourceType = typeof(AgentModelResources))]
    public int? ScreenHeight { get; set; }

    public long? AccessGroupId { get; set; }

    /// <summary>
    /// Starts as an empty list so code that enumerates the options needs no null check.
    /// </summary>
    public List<SelectListItem> GroupsList { get; set; } = [];

    [Display(Name = nameof(AgentModelResources.AssignedToGroups), ResourceType = typeof(AgentModelResources))]
    public List<long> AgentGroupIds { get; set; } = [];

    /// <summary>Gets or sets the work-definition-level bindings of this agent.</summary>
    [Display(Name = nameof(AgentModelResources.DependentWorkDefinitions), ResourceType = typeof(AgentModelResources))]
    public List<AgentDependentWorkDefinitionModel> DependentWorkDefinitions { get; set; } = [];
}
