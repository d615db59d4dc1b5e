// Stands in for Elsa 3 (Elsa.Features): the module that AddElsa hands to its configuration callback.

namespace Elsa.Features.Services;

public interface IModule
{
}

internal sealed class Module : IModule
{
}
