/*
 * Base entity with a read-only long Id, marked as key and hidden from property browsers.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace GalmeRo.Common.Models.Interfaces;

public interface IEntity
{
    [Key]
    [Browsable(false)]
    long Id { get; }
}
