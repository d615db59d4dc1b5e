/*
 * Holds the request record for creating a workflow schema and the view item shown before deleting
 * one. The create record is serialized with lowercase JSON names and can be deconstructed into its
 * name and description. The delete item lists dependent schedulers and subscriptions, keyed by id,
 * next to an error message.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace GalmeRo.Common.ViewModels;

public record WorkflowSchemaCreateModel
{
    /// <summary>
    /// The defaults apply only when an argument is omitted; an explicit null is stored as null.
    /// </summary>
    public WorkflowSchemaCreateModel(string Name = "Empty workflow", string Description = "")
    {
        this.Name = Name;
        this.Description = Description;
    }

    [System.Text.Json.Serialization.JsonPropertyName("name")]
    public string Name { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("description")]
    public string Description { get; init; }

    public void Deconstruct(out string Name, out string Description)
    {
        Name = this.Name;
        Description = this.Description;
    }
}

public sealed class WorkflowSchemaDeleteViewItem
{
    public long Id { get; set; }
        
    [Display(Name = "Name")]
    public string Name { get; set; }

    public Dictionary<long, string> DependentSchedulers { get; set; }
        
    public Dictionary<long, string> DependentSubscriptions { get; set; }
        
    public string ErrorMessage { get; set; }
}
