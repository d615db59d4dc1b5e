/*
 * Exposes the cp866 encoding, created once on first use.
 */
using System;
using System.Text;

namespace GalmeRo.Common.Encodings;

public static class CodePageEncodings
{
    private static readonly Lazy<Encoding> EncodingCp866Lazy;

    static CodePageEncodings()
    {
        EncodingCp866Lazy = new Lazy<Encoding>(() => Encoding.GetEncoding("cp866"));

        // The lazy factory runs only on the first Cp866 read, after this registration, so
        // GetEncoding can find cp866.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }

    public static Encoding Cp866 => EncodingCp866Lazy.Value;
}
