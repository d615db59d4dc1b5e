/*
 * Exposes the current moment and today's date as properties that implementations supply.
 */
using System;

namespace Master.Common
{
    public interface IDateTimeProvider
    {
        DateTime Now { get; }
        DateTime Today { get; }
    }
}
