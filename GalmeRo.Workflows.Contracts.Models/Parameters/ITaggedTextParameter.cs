/*
 * Read-only view of a text parameter exposing its Guid id, name and string value.
 */
using System;

namespace GalmeRo.Workflows.Contracts.Models.Parameters;

public interface ITaggedTextParameter
{
    public Guid Id { get; }
    public string Name { get; }
    public string Value { get; }
}
