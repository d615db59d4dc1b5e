/*
 * Another memberless WorkQueueModel subtype, told apart from the others only by its type.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.WorkQueues;

public record WorkQueueModelNew : WorkQueueModel;
