/*
 * Pairs an email address and a path with the workflow schema, instance and activity they belong
 * to.
 */
using System;
namespace GalmeRo.BusinessLogic.Abstractions.Models;

public class ConfirmationPathModel
{
    public string? Email { get; set; }
    public string? Path { get; set; }

    public long WorkflowSchemaId { get; set; }
    public Guid WorkflowInstanceId { get; set; }
    public Guid ActivityId { get; set; }
}
