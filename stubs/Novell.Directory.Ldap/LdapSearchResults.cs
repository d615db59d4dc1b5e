// Stand-in for the Novell.Directory.Ldap.NETStandard package (LDAP client), which no registry here serves.
// Only the members GalmeRo.Infrastructure UserAuth/LdapProvider reads: the entries of a search and their attribute values,
// taken from a System.DirectoryServices.Protocols search response.

using System.DirectoryServices.Protocols;

namespace Novell.Directory.Ldap;

public class LdapSearchResults
{
    private readonly IReadOnlyList<LdapEntry> _entries;
    private int _next;

    internal LdapSearchResults(IReadOnlyList<LdapEntry> entries)
    {
        _entries = entries;
    }

    public bool HasMore() => _next < _entries.Count;

    public LdapEntry Next()
    {
        if (!HasMore())
        {
            throw new InvalidOperationException("No more search results.");
        }
        return _entries[_next++];
    }
}

public class LdapEntry
{
    private readonly Dictionary<string, LdapAttribute> _attributes = new(StringComparer.OrdinalIgnoreCase);

    internal LdapEntry(SearchResultEntry entry)
    {
        foreach (DirectoryAttribute attribute in entry.Attributes.Values)
        {
            var values = attribute.GetValues(typeof(byte[])).Cast<byte[]>().ToList();
            _attributes[attribute.Name] = new LdapAttribute(values);
        }
    }

    /// <summary>
    /// Null when the entry has no such attribute; names are matched without regard to case.
    /// </summary>
    public LdapAttribute? GetAttribute(string attrName) => _attributes.GetValueOrDefault(attrName);
}

public class LdapAttribute
{
    private readonly IReadOnlyList<byte[]> _values;

    internal LdapAttribute(IReadOnlyList<byte[]> values)
    {
        _values = values;
    }

    /// <summary>
    /// The first value decoded as UTF-8, or null when the attribute has no value.
    /// </summary>
    public string? StringValue => _values.Count > 0 ? System.Text.Encoding.UTF8.GetString(_values[0]) : null;
}
