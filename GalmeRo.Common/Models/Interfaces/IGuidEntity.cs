/*
 * Entity that exposes a Guid alongside its long Id.
 */
using System;

namespace GalmeRo.Common.Models.Interfaces;

public interface IGuidEntity : IEntity
{
    Guid Guid { get; }
}
