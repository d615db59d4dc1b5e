// Stand-in for the Novell.Directory.Ldap.NETStandard package (LDAP client), which no registry here serves.
// Only the members GalmeRo.Infrastructure UserAuth/LdapProvider calls. They do the real LDAP work by handing on to
// System.DirectoryServices.Protocols (libldap on Linux): connect, simple bind, subtree search.

using System.DirectoryServices.Protocols;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Protocols = System.DirectoryServices.Protocols;

namespace Novell.Directory.Ldap;

public class LdapConnection : IDisposable
{
    public const int ScopeBase = 0;
    public const int ScopeOne = 1;
    public const int ScopeSub = 2;

    // Novell's default LdapSearchConstraints.MaxResults, sent as the search size limit.
    private const int DefaultMaxResults = 1000;

    private readonly RemoteCertificateValidationCallback? _certificateValidationCallback;
    private Protocols.LdapConnection? _connection;
    private LdapConstraints _constraints = new LdapSearchConstraints();
    private int _protocolVersion = 3;

    public LdapConnection()
    {
    }

    public LdapConnection(LdapConnectionOptions options)
    {
        _certificateValidationCallback = options.RemoteCertificateValidationCallback;
    }

    public bool SecureSocketLayer { get; set; }

    /// <summary>
    /// True only after a bind with a name and a password; an anonymous bind leaves it false.
    /// </summary>
    public bool Bound { get; private set; }

    public LdapSearchConstraints SearchConstraints
        => new() { ReferralFollowing = _constraints.ReferralFollowing };

    public LdapConstraints Constraints
    {
        get => _constraints;
        set => _constraints = value;
    }

    public void Connect(string host, int port)
    {
        _connection?.Dispose();
        _connection = new Protocols.LdapConnection(new LdapDirectoryIdentifier(host, port));
        _connection.SessionOptions.ProtocolVersion = _protocolVersion;
        _connection.SessionOptions.SecureSocketLayer = SecureSocketLayer;
        // The callback can be handed on only on Windows; elsewhere libldap checks the server
        // certificate itself and refuses the connection when its chain or name is not valid.
        if (SecureSocketLayer && _certificateValidationCallback is not null && OperatingSystem.IsWindows())
        {
            _connection.SessionOptions.VerifyServerCertificate = (connection, certificate) =>
                _certificateValidationCallback(connection, certificate, null, GetSslPolicyErrors(certificate, host));
        }
        Bound = false;
    }

    public void Bind(string dn, string passwd) => Bind(3, dn, passwd);

    /// <summary>
    /// A simple bind. As in Novell, an empty password makes the bind anonymous (Bound stays false),
    /// so a name with an empty password is never taken as authenticated.
    /// </summary>
    public void Bind(int version, string dn, string passwd)
    {
        var connection = _connection ?? throw new InvalidOperationException("Connect must be called before Bind.");
        _protocolVersion = version;
        connection.SessionOptions.ProtocolVersion = version;

        var anonymous = string.IsNullOrEmpty(passwd);
        if (anonymous)
        {
            connection.AuthType = AuthType.Anonymous;
            connection.Bind();
        }
        else
        {
            connection.AuthType = AuthType.Basic;
            connection.Bind(new NetworkCredential(dn?.Trim() ?? string.Empty, passwd));
        }

        Bound = !anonymous;
    }

    public LdapSearchResults Search(string @base, int scope, string filter, string[] attrs, bool typesOnly, LdapSearchConstraints? cons)
    {
        var connection = _connection ?? throw new InvalidOperationException("Connect must be called before Search.");
        var constraints = cons ?? _constraints;
        connection.SessionOptions.ProtocolVersion = _protocolVersion;
        connection.SessionOptions.ReferralChasing = constraints.ReferralFollowing
            ? ReferralChasingOptions.All
            : ReferralChasingOptions.None;

        var request = new SearchRequest(@base, filter, (Protocols.SearchScope)scope, attrs)
        {
            TypesOnly = typesOnly,
            SizeLimit = DefaultMaxResults
        };

        SearchResponse response;
        try
        {
            response = (SearchResponse)connection.SendRequest(request);
        }
        catch (DirectoryOperationException ex) when (ex.Response is SearchResponse partial
                                                      && partial.ResultCode == ResultCode.SizeLimitExceeded)
        {
            // Novell hands out the entries received before the size limit was reached.
            response = partial;
        }

        var entries = new List<LdapEntry>(response.Entries.Count);
        foreach (SearchResultEntry entry in response.Entries)
        {
            entries.Add(new LdapEntry(entry));
        }
        return new LdapSearchResults(entries);
    }

    public void Dispose()
    {
        _connection?.Dispose();
        _connection = null;
        Bound = false;
    }

    /// <summary>
    /// The errors SslStream would report for the server certificate: its chain and its name.
    /// </summary>
    private static SslPolicyErrors GetSslPolicyErrors(X509Certificate certificate, string host)
    {
        var errors = SslPolicyErrors.None;
        using var certificate2 = new X509Certificate2(certificate);
        using var chain = new X509Chain();
        if (!chain.Build(certificate2))
        {
            errors |= SslPolicyErrors.RemoteCertificateChainErrors;
        }
        if (!certificate2.MatchesHostname(host))
        {
            errors |= SslPolicyErrors.RemoteCertificateNameMismatch;
        }
        return errors;
    }
}
