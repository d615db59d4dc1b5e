namespace GalmeRo.Common.Enums
{
    public enum AuthenticationMethod
    {
        /// <summary>
        /// Default is the default method.
        /// </summary>
        Default,

        /// <summary>
        /// Local Active Directory.
        /// </summary>
        LocalActiveDirectory,

        /// <summary>
        /// Регистрация на основе имени пользователя 
        /// в локальной базе данных и пароля 
        /// из Active Directory
        /// (проверка по протоколу LDAP)
        /// </summary>
        Ldap,

        /// <summary>
        /// Windows auto logon
        /// Для домашних задач, контекст пользователя
        /// Windows запрашивается автоматически
        /// </summary>
        WindowsAutoLogon,

        /// <summary>
        /// Регистрация с исользованием
        /// штатного процесса Kerberos
        /// </summary>
        Kerberos,

        /// <summary>
        /// OAuth
        /// </summary>
        OAuth,

        /// <summary>
        /// NTLM
        /// </summary>
        Ntlm,
    }
}
