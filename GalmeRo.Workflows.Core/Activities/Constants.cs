namespace GalmeRo.Workflows.Core.Activities
{
    /// <summary>
    /// Shared parameter names used for task inputs and outputs.
    /// </summary>
    public static class Constants
    {
        public static class Incomes
        {
            /// <summary>
            /// Name of the incoming parameter carrying values supplied from outside.
            /// </summary>
            public const string OUTSIDE_PARAMS = "OutsideParams";
            public const string AWAITING_RESULT = "AwaitingResult";
        }

        public static class Outcomes
        {
            /// <summary>
            /// Name of the result that carries a task's outcome.
            /// </summary>
            public const string OUTCOME = "Outcome";
        }

        public static class Translations
        {
            /// <summary>
            /// Key of the message shown when a list of email addresses does not validate.
            /// </summary>
            public const string MULTIPLE_EMAILS_VALIDATION_FAILED = "MULTIPLE_EMAILS_VALIDATION_FAILED";
        }
    }
}
