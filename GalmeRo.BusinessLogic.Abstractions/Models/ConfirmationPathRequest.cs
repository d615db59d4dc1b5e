/*
 * Identifies a workflow schema, instance and activity, plus an optional mail account id.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models;

public class ConfirmationPathRequest
{
    public long WorkflowSchemaId { get; set; }
    public Guid WorkflowInstanceId { get; set; }
    public Guid ActivityId { get; set; }
    public long? MailAccountId { get; set; }
}
