using System.Text.RegularExpressions;
using GalmeRo.Common.SerializationTypes;
using MailKit;
using MimeKit;

namespace GalmeRo.BusinessLogic.Validation;

/// <summary>
/// Filters fetched message summaries (headers, dates, body structure) before the full messages are
/// downloaded. Filter names are those of the e-mail monitoring filter fields; the body filter
/// needs the full message and is left to the caller.
/// </summary>
public static class MailMonitoringMessageHandler
{
    /// <summary>
    /// Returns the ids of the messages received since <paramref name="timeSince"/> that pass every
    /// header, date and attachment filter.
    /// </summary>
    public static List<UniqueId> ApplyPrimaryFilter(List<IMessageSummary> messages, DateTime timeSince,
        List<EmailMonitoringFilterParameter> filters)
    {
        var since = new DateTimeOffset(timeSince);
        IEnumerable<IMessageSummary> result = messages.Where(m => m.InternalDate.HasValue && m.InternalDate.Value >= since);

        foreach (var filter in filters)
        {
            var value = filter.FilterValue ?? string.Empty;
            switch (filter.FilterName)
            {
                case "FromContains":
                    result = result.Where(m => HeaderContains(m, HeaderId.From, value));
                    break;
                case "ToContains":
                    result = result.Where(m => HeaderContains(m, HeaderId.To, value));
                    break;
                case "CcContains":
                    result = result.Where(m => HeaderContains(m, HeaderId.Cc, value));
                    break;
                case "SubjectContains":
                    result = result.Where(m => HeaderContains(m, HeaderId.Subject, value));
                    break;
                case "SentSince":
                    var sentSince = DateTime.Parse(value);
                    result = result.Where(m => m.Date >= sentSince);
                    break;
                case "SentBefore":
                    var sentBefore = DateTime.Parse(value);
                    result = result.Where(m => m.Date < sentBefore);
                    break;
                case "AttachmentsContain":
                    var mask = GetRegexFromFileMask(value);
                    result = result.Where(m => m.BodyParts != null &&
                                               m.BodyParts.Any(p => p.IsAttachment && p.FileName != null && mask.IsMatch(p.FileName)));
                    break;
            }
        }

        return result.Select(m => m.UniqueId).ToList();
    }

    /// <summary>
    /// Turns a file mask such as "*.pdf" or "report_??.xlsx;*.csv" (masks separated by ';' or ',')
    /// into a case-insensitive regex that matches a whole file name.
    /// </summary>
    public static Regex GetRegexFromFileMask(string fileMask)
    {
        var patterns = fileMask
            .Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(mask => Regex.Escape(mask).Replace(@"\*", ".*").Replace(@"\?", "."));

        return new Regex($"^(?:{string.Join("|", patterns)})$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    }

    private static bool HeaderContains(IMessageSummary message, HeaderId headerId, string value)
    {
        var header = message.Headers?[headerId];
        return header is not null && header.Contains(value, StringComparison.OrdinalIgnoreCase);
    }
}
