using System;
using System.Text.RegularExpressions;

namespace GalmeRo.Workflows.Contracts.Models.Parameters;

/// <summary>
/// Represents a parameter that can be configured for an automation activity.
/// </summary>
public abstract record ActivityParameter(string Name, bool IsRequired)
{
    /// <summary>
    /// The name of the parameter.
    /// </summary>
    public string Name { get; init; } = Name;

    /// <summary>
    /// Whether or not the parameter is required when configuring the activity.
    /// </summary>
    public bool IsRequired { get; init; } = IsRequired;

    /// <summary>
    /// The unique identifier of the parameter.
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// Whether or not the parameter should be displayed on the parent activity block.
    /// </summary>
    public bool DisplayOnBlock { get; set; }

    /// <summary>
    /// Whether or not the parameter name should be displayed without any processing done - including trimming.
    /// </summary>
    public bool DisplayNameAsIs { get; set; } = true;

    /// <summary>
    /// The type of value source that the parameter will use. Currently supports any value, a specific activity's
    /// result, or a dynamic comparison.
    /// </summary>
    public virtual ParameterSourceTypes ValueSourceType => ParameterSourceTypes.Value;

#pragma warning disable S3218
    /// <summary>
    /// Creates a copy of the current instance.
    /// </summary>
    /// <returns>
    /// A copy of the instance.
    /// </returns>
    public abstract ActivityParameter Copy();
#pragma warning restore S3218

    /// <summary>
    /// Defines a parameter that uses the result from an activity.
    /// </summary>
    /// <param name="Name">The name of the parameter.</param>
    /// <param name="IsRequired">Whether the parameter is required or not.</param>
    public sealed record ActivityResultPropParameter(string Name, bool IsRequired)
        : ActivityParameter(Name, IsRequired)
    {
        /// <inheritdoc />
        public override ParameterSourceTypes ValueSourceType => ParameterSourceTypes.ActivityResult;

        /// <summary>
        /// The value property for getting the result.
        /// </summary>
        public ActivityResultParameter? Value { get; set; }

        /// <inheritdoc />
        public override ActivityResultPropParameter Copy() => new(this);
    }

    /// <summary>
    /// Defines a multi-line text parameter that supports rich text editing with tagging capabilities. This parameter
    /// allows for advanced text input with the ability to insert activity result placeholders and format text
    /// using rich text features such as bold, italic, underline, headings, code blocks, and other formatting options.
    /// </summary>
    /// <remarks>
    /// This parameter type extends the capabilities of <see cref="RichTextParameter" /> by providing content
    /// validation through regex patterns and optional clipboard behavior control. Like <see cref="RichTextParameter" />, it automatically
    /// generates a PlainText property that strips HTML tags from the rich text value, making the content suitable
    /// for contexts that require plain text. The tagging system enables users to insert dynamic values from other
    /// activities, and the validation features help ensure data integrity while maintaining the flexibility of rich
    /// text content.
    /// </remarks>
    /// <param name="Name">The name of the parameter.</param>
    /// <param name="IsRequired">Whether the parameter is required or not.</param>
    /// <param name="MaxLength">The maximum length of the text.</param>
    public sealed record AdvancedTextParameter(string Name, bool IsRequired, int? MaxLength = null)
        : ActivityParameter(Name, IsRequired),
            ITaggedTextParameter
    {
        /// <summary>
        /// The maximum length of the text.
        /// </summary>
        public int? MaxLength { get; init; } = MaxLength;

        /// <summary>
        /// The value property for getting the result.
        /// </summary>
        public string? Value { get; set; }

        /// <summary>
        /// The default value if no other value is included.
        /// </summary>
        public string? DefaultValue { get; set; }

        /// <summary>
        /// The pattern used to validate the text.
        /// </summary>
        public Regex? Pattern { get; set; }

        /// <summary>
        /// The key for the validation message.
        /// </summary>
        public string? ValidationMessageKey { get; set; }

        /// <summary>
        /// Whether or not this parameter should paste only plain text from the clipboard.
        /// </summary>
        public bool PasteOnlyPlainTextFromClipboard { get; set; }

        /// <inheritdoc />
        public override AdvancedTextParameter Copy() => new(this);
    }

