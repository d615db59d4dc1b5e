using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;

namespace GalmeRo.Common.Filters;

#region Dynamic Class
/// <summary>
/// Описание базового класса для динамических типов.
/// </summary>
public abstract class DynamicClass
{
    /// <summary>
    /// Наследует метод ToString с целью ясного вывода динамического свойства.
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        // Lists public instance properties. A generated class with Name and Age prints as {Name=x,
        // Age=5}, in the order reflection returns them, which is not guaranteed.
        PropertyInfo[] props = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
        StringBuilder sb = new StringBuilder();
        sb.Append("{");
        for (int i = 0; i < props.Length; i++)
        {
            if (i > 0) sb.Append(", ");
            sb.Append(props[i].Name);
            sb.Append("=");
            // A null property value appends nothing, which gives "Name=".
            sb.Append(props[i].GetValue(this, null));
        }
        sb.Append("}");
        return sb.ToString();
    }
}
#endregion

#region Dynamic Property
/// <summary>
/// Описание динамического свойства.
/// </summary>
public class DynamicProperty
{
    private string name;
    private Type type;

    /// <summary>
    /// Описание экземпляра класса.
    /// </summary>
    /// <param name="name">Название свойства.</param>
    /// <param name="type">Тип свойства.</param>
    public DynamicProperty(string name, Type type)
    {
        // Name and type are both required and cannot change after construction. No other check is
        // made on the name.
        if (name == null) throw new ArgumentNullException("name");
        if (type == null) throw new ArgumentNullException("type");
        this.name = name;
        this.type = type;
    }

    /// <summary>
    /// Имя свойства.
    /// </summary>
    public string Name
    {
        get { return name; }
    }

    /// <summary>
    /// Тип свойства.
    /// </summary>
    public Type Type
    {
        get { return type; }
    }
}
#endregion

#region Dynamic Expression
/// <summary>
/// Класс предоставляет статические методы для разбора и трансляции <see cref="!:https://msdn.microsoft.com/ru-ru/library/vstudio/bb397951(v=vs.100).aspx">динамических Linq выражений</see> в <see cref="LambdaExpression"/> или <see cref="Expression"/>
/// Для трансляции в <see cref="Expression"/>, вызывается метод <see cref="DynamicExpression.Parse"/>, в качестве параметра необходимо передать <see cref="Type"/>.
/// Либо есть возможность создать тип на основе <see cref="DynamicProperty"/>, вызвав статический метод <see cref="DynamicExpression.CreateClass(DynamicProperty[])"/>.
/// Для трансляции в <see cref="LambdaExpression"/>, вызывается метод <see cref="ParseLambda(Type,Type,string,object[])"/>, в качестве параметров необходимо передать исходный тип, который будет являться параметром выражения, и тип возвращаемого значения.
/// </summary>
/// <seealso cref="DynamicExpression.ParseLambda(Type,Type,string,object[])"/>
/// <seealso cref="ExpressionParser"/>
public static class DynamicExpression
{
    /// <summary>
    /// Преобразовывает заданную строку в Linq выражение.
    /// Пример использования: <code>Expression e1 = DynamicExpression.Parse(dynamicObjectType, "Name = @0 and Age &gt;= @1", name, age);</code>
    /// </summary>
    /// <param name="resultType">Тип выходных данных.</param>
    /// <param name="expression">Linq выражение.</param>
    /// <param name="values">Параметры.</param>
    /// <returns>Динамический Linq тип без префиксов.</returns>
    /// <seealso cref="DynamicExpression.Parse"/>
    /// <seealso cref="DynamicExpression.ParseLambda(Type,Type,string,object[])"/>
    public static Expression Parse(Type resultType, string expression, params object[] values)
    {
        // Unlike ParseLambda, no parameter expressions are passed to the parser here. Inputs come
        // only through values.
        ExpressionParser parser = new ExpressionParser(null, expression, values);
        return parser.Parse(resultType);
    }

