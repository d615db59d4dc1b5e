namespace GalmeRo.Common.Enums
{
    public enum AuthenticationState
    {
        /// <summary>
        /// Zero is reserved for a state that has not been set.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Успешная регистрация
        /// </summary>
        Success,

        /// <summary>
        /// Пользователь не найден
        /// </summary>
        NotFound,

        /// <summary>
        /// Учетная запись пользователя заблокирована
        /// </summary>
        LockedOut,

        /// <summary>
        /// У пользователя есть существующая сессия
        /// </summary>
        ExistingActiveSession,

        /// <summary>
        /// Неавторизованный(не валидный) логин или пароль
        /// </summary>
        InvalidLoginPassword,

        /// <summary>
        /// Запрошен/требуется вызов запроса авторизации
        /// </summary>
        ChallengeRequired,

        /// <summary>
        /// The pipeline has not reached a final state yet.
        /// </summary>
        InProgress
    }
}
