namespace GalmeRo.Common.Enums;

/// <summary>
/// Mail template; the name is the template folder under Resources/MailTemplates.
/// </summary>
public enum EmailTemplates
{
    RobotError,
    BlockUser
}
