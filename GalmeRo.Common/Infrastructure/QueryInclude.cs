using Microsoft.EntityFrameworkCore.Query;
using System;
using System.Linq;

namespace GalmeRo.Common.Infrastructure;

/// <summary>
/// Класс, описывающий Include-параметр
/// </summary>
/// <typeparam name="TEntity">Тип сущности, к которой применяется Include-параметр</typeparam>
public sealed class QueryInclude<TEntity>
{
	/// <summary>
	/// Включает в выборку пустой кастомизированный Include-параметр
	/// </summary>
	public static QueryInclude<TEntity> Empty() =>
		new()
		{
			UseDefault = false,
			Includes = null
		};

	/// <summary>
	/// Использовать дефолтный Include-параметр, описанный в классе-репозитории
	/// </summary>
	public static QueryInclude<TEntity> Default() =>
		new()
		{
			UseDefault = true,
			Includes = null
		};

	/// <summary>
	/// Включает в выборку кастомизированный Include-параметр
	/// </summary>
	public static QueryInclude<TEntity> Define(Func<IQueryable<TEntity>, IIncludableQueryable<TEntity, object>> includes) =>
		new()
		{
			UseDefault = false,
			Includes = includes
		};

	/// <summary>
	/// Кастомизированный Include-параметр
	/// </summary>
	public Func<IQueryable<TEntity>, IIncludableQueryable<TEntity, object>> Includes { get; private set; }

	/// <summary>
	/// Применить умолчательный Include-параметр
	/// </summary>
	public bool UseDefault { get; private set; } = true;
}
