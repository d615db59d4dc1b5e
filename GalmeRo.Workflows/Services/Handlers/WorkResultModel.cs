/*
 * Collects the outcome of one finished work item: its definition id, status and returned script
 * parameters.
 */
using System.Text.Json.Serialization;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Workflows.Services.Handlers;

public record WorkResultModel
{
    public long WorkDefinitionId { get; set; }

    public List<WorkResultItemModel> ScriptParameters { get; set; } = [];

    public WorkStatus Status { get; set; }
}
