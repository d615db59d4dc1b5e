/*
 * Wraps one parameter value for a workflow activity in nested records that derive from the
 * abstract SelectorData, so callers can hold any of them through the base type and tell the cases
 * apart by runtime type. Each case pairs a positional constructor with a parameterless one that
 * supplies a default, exposes its value as a settable property, and overrides ToString to return
 * only the wrapped value's text.
 */
using System;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Workflows.Contracts.Models.Parameters
{
    /// <summary>
    /// Represents a specialized data type containing a value to be passed to a WorkflowActivity as a parameter.
    /// </summary>
    /// <remarks>Use SelectorData to encapsulate parameter values of different types when invoking or configuring WorkflowActivities.
    /// This class is typically used to simplify parameter passing and type handling in workflow scenarios.</remarks>
    public abstract record SelectorData
    {
        /// <summary>
        /// Record equality compares both the runtime type and Value, so LongData(5) equals another
        /// LongData(5) but never a different SelectorData case.
        /// </summary>
        public record LongData(long Value) : SelectorData
        {
            /// <summary>
            /// Chains to the positional constructor with 0, so an instance can be created without
            /// arguments and then filled through the setter.
            /// </summary>
            public LongData() : this(0L) { }
            /// <summary>
            /// Redeclaring the positional property with a plain setter replaces the compiler's
            /// init-only one, so Value stays mutable after construction while Deconstruct and
            /// equality still use it.
            /// </summary>
            public long Value { get; set; } = Value;
            /// <summary>
            /// Replaces the record's generated text, so LongData(42) prints "42" rather than a
            /// property listing.
            /// </summary>
            public override string ToString() => Value.ToString();
        }

        public record StringData(string Value) : SelectorData
        {
            public StringData() : this("") { }
            public string Value { get; set; } = Value;
            public override string ToString() => Value.ToString();
        }

        public record GuidData(Guid Value) : SelectorData
        {
            public GuidData() : this(Guid.Empty) { }
            public Guid Value { get; set; } = Value;
            public override string ToString() => Value.ToString();
        }

        public record ActivityResultParameterData(ActivityResultParameter Result) : SelectorData
        {
            public ActivityResultParameterData() : this(new ActivityResultParameter()) { }
            public ActivityResultParameter Result { get; set; } = Result;
            /// <summary>
            /// Shows the result's name instead of the whole ActivityResultParameter.
            /// </summary>
            public override string ToString() => Result.ResultName;
        }

        public record QueueItemStatusData(QueueItemStatus Status) : SelectorData
        {
            /// <summary>
            /// The parameterless default case is QueueItemStatus.New.
            /// </summary>
            public QueueItemStatusData() : this(QueueItemStatus.New) { }
            public QueueItemStatus Status { get; set; } = Status;
            public override string ToString() => Status.ToString();
        }

        public record QueueItemPriorityData(QueueItemPriority Priority) : SelectorData
        {
            public QueueItemPriorityData() : this(QueueItemPriority.Medium) { }
            public QueueItemPriority Priority { get; set; } = Priority;
            public override string ToString() => Priority.ToString();
        }

        public record QueueItemStatusProcessingData(QueueItemStatusProcessing ItemStatus) : SelectorData
        {
            public QueueItemStatusProcessingData() : this(QueueItemStatusProcessing.Processed) { }
            public QueueItemStatusProcessing ItemStatus { get; set; } = ItemStatus;
            public override string ToString() => ItemStatus.ToString();
        }

        public record HttpRequestMethodData(Enums.HttpRequestMethod RequestMethod) : SelectorData
        {
            public HttpRequestMethodData() : this(Enums.HttpRequestMethod.Undefined) { }
            public Enums.HttpRequestMethod RequestMethod { get; set; } = RequestMethod;
            /// <summary>
            /// Enum ToString yields the member name, or the plain number when the stored value
            /// matches no named member.
            /// </summary>
            public override string ToString() => RequestMethod.ToString();
        }

        public record HttpRequestContentTypeData(Enums.HttpRequestContentType ContentType) : SelectorData
        {
            public HttpRequestContentTypeData() : this(Enums.HttpRequestContentType.Undefined) { }
            public Enums.HttpRequestContentType ContentType { get; set; } = ContentType;
            public override string ToString() => ContentType.ToString();
        }
    }
}
