/*
 * Adds no members; record equality still distinguishes it from sibling types.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.Agent;

public record AgentModelEdit : AgentModel;
