using System;
using System.Collections.Generic;
using System.Linq;

namespace GalmeRo.IDP.Validators
{
    /// <summary>
    /// Base validator for entity validation. It contains a list of functions and validates the data upon them using Validate method
    /// </summary>
    public abstract class BaseValidator<T>
    {
        public bool IsValid { get; private set; }

        public List<string> Errors = new List<string>();

        /// <summary>
        /// Returns the first recorded error, or an empty string when no rule has failed.
        /// </summary>
        public string Error => Errors.Any() ? Errors[0] : string.Empty;

        private List<(Func<T, bool> Rule, string Error)> Rules = new List<(Func<T, bool> Rule, string Error)>();

        protected BaseValidator()
        {
        }

        /// <summary>
        /// Adds new rule into rules container
        /// </summary>
        /// <param name="rule">Function for validation</param>
        /// <param name="error">Error that occurs when registered rule failed</param>
        protected void AddRule(Func<T, bool> rule, string error)
        {
            Rules.Add((rule, error));
        }

        /// <summary>
        /// Runs the rules in the order they were added. With allErrors false, it stops at the first
        /// failing rule, so Errors gets only one new message. IsValid is true only when Errors is
        /// empty after the run.
        /// </summary>
        public void Validate(T item, bool allErrors = true)
        {
            foreach (var rule in Rules)
            {
                if (!rule.Rule(item))
                {
                    Errors.Add(rule.Error);
                    if (!allErrors)
                        break;
                }
            }
            IsValid = !Errors.Any();
        }
    }
}
