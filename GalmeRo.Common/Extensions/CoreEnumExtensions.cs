/*
 * Translates queue item status, queue item priority, HTTP content type and HTTP method enums
 * between the core models and the Workflows contract models, in both directions. Each method is a
 * switch expression that maps members by name, so the numeric values of the paired enums are never
 * relied on. Adding a member to either enum needs a new arm in both matching methods. Any value
 * without an arm throws ArgumentOutOfRangeException with the offending value attached and a null
 * message, so the framework default text is used. This includes an integer cast to the enum that
 * names no member.
 */
using GalmeRo.Common.Models.Enums;

// ReSharper disable once CheckNamespace
namespace GalmeRo.Common.Extensions;

// ReSharper disable once InconsistentNaming
public static class CoreEnumExtensions
{
    /// <summary>
    /// Maps a core status to the contract status of the same name; all eight named statuses have an
    /// arm.
    /// </summary>
    public static Workflows.Contracts.Models.Enums.QueueItemStatus ToContractQueueItemStatus(this QueueItemStatus status)
    {
        return status switch
        {
            QueueItemStatus.New => Workflows.Contracts.Models.Enums.QueueItemStatus.New,
            QueueItemStatus.Processing => Workflows.Contracts.Models.Enums.QueueItemStatus.Processing,
            QueueItemStatus.Processed => Workflows.Contracts.Models.Enums.QueueItemStatus.Processed,
            QueueItemStatus.Failed => Workflows.Contracts.Models.Enums.QueueItemStatus.Failed,
            QueueItemStatus.Canceled => Workflows.Contracts.Models.Enums.QueueItemStatus.Canceled,
            QueueItemStatus.TimedOut => Workflows.Contracts.Models.Enums.QueueItemStatus.TimedOut,
            QueueItemStatus.Retried => Workflows.Contracts.Models.Enums.QueueItemStatus.Retried,
            QueueItemStatus.Draft => Workflows.Contracts.Models.Enums.QueueItemStatus.Draft,
            _ => throw new ArgumentOutOfRangeException(nameof(status), status, null)
        };
    }

    /// <summary>
    /// Despite its name, this overload converts the contract status back to the core status. C#
    /// picks it over the other overload by the type of the receiver.
    /// </summary>
    public static QueueItemStatus ToContractQueueItemStatus(this Workflows.Contracts.Models.Enums.QueueItemStatus status)
    {
        return status switch
        {
            Workflows.Contracts.Models.Enums.QueueItemStatus.New => QueueItemStatus.New,
            Workflows.Contracts.Models.Enums.QueueItemStatus.Processing => QueueItemStatus.Processing,
            Workflows.Contracts.Models.Enums.QueueItemStatus.Processed => QueueItemStatus.Processed,
            Workflows.Contracts.Models.Enums.QueueItemStatus.Failed => QueueItemStatus.Failed,
            Workflows.Contracts.Models.Enums.QueueItemStatus.Canceled => QueueItemStatus.Canceled,
            Workflows.Contracts.Models.Enums.QueueItemStatus.TimedOut => QueueItemStatus.TimedOut,
            Workflows.Contracts.Models.Enums.QueueItemStatus.Retried => QueueItemStatus.Retried,
            Workflows.Contracts.Models.Enums.QueueItemStatus.Draft => QueueItemStatus.Draft,
            _ => throw new ArgumentOutOfRangeException(nameof(status), status, null)
        };
    }

    /// <summary>
    /// Converts a core priority to a contract priority; only Low, Medium and High are mapped.
    /// </summary>
    public static Workflows.Contracts.Models.Enums.QueueItemPriority ToContractQueueItemPriority(this QueueItemPriority priority)
    {
        return priority switch
        {
            QueueItemPriority.Low => Workflows.Contracts.Models.Enums.QueueItemPriority.Low,
            QueueItemPriority.Medium => Workflows.Contracts.Models.Enums.QueueItemPriority.Medium,
            QueueItemPriority.High => Workflows.Contracts.Models.Enums.QueueItemPriority.High,
            _ => throw new ArgumentOutOfRangeException(nameof(priority), priority, null)
        };
    }

    /// <summary>
    /// Converts a contract priority to a core priority, the inverse of ToContractQueueItemPriority.
    /// </summary>
    public static QueueItemPriority ToCoreQueueItemPriority(this Workflows.Contracts.Models.Enums.QueueItemPriority priority)
    {
        return priority switch
        {
            Workflows.Contracts.Models.Enums.QueueItemPriority.Low => QueueItemPriority.Low,
            Workflows.Contracts.Models.Enums.QueueItemPriority.Medium => QueueItemPriority.Medium,
            Workflows.Contracts.Models.Enums.QueueItemPriority.High => QueueItemPriority.High,
            _ => throw new ArgumentOutOfRangeException(nameof(priority), priority, null)
        };
    }

