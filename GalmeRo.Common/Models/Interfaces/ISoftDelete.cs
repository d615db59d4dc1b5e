namespace GalmeRo.Common.Models.Interfaces;

/// <summary>
/// A removed entity is kept and flagged instead (see SoftDeleteInterceptor).
/// </summary>
public interface ISoftDelete
{
    bool IsDeleted { get; set; }

    DateTime? DeletedAt { get; set; }
}
