namespace GalmeRo.Workflows.Contracts.Models;
public static class PortOutcomesExtensions
{
    /// <summary>
    /// Converts port outcome enum to a valid string representation
    /// </summary>
    /// <param name="outcome">The port outcome to convert</param>
    /// <returns>String representation of valid port outcome, or empty string</returns>
    public static string ToValidString(this PortOutcomes outcome)
    {
        // Undefined maps to an empty string so callers can treat it as no outcome; every other value
        // uses its enum member name.
        return outcome == PortOutcomes.Undefined ? string.Empty : outcome.ToString();
    }
}
