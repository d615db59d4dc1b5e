/*
 * Tags a class with a version that System.Version parses from a string; an unparsable string
 * throws when the attribute is created.
 */
namespace GalmeRo.Infrastructure.Attributes;

[AttributeUsage(AttributeTargets.Class)]
public class MasterVersionAttribute : System.Attribute
{
    public Version Version { get; init; }

    public MasterVersionAttribute(string version)
    {
        Version = new Version(version);
    }
}
