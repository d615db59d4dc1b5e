using GalmeRo.Workflows.Contracts.Models.Parameters;

namespace GalmeRo.Workflows.Migrator.Models;

/// <summary>
/// This is the older parameter shape. How Value is read depends on ValueSourceType: a literal for
/// InputValue, a reference for Result, and a comparison expression for Comparison.
/// </summary>
public sealed record ActivityParameter_v1
{
    /// <summary>
    /// Mandatory
    /// </summary>
    /// <remarks>
    /// Directly mapped with <seealso cref="ActivityInputAttribute.ParameterName"/>
    /// </remarks>
    public string Name { get; set; }

    /// <summary>
    /// Description to let the user know what this parameter is for
    /// </summary>
    /// <remarks>
    /// Directly mapped with <see cref="ActivityParameterAttribute.Description"/>
    /// </remarks>
    public string Description { get; set; }

    /// <summary>
    /// Value type
    /// </summary>
    public ActivityDataTypes ValueType { get; set; }

    /// <summary>
    /// Source of the value
    /// </summary>
    public ParameterSourceTypes ValueSourceType { get; set; }

    /// <summary>
    /// Value of the parameter when <see cref="ValueSourceType"/>. otherwise <see cref="ValueType"/> value should be ignored
    /// </summary>
    public string? Value { get; set; }

    /// <summary>
    /// Description is not set here and stays null even though it is declared non-nullable.
    /// </summary>
    public ActivityParameter_v1()
    {
        Name = string.Empty;
        ValueType = ActivityDataTypes.Undefined;
        Value = default;
        ValueSourceType = ParameterSourceTypes.Value;
    }

    public ActivityParameter_v1(string name, ActivityDataTypes type, string? value = default,
        ParameterSourceTypes valueSourceType = ParameterSourceTypes.Value)
    {
        Name = name;
        ValueType = type;
        Value = value;
        ValueSourceType = valueSourceType;
    }

    /// <summary>
    /// Helper method for creation of a new activity parameter as parameter value from another activities output result property
    /// </summary>
    /// <param name="name">Name of the parameter</param>
    /// <param name="activityId">Id of the activity in workflow</param>
    /// <param name="propertyName">Name of the output property in ActivityResult</param>
    /// <returns>Activity parameter model </returns>
    public static ActivityParameter_v1 CreateAsActivityParameter(string name, string activityId, string propertyName)
    {
        // Value takes the form "activityId:propertyName", for example "SendEmail_0:Status".
        // Readers split on the colon, so ids or names that contain a colon would make the value
        // ambiguous.
        return new ActivityParameter_v1
        {
            Name = name,
            ValueSourceType = ParameterSourceTypes.ActivityResult,
            ValueType = ActivityDataTypes.Text,
            Value = $"{activityId}:{propertyName}"
        };
    }

    /// <summary>
    /// Helper method for creation of a new activity parameter as 
    /// result comparison of output result property from another activity
    /// </summary>
    /// <param name="name">Name of the parameter</param>
    /// <param name="activityId">Id of the activity in workflow</param>
    /// <param name="propertyName">Name of the output property in ActivityResult</param>
    /// <param name="compareOperator">Comparison operator used in comparison</param>
    /// <param name="compareValue">Value to compare to</param>
    public static ActivityParameter_v1 CreateAsComparison(string name, string activityId, string propertyName,
        ComparisonOperators compareOperator, string compareValue)
    {
        // Value takes the form "activityId:propertyName:Operator:compareValue", for example
        // "A_1:Status:Equals:Done". The operator is stored as its enum name, so renaming an enum
        // member breaks stored values. The compareValue is the last segment and may itself contain
        // colons.
        return new ActivityParameter_v1
        {
            Name = name,
            ValueSourceType = ParameterSourceTypes.Comparison,
            ValueType = ActivityDataTypes.Text,
            Value = $"{activityId}:{propertyName}:{compareOperator.ToString()}:{compareValue}"
        };
    }
}
