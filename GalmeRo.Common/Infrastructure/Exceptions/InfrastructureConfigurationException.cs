/*
 * Exception type for infrastructure configuration errors, derived from ApplicationException. Its
 * three constructors only pass the message and inner exception to the base class.
 */
using System;

namespace GalmeRo.Common.Infrastructure.Exceptions;

/// <summary>
/// Исключение конфигурации инфраструктуры
/// </summary>
public class InfrastructureConfigurationException : ApplicationException
{
    public InfrastructureConfigurationException() { }
    public InfrastructureConfigurationException(string message) : base(message) { }
    public InfrastructureConfigurationException(string message, Exception inner) : base(message, inner) { }
}
