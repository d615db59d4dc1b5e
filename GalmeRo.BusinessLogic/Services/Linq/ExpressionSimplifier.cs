/*
 * Simplify finds every sub-tree of an expression that contains no parameter and replaces each
 * topmost one with a constant holding its computed value. ParameterlessExpressionSearcher runs
 * first and collects those nodes bottom-up into a set. ParameterlessExpressionEvaluator then
 * rewrites the same tree and compiles only the nodes found in that set. The two visitors must run
 * in this order, on the same tree instance.
 */
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Services.Linq;

/// <summary>
/// Provides class to simplify an expression containing parameterless constants
/// </summary>
public static class ExpressionSimplifier
{
	/// <summary>
	/// Evaluates parameter-less sub-trees in a given <paramref name="expression"/>.
	/// </summary>
	/// <param name="expression">The expression to simplify.</param>
	public static Expression Simplify(Expression expression)
	{
		var parameterlessExpressionSearcher = new ParameterlessExpressionSearcher();
		// traverse the tree
		parameterlessExpressionSearcher.Visit(expression);
		// evaluate parameterless expressions
		var parameterlessExpressionEvaluator = new ParameterlessExpressionEvaluator(parameterlessExpressionSearcher.ParameterlessExpressions);
		// The evaluator stops descending at the first collected node, so its collected children
		// are folded into it rather than evaluated on their own.
		return parameterlessExpressionEvaluator.Visit(expression);
	}

	/// <summary>
	/// The rewritten tree is cast back to the caller's lambda type.
	/// </summary>
	public static Expression<T> Simplify<T>(this Expression<T> expression)
		=> (Expression<T>)Simplify(expression as Expression);
}

internal sealed class ParameterlessExpressionEvaluator(HashSet<Expression> parameterlessExpressions) : ExpressionVisitor
{
	private readonly HashSet<Expression> _parameterlessExpressions = parameterlessExpressions;

	public override Expression Visit(Expression? node)
	{
		return node != null && _parameterlessExpressions.Contains(node) ? Evaluate(node) : base.Visit(node)!;
	}

	private static Expression Evaluate(Expression node)
	{
		// An existing constant is returned as is, so no needless lambda is compiled.
		if (node.NodeType == ExpressionType.Constant)
		{
			return node;
		}

		var lambda = Expression.Lambda(node);
		var compiledLambda = lambda.Compile();
		var invocation = compiledLambda.DynamicInvoke(null);

		// Passing node.Type keeps the declared type; a null result or a subclass value would
		// otherwise change the node's type.
		return Expression.Constant(invocation, node.Type);
	}
}

internal sealed class ParameterlessExpressionSearcher : ExpressionVisitor
{
	public HashSet<Expression> ParameterlessExpressions { get; } = [];

	private bool containsParameter = false;

	public override Expression Visit(Expression node)
	{
		// The outer flag is saved and reset so that only this node's own children decide whether
		// the node is parameterless.
		bool originalContainsParameter = containsParameter;
		containsParameter = false;
		_ = base.Visit(node);
		if (!containsParameter)
		{
			// A parameter has no children, so it reaches this branch and marks itself; enclosing
			// nodes then see the flag.
			if (node != null && node.NodeType == ExpressionType.Parameter)
			{
				containsParameter = true;
			}
			else
			{
				_ = ParameterlessExpressions.Add(node!);
			}
		}

		// The result is ORed into the restored flag, so the parent learns whether any child
		// contained a parameter. In x.Id == c.Value, for example, c.Value is collected, while x.Id
		// and the comparison are not.
		containsParameter |= originalContainsParameter;
		return node!;
	}
}