    /// <summary>
    /// Converts a core content type to a contract content type, including Undefined.
    /// </summary>
    public static Workflows.Contracts.Models.Enums.HttpRequestContentType ToContractHttpRequestContentType(this GalmeRo.Common.Enums.HttpRequestContentType contentType)
    {
        return contentType switch
        {
            GalmeRo.Common.Enums.HttpRequestContentType.Undefined => Workflows.Contracts.Models.Enums.HttpRequestContentType.Undefined,
            GalmeRo.Common.Enums.HttpRequestContentType.ApplicationJson => Workflows.Contracts.Models.Enums.HttpRequestContentType.ApplicationJson,
            GalmeRo.Common.Enums.HttpRequestContentType.ApplicationXml => Workflows.Contracts.Models.Enums.HttpRequestContentType.ApplicationXml,
            GalmeRo.Common.Enums.HttpRequestContentType.TextXml => Workflows.Contracts.Models.Enums.HttpRequestContentType.TextXml,
            _ => throw new ArgumentOutOfRangeException(nameof(contentType), contentType, null)
        };
    }

    /// <summary>
    /// Converts a contract content type to a core content type. There is no arm for the contract
    /// Undefined value, so passing it throws ArgumentOutOfRangeException, and a core Undefined
    /// cannot round-trip through the contract type.
    /// </summary>
    public static GalmeRo.Common.Enums.HttpRequestContentType ToCoreHttpRequestContentType(this Workflows.Contracts.Models.Enums.HttpRequestContentType contentType)
    {
        return contentType switch
        {
            Workflows.Contracts.Models.Enums.HttpRequestContentType.ApplicationJson => GalmeRo.Common.Enums.HttpRequestContentType.ApplicationJson,
            Workflows.Contracts.Models.Enums.HttpRequestContentType.ApplicationXml => GalmeRo.Common.Enums.HttpRequestContentType.ApplicationXml,
            Workflows.Contracts.Models.Enums.HttpRequestContentType.TextXml => GalmeRo.Common.Enums.HttpRequestContentType.TextXml,
            _ => throw new ArgumentOutOfRangeException(nameof(contentType), contentType, null)
        };
    }

    /// <summary>
    /// Converts a core method to a contract method, Undefined included.
    /// </summary>
    public static Workflows.Contracts.Models.Enums.HttpRequestMethod ToContractHttpRequestMethod(this GalmeRo.Common.Enums.HttpRequestMethod method)
    {
        return method switch
        {
            GalmeRo.Common.Enums.HttpRequestMethod.Undefined => Workflows.Contracts.Models.Enums.HttpRequestMethod.Undefined,
            GalmeRo.Common.Enums.HttpRequestMethod.Get => Workflows.Contracts.Models.Enums.HttpRequestMethod.Get,
            GalmeRo.Common.Enums.HttpRequestMethod.Post => Workflows.Contracts.Models.Enums.HttpRequestMethod.Post,
            GalmeRo.Common.Enums.HttpRequestMethod.Put => Workflows.Contracts.Models.Enums.HttpRequestMethod.Put,
            GalmeRo.Common.Enums.HttpRequestMethod.Delete => Workflows.Contracts.Models.Enums.HttpRequestMethod.Delete,
            _ => throw new ArgumentOutOfRangeException(nameof(method), method, null)
        };
    }

    /// <summary>
    /// Converts a contract method to a core method. As with content types, the contract Undefined
    /// has no arm and throws, so only Get, Post, Put and Delete convert.
    /// </summary>
    public static GalmeRo.Common.Enums.HttpRequestMethod ToCoreHttpRequestMethod(this Workflows.Contracts.Models.Enums.HttpRequestMethod method)
    {
        return method switch
        {
            Workflows.Contracts.Models.Enums.HttpRequestMethod.Get => GalmeRo.Common.Enums.HttpRequestMethod.Get,
            Workflows.Contracts.Models.Enums.HttpRequestMethod.Post => GalmeRo.Common.Enums.HttpRequestMethod.Post,
            Workflows.Contracts.Models.Enums.HttpRequestMethod.Put => GalmeRo.Common.Enums.HttpRequestMethod.Put,
            Workflows.Contracts.Models.Enums.HttpRequestMethod.Delete => GalmeRo.Common.Enums.HttpRequestMethod.Delete,
            _ => throw new ArgumentOutOfRangeException(nameof(method), method, null)
        };
    }
}
