/*
 * Adds no members to WorkQueueModel; record equality still keeps it unequal to other queue model
 * types.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.WorkQueues;

public record WorkQueueModelEdit : WorkQueueModel;
