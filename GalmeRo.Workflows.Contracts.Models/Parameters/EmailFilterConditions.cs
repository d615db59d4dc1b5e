namespace GalmeRo.Workflows.Contracts.Models.Parameters;

/// <summary>
/// Перечень полей письма для фильтрации
/// </summary>
public enum EmailFilterConditions
{
    /// <summary>
    /// Zero means no condition chosen; explicit values keep stored filter fields stable, and
    /// BodyContains was appended as 8 outside the Contains region.
    /// </summary>
    Undefined = 0,
    #region Contains...
    /// <summary>
    /// Отправитель содержит
    /// </summary>
    FromContains = 1,
    /// <summary>
    /// Получатель содержит
    /// </summary>
    ToContains = 2,
    /// <summary>
    /// Копия содержит
    /// </summary>
    CcContains = 3,
    /// <summary>
    /// Тема содержит
    /// </summary>
    SubjectContains = 4,
    /// <summary>
    /// Вложения содержат
    /// </summary>
    AttachmentsContain = 5,
    #endregion
    /// <summary>
    /// Отправлено с
    /// </summary>
    SentSince = 6,
    /// <summary>
    /// Отправлено по
    /// </summary>
    SentBefore = 7,
    /// <summary>
    /// Тело сообщения содержит
    /// </summary>
    BodyContains = 8
}
