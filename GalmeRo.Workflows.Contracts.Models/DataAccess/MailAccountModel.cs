/*
 * Mutable record linking a mail account id to an optional access group.
 */
namespace GalmeRo.Workflows.Contracts.Models.DataAccess;

public sealed record MailAccountModel
{
    public long Id { get; set; }

    public long? AccessGroupId { get; set; }
}