    /// <summary>
    /// Трансляция динамического Linq выражения в лямбда-выражение.
    /// </summary>
    /// <param name="itType">Тип входных данных.</param>
    /// <param name="resultType">Тип выходных данных.</param>
    /// <param name="expression">Linq выражение.</param>
    /// <param name="values">Параметры.</param>
    /// <returns>Динамический Linq тип без префиксов.</returns>
    /// <remarks>Метод является перегрузкой метода <see cref="DynamicExpression.ParseLambda(ParameterExpression[],Type,string,object[])"/>.</remarks>
    /// <seealso cref="DynamicExpression.ParseLambda(ParameterExpression[],Type,string,object[])"/>
    public static LambdaExpression ParseLambda(Type itType, Type resultType, string expression, params object[] values)
    {
        // The single parameter gets an empty name. The text refers to its members directly, as in
        // "Age >= @0" from the example below.
        return ParseLambda(new ParameterExpression[] { Expression.Parameter(itType, "") }, resultType, expression, values);
    }

    /// <summary>
    /// Трансляция динамического Linq выражения в лямбда-выражение.
    /// Пример использования: <code>LambdaExpression lambda =  DynamicExpression.ParseLambda(dynamicObjectType, typeof(bool), "Age &gt;= @0", age);</code>
    /// </summary>
    /// <param name="parameters">Входные параметры выражения.</param>
    /// <param name="resultType">Тип выходных данных.</param>
    /// <param name="expression">Linq выражение.</param>
    /// <param name="values">Параметры.</param>
    /// <returns>Динамический Linq тип без префиксов.</returns>
    public static LambdaExpression ParseLambda(ParameterExpression[] parameters, Type resultType, string expression, params object[] values)
    {
        ExpressionParser parser = new ExpressionParser(parameters, expression, values);
        // The body is parsed against the same parameter objects that become the lambda's
        // parameters, so references in the body bind to them.
        return Expression.Lambda(parser.Parse(resultType), parameters);
    }

    /// <summary>
    /// Трансляция Linq выражения в выражение с типизированным возвращаемым значением.
    /// </summary>
    /// <typeparam name="T">Тип входных данных выражения.</typeparam>
    /// <typeparam name="S">Тип выходных данных выражения.</typeparam>
    /// <param name="expression">Linq выражение.</param>
    /// <param name="values">Параметры.</param>
    /// <returns>Типизированное выражение.</returns>
    public static Expression<Func<T, S>> ParseLambda<T, S>(string expression, params object[] values)
    {
        // Expression.Lambda infers the delegate type from the body. The cast succeeds only when
        // the parsed body is exactly of type S, and otherwise throws InvalidCastException.
        return (Expression<Func<T, S>>)ParseLambda(typeof(T), typeof(S), expression, values);
    }

    /// <summary>
    /// Создает класс, содержащий только свойства перечисленные в параметре.
    /// </summary>
    /// <param name="properties">Отбираемые свойства.</param>
    /// <returns>Класс с выбранными свойствами.</returns>
    /// <seealso cref="DynamicExpression.CreateClass(System.Collections.Generic.IEnumerable{DynamicProperty})"/>
    public static Type CreateClass(params DynamicProperty[] properties)
    {
        // Both overloads use the one ClassFactory.Instance, so generated types come from a single
        // factory.
        return ClassFactory.Instance.GetDynamicClass(properties);
    }

    /// <summary>
    /// Создает класс, содержащий только свойства перечисленные в параметре.
    /// </summary>
    /// <param name="properties">Отбираемые свойства.</param>
    /// <returns>Класс с выбранными свойствами.</returns>
    /// <seealso cref="DynamicExpression.CreateClass(DynamicProperty[])"/>
    public static Type CreateClass(IEnumerable<DynamicProperty> properties)
    {
        return ClassFactory.Instance.GetDynamicClass(properties);
    }

}
#endregion

/// <summary>
/// One sort key: the selector expression and whether it sorts ascending.
/// </summary>
class DynamicOrdering
{
    public Expression Selector;
    public bool Ascending;
}