    /// <summary>
    /// Defines a parameter that can be set to true or false.
    /// </summary>
    /// <param name="Name">The name of the parameter.</param>
    /// <param name="IsRequired">Whether the parameter is required or not.</param>
    public sealed record BooleanParameter(string Name, bool IsRequired) : ActivityParameter(Name, IsRequired)
    {
        /// <summary>
        /// The value property for getting the result.
        /// </summary>
        public bool? Value { get; set; }

        /// <summary>
        /// The default value of the parameter.
        /// </summary>
        public bool? DefaultValue { get; set; }

        /// <inheritdoc />
        public override BooleanParameter Copy() => new(this);
    }

    /// <summary>
    /// Defines a parameter for selecting a target child Work activity.
    /// </summary>
    /// <param name="Name">The name of the parameter.</param>
    /// <param name="IsRequired">Whether or not the parameter is required.</param>
    /// <param name="ShowChildTaskParams">Whether or not to show the child task parameters that are used as inputs to the Run Work child
    /// activity it is assigned to.</param>
    public sealed record ChildRunWorkActivityParameter(string Name, bool IsRequired, bool ShowChildTaskParams)
        : ActivityParameter(Name, IsRequired)
    {
        /// <summary>
        /// Whether or not to show the child task parameters that are used as inputs to the Run Work child activity
        /// it is assigned to.
        /// </summary>
        public bool ShowChildTaskParams { get; init; } = ShowChildTaskParams;

        /// <summary>
        /// The activity that was chosen to run, if one was chosen at all.
        /// </summary>
        public Guid? TargetActivityId { get; set; }

        /// <inheritdoc />
        public override ChildRunWorkActivityParameter Copy() => new(this);
    }

    /// <summary>
    /// Defines a parameter that is used for dynamic comparison and will be evaluated to produce a Boolean value.
    /// </summary>
    /// <param name="Name">The name of the parameter.</param>
    /// <param name="IsRequired">Whether or not the parameter is required.</param>
    /// <param name="ActivityResult">The result to compare the optional value with.</param>
    /// <param name="Operator">The comparison operator.</param>
    public sealed record ConditionParameter(
        string Name,
        bool IsRequired,
        ActivityResultParameter? ActivityResult,
        ComparisonOperators Operator = ComparisonOperators.Equal)
        : ActivityParameter(Name, IsRequired)
    {
        /// <inheritdoc />
        public override ParameterSourceTypes ValueSourceType => ParameterSourceTypes.Comparison;

        /// <summary>
        /// The result to be used in the dynamic comparison.
        /// </summary>
        public ActivityResultParameter? ActivityResult { get; set; } = ActivityResult;

        /// <summary>
        /// The comparison operator.
        /// </summary>
        public ComparisonOperators Operator { get; set; } = Operator;

        /// <summary>
        /// An optional value to be used in the dynamic comparison.
        /// If we are comparing a DateTime value then the value is an ISO 8601 formatted string.
        /// If we are comparing a String value the value is a string.
        /// If we are comparing a Boolean value then the value is null.
        /// If we are comparing a Number value then the value is a number.
        /// </summary>
        public string? ComparisonValue { get; set; }

        /// <inheritdoc />
        public override ConditionParameter Copy() => new(this);
    }

    /// <summary>
    /// Defines a parameter that can be set to any particular date and time value (or empty).
    /// </summary>
    /// <param name="Name">The name of the parameter.</param>
    /// <param name="IsRequired">Whether the parameter is required or not.</param>
    public sealed record DateTimeParameter(string Name, bool IsRequired) : ActivityParameter(Name, IsRequired)
    {
        /// <summary>
        /// The value property for getting the result.
        /// </summary>
        public DateTime? Value { get; set; }

        /// <summary>
        /// The default value of the parameter.
        /// </summary>
        public DateTime? DefaultValue { get; set; }

        /// <inheritdoc />
        public override DateTimeParameter Copy() => new(this);
    }

