/*
 * Carries one email message's subject, body, senders, receivers and copy recipients, each held as
 * a single string.
 */
namespace GalmeRo.Common.SerializationTypes
{
    public class EmailMessageData
    {
        public string Subject { get; set; }
        public string MessageBody { get; set; }
        public string Senders { get; set; }
        public string Receivers { get; set; }
        public string CopiedTo { get; set; }
    }
}
