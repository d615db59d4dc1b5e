using System;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;

namespace GalmeRo.Common.Filters;

/// <summary>
/// The parser behind DynamicExpression: it hands the text to System.Linq.Dynamic.Core's parser
/// with the default parsing settings. Parameters may be null when the text uses only values.
/// </summary>
internal sealed class ExpressionParser
{
    private readonly System.Linq.Dynamic.Core.Parser.ExpressionParser _parser;

    public ExpressionParser(ParameterExpression[] parameters, string expression, object[] values)
    {
        _parser = new System.Linq.Dynamic.Core.Parser.ExpressionParser(parameters, expression, values, ParsingConfig.Default);
    }

    public Expression Parse(Type resultType)
    {
        return _parser.Parse(resultType);
    }
}