    /// <summary>
    /// Defines a parameter that is used for email filtering.
    /// </summary>
    /// <param name="Name">The name of the parameter.</param>
    /// <param name="IsRequired">Whether or not the parameter is required.</param>
    /// <param name="FilterField">The filter to use.</param>
    public sealed record EmailFilterParameter(
        string Name,
        bool IsRequired,
        EmailFilterConditions FilterField = EmailFilterConditions.FromContains)
        : ActivityParameter(Name, IsRequired)
    {
        /// <inheritdoc />
        public override ParameterSourceTypes ValueSourceType => ParameterSourceTypes.EmailFilter;

        /// <summary>
        /// The filter to apply to the email value.
        /// </summary>
        public EmailFilterConditions FilterField { get; set; } = FilterField;

        /// <summary>
        /// An optional value to be used in the dynamic comparison.
        /// </summary>
        public string? ComparisonValue { get; set; }

        /// <inheritdoc />
        public override EmailFilterParameter Copy() => new(this);
    }

    /// <summary>
    /// Defines a multi-line text parameter that supports activity result placeholders and tagging. This parameter allows
    /// for more complex text input compared to a single line text parameter, with the ability to insert dynamic values
    /// from other activity results using placeholder syntax. Optionally the max number of lines can be specified.
    /// </summary>
    /// <remarks>
    /// The tagging functionality enables users to insert activity result values within the text using a special
    /// syntax, which will be replaced with the actual values when the automation runs.
    /// </remarks>
    /// <param name="Name">The name of the parameter.</param>
    /// <param name="IsRequired">Whether the parameter is required or not.</param>
    /// <param name="MaxLength">The maximum length of the text.</param>
    /// <param name="MaxLines">The maximum number of lines allowed.</param>
    public sealed record MultilineTextParameter(
        string Name,
        bool IsRequired,
        int? MaxLength = null,
        int? MaxLines = null)
        : ActivityParameter(Name, IsRequired)
    {
        /// <summary>
        /// The maximum length of the text.
        /// </summary>
        public int? MaxLength { get; init; } = MaxLength;

        /// <summary>
        /// The maximum number of lines allowed.
        /// </summary>
        public int? MaxLines { get; init; } = MaxLines;

        /// <summary>
        /// The value property for getting the result.
        /// </summary>
        public string? Value { get; set; }

        /// <summary>
        /// The default value if no other value is included.
        /// </summary>
        public string? DefaultValue { get; set; }

        /// <inheritdoc />
        public override MultilineTextParameter Copy() => new(this);
    }

    /// <summary>
    /// Defines a parameter that can have its source varied by the user.
    /// </summary>
    /// <param name="Name">The name of the parameter.</param>
    /// <param name="IsRequired">Whether the parameter is required or not.</param>
    /// <param name="SourceType">Whether the source type type is value or a reference to another activity.</param>
    /// <param name="AllowClear">Whether or not the parameter supports being cleared or not.</param>
    public sealed record MultisourceParameter : ActivityParameter
    {
        /// <inheritdoc />
        /// <param name="Name">The name of the parameter.</param>
        /// <param name="IsRequired">Whether the parameter is required or not.</param>
        /// <param name="SourceType">Whether the source type type is value or a reference to another activity.</param>
        /// <param name="AllowClear">Whether or not the parameter supports being cleared or not.</param>
        public MultisourceParameter(string Name, bool IsRequired, ParameterSourceTypes SourceType, bool AllowClear)
            : base(Name, IsRequired)
        {
            this.SourceType = SourceType;
            // AllowClear is init-only, so after construction it can change only through a
            // with-expression or a copy, never through plain assignment. It is a non-nullable bool
            // here, unlike the nullable AllowClear on PlainTextParameter, so it always holds an
            // explicit true or false. Code shared between the two types cannot treat a missing
            // value the same way on both.
            this.AllowClear = AllowClear;
        }

        /// <summary>
        /// Whether the source type type is value or a reference to another activity. For released packages, the only possible
        /// values are ParameterSourceTypes.Value and ParameterSourceTypes.ActivityResult.
        /// </summary>
        public ParameterSourceTypes SourceType { get; init; }

        /// <summary>
        /// Whether or not the parameter supports being cleared.
        /// </summary>
        public bool AllowClear { get; init; }

        /// <inheritdoc />
        public override ParameterSourceTypes ValueSourceType => SourceType;

