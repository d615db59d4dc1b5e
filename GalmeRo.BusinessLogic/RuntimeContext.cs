using System.Threading;

namespace GalmeRo.BusinessLogic
{
    /// <summary>
    /// Ambient values of the current call. TimeZoneOffset is the client's UTC offset in hours,
    /// which the filter builders use to move the dates a user enters to UTC. It flows with the
    /// async call that set it and is 0 where nothing set it.
    /// </summary>
    public static class RuntimeContext
    {
        private static readonly AsyncLocal<int> _timeZoneOffset = new();

        public static int TimeZoneOffset
        {
            get => _timeZoneOffset.Value;
            set => _timeZoneOffset.Value = value;
        }
    }
}
