/*
 * Declares an internal class with only an empty parameterless constructor.
 */
using System.Buffers;
using System.Net.Security;
using System.Security.Cryptography;

namespace GalmeRo.Infrastructure.Email;

internal class ImapEmailClient
{
    public ImapEmailClient()
    {
    }
}
