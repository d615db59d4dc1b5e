/*
 * Rule-based validator: subclasses register predicate and message pairs with AddRule, and Validate
 * runs them in registration order, collecting the message of each failing rule.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Validators;

public abstract class BaseValidator<T>
{
    public bool IsValid { get; private set; }
    public List<string> Errors = [];
    public string Error => Errors.Any() ? Errors[0] : string.Empty;

    private readonly List<(Func<T, bool> Rule, string Error)> _rules = new();

    protected void AddRule(Func<T, bool> rule, string error)
    {
        _rules.Add((rule, error));
    }

    /// <summary>
    /// When allErrors is false, the loop stops at the first failure. Validate never clears Errors,
    /// so failures from earlier calls stay in the list and keep IsValid false.
    /// </summary>
    public void Validate(T item, bool allErrors = true)
    {
        foreach (var rule in _rules)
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
