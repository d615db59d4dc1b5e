namespace GalmeRo.Common.SerializationTypes
{
    /// <summary>
    /// One email monitoring filter. FilterName is one of Subject, Sender, Recipient, CopyRecipient,
    /// TextAnyPart, TextBody or Attachment.
    /// </summary>
    public class EmailMonitoringFilterParameter
    {
        /// <summary>
        /// Имя параметра фильтра. Возможные значения: “Subject” (Тема), “Sender” (Отправитель), “Recipient”
        /// (Получатель), “CopyRecipient” (Копия для), “TextAnyPart” (Тест любой части сообщения),
        /// “TextBody” (Тест тела сообщения) или “Attachment” (Вложение).
        /// </summary>
        public string FilterName { get; set; }
        /// <summary>
        /// Значение параметра фильтра для задания критерия фильтрации, например “Company X”.
        /// </summary>
        public string FilterValue { get; set; }
    }
}