        /// <summary>
        /// The value property for getting the result.
        /// </summary>
        public string? Value { get; set; }

        /// <summary>
        /// The result of some prior activity, if any.
        /// </summary>
        public ActivityResultParameter? ActivityResult { get; set; }

        /// <summary>
        /// Whether or not the parameter has an editable name.
        /// </summary>
        public bool IsNameEditable { get; set; }

        /// <inheritdoc />
        public override MultisourceParameter Copy() => new(this);
    }

    /// <summary>
    /// Defines a parameter that can be set to an integer value within a specified range.
    /// In the UI it will be treated with specialized controls for number formatting, and it can come with a specific unit type
    /// attached to the definition.
    /// </summary>
    /// <param name="Name">The name of the parameter.</param>
    /// <param name="IsRequired">Whether the parameter is required or not.</param>
    /// <param name="Min">The minimum valid value for the parameter.</param>
    /// <param name="Max">The maximum valid value for the parameter.</param>
    public sealed record PlainNumberParameter(
        string Name,
        bool IsRequired,
        int? Min = null,
        int? Max = null)
        : ActivityParameter(Name, IsRequired)
    {
        /// <summary>
        /// The minimum valid value for the parameter.
        /// </summary>
        public int? Min { get; init; } = Min;

        /// <summary>
        /// The maximum valid value for the parameter.
        /// </summary>
        public int? Max { get; init; } = Max;

        /// <summary>
        /// The value property for getting the result.
        /// </summary>
        public int? Value { get; set; }

        /// <summary>
        /// The default value if no other value is included.
        /// </summary>
        public int? DefaultValue { get; set; }

        /// <inheritdoc />
        public override PlainNumberParameter Copy() => new(this);
    }

    /// <summary>
    /// Defines a simple text parameter that supports activity result placeholders.
    /// </summary>
    /// <param name="Name">The name of the parameter.</param>
    /// <param name="IsRequired">Whether the parameter is required or not.</param>
    /// <param name="MaxLength">The maximum length of the text.</param>
    /// <param name="AllowClear">Whether or not the parameter supports being cleared or not.</param>
    public sealed record PlainTextParameter(
        string Name,
        bool IsRequired,
        int? MaxLength = null,
        bool? AllowClear = null)
        : ActivityParameter(Name, IsRequired)
    {
        /// <summary>
        /// The maximum length of the text.
        /// </summary>
        public int? MaxLength { get; init; } = MaxLength;

        /// <summary>
        /// Whether or not the parameter supports being cleared or not.
        /// </summary>
        public bool? AllowClear { get; init; } = AllowClear;

        /// <summary>
        /// The value property for getting the result.
        /// </summary>
        public string? Value { get; set; }

        /// <summary>
        /// The default value if no other value is included.
        /// </summary>
        public string? DefaultValue { get; set; }

        /// <inheritdoc />
        public override PlainTextParameter Copy() => new(this);
    }

    /// <summary>
    /// Defines a rich text parameter that supports activity result placeholders and optional tagging.
    /// </summary>
    /// <remarks>
    /// Unlike other text parameters that primarily handle plain text, this parameter supports rich text formatting
    /// including bold, italic, underline, headings, code blocks, and various alignment options. Like the
    /// <see cref="ITaggedTextParameter" />-derived <see cref="AdvancedTextParameter" />,
    /// it also supports tag replacement for dynamic content substitution with other activity results. When accessing
    /// the PlainText property, dynamic tags are replaced with their associated value and HTML tags are stripped from
    /// the rich text.
    /// </remarks>
    /// <param name="Name">The name of the parameter.</param>
    /// <param name="IsRequired">Whether the parameter is required or not.</param>
    /// <param name="MaxLength">The maximum length of the text.</param>
    public sealed record RichTextParameter(string Name, bool IsRequired, int? MaxLength = null)
        : ActivityParameter(Name, IsRequired),
            ITaggedTextParameter
    {
        /// <summary>
        /// The maximum length of the text.
        /// </summary>
        public int? MaxLength { get; init; } = MaxLength;

        /// <summary>
        /// The value property for getting the result.
        /// </summary>
        public string? Value { get; set; }

        /// <summary>
        /// The default value if no other value is included.
        /// </summary>
        public string? DefaultValue { get; set; }

        /// <inheritdoc />
        public override RichTextParameter Copy() => new(this);
    }

