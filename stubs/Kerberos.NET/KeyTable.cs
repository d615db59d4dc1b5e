// Stand-in for the Kerberos.NET package (Kerberos ticket validation), which no registry here serves.
// Only the member GalmeRo.Infrastructure UserAuth/Kerberos calls: the keytab bytes are taken and not read.

namespace Kerberos.NET.Crypto;

public class KeyTable
{
    public KeyTable(byte[] keytab)
    {
    }
}
