namespace GalmeRo.BusinessLogic.Abstractions.Models.Agent;

/// <summary>
/// Display names and validation messages of <see cref="AgentModel"/> (resource class for the data
/// annotations).
/// </summary>
public static class AgentModelResources
{
    public static string Name => "Name";

    public static string NameRequired => "The name is required";

    /// <summary>{1} is the maximum and {2} the minimum length.</summary>
    public static string NameTooLong_1 => "The name must be from {2} to {1} characters long";

    public static string Description => "Description";

    public static string HostId => "Host";

    public static string NotificationEmail => "Notification e-mail";

    public static string WithCredential => "With credentials";

    public static string Login => "Login";

    public static string Password => "Password";

    public static string ScreenWidth => "Screen width";

    public static string ScreenHeight => "Screen height";

    public static string AssignedToGroups => "Assigned to groups";

    public static string DependentWorkDefinitions => "Dependent work definitions";
}