    /// <summary>
    /// Defines a text parameter that supports activity result placeholders and limits access to reading only.
    /// </summary>
    /// <param name="Name">The name of the parameter.</param>
    /// <param name="IsRequired">Whether the parameter is required or not.</param>
    /// <param name="MaxLength">The maximum length of the text.</param>
    public sealed record SecureTextParameter(string Name, bool IsRequired, int? MaxLength = null)
        : ActivityParameter(Name, IsRequired)
    {
        /// <summary>
        /// The maximum length of the text.
        /// </summary>
        public int? MaxLength { get; init; } = MaxLength;

        /// <summary>
        /// The value property for getting the result.
        /// </summary>
        public string? Value { get; set; }

        /// <inheritdoc />
        public override SecureTextParameter Copy() => new(this);
    }

    /// <summary>
    /// Defines a parameter that provides a selection from a dynamic data source.
    /// </summary>
    /// <param name="Name">The name of the parameter.</param>
    /// <param name="IsRequired">Whether the parameter is required or not.</param>
    /// <param name="AllowClear">Whether or not the parameter supports being cleared or not.</param>
    /// <param name="SourceType">Whether a list value or a reference to another activity is the source option.</param>
    /// <param name="AllowCustomText">Whether or not to allow free-form text entry.</param>
    public sealed record SelectorParameter<TSelectorData> : ActivityParameter
        where TSelectorData : SelectorData, new()
    {
        /// <inheritdoc />
        /// <param name="Name">The name of the parameter.</param>
        /// <param name="IsRequired">Whether the parameter is required or not.</param>
        /// <param name="AllowClear">Whether or not the parameter supports being cleared or not.</param>
        /// <param name="SourceType">Whether a list value or a reference to another activity is the source option.</param>
        /// <param name="AllowCustomText">Whether or not to allow free-form text entry.</param>
        public SelectorParameter(string Name, bool IsRequired, ParameterSourceTypes SourceType, bool AllowClear, bool AllowCustomText = false)
            : base(Name, IsRequired)
        {
            // The same shadowing rule applies here: without "this.", these lines would assign the
            // constructor parameters to themselves and leave every property at its default.
            // ValueSourceType returns SourceType directly, so this assignment alone decides
            // whether the selection comes from Value or from an activity result. No check ties
            // SourceType to the values the property documentation lists, so any
            // ParameterSourceTypes member passed in is stored as given. Copy() uses the record's
            // copy constructor, which bypasses this constructor and copies all three init-only
            // properties along with Value. Value is the same TSelectorData instance in both
            // records after a copy, not a separate one.
            this.SourceType = SourceType;
            // Stored as a plain bool, with no nullable state. It is part of record equality, so
            // flipping it makes two otherwise identical selectors compare as different.
            this.AllowClear = AllowClear;
            // AllowCustomText defaults to false in the signature, so existing callers that pass
            // only four arguments get a list-only selector. A true value lets Value hold text that
            // matches none of the listed options. Consumers of Value should not assume it is one
            // of those options when this flag is set. Like the other two properties, it is
            // init-only and included in value equality.
            this.AllowCustomText = AllowCustomText;
        }

        /// <summary>
        /// Whether the source type type is picker or a reference to another activity. For released packages, the only possible
        /// values are ParameterSourceTypes.List and ParameterSourceTypes.ActivityResult.
        /// </summary>
        public ParameterSourceTypes SourceType { get; init; }

        /// <summary>
        /// Whether or not the parameter supports being cleared or not.
        /// </summary>
        public bool AllowClear { get; init; }

        /// <summary>
        /// If true, the user can input a value that is not in the list of options.
        /// </summary>
        public bool AllowCustomText { get; init; }

        /// <inheritdoc />
        public override ParameterSourceTypes ValueSourceType => SourceType;

        /// <summary>
        /// The value property for getting the result.
        /// </summary>
        public TSelectorData? Value { get; set; }

        /// <inheritdoc />
        public override SelectorParameter<TSelectorData> Copy() => new(this);
    }
}
