using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;

namespace GalmeRo.Common.Filters;

/// <summary>
/// Creates the classes of DynamicExpression.CreateClass through System.Linq.Dynamic.Core's class
/// factory, which keeps one generated type per property set.
/// </summary>
internal sealed class ClassFactory
{
    public static readonly ClassFactory Instance = new();

    private ClassFactory()
    {
    }

    public Type GetDynamicClass(IEnumerable<DynamicProperty> properties)
    {
        return DynamicClassFactory.CreateType(
            properties.Select(p => new System.Linq.Dynamic.Core.DynamicProperty(p.Name, p.Type)).ToList());
    }
}
