using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Abstractions.Services.Bll
{
	/// <summary>
	/// Parameter reads used while a workflow runs.
	/// </summary>
	public interface IRpaParameterWorkflowService
	{
		/// <summary>
		/// Returns parameter value by id
		/// </summary>
		/// <param name="parameterId"></param>
		/// <param name="agentId"></param>
		/// <returns></returns>
		/// <exception cref="ArgumentException"></exception>
		/// <exception cref="InvalidOperationException"></exception>
		/// <exception cref="ArgumentOutOfRangeException"></exception>
		/// <exception cref="KeyNotFoundException"></exception>
		/// <exception cref="ObjectDisposedException"></exception>
		/// <exception cref="IndexOutOfRangeException"></exception>
		/// <exception cref="RpaParamValueException"></exception>
		Task<string> GetValueById(long parameterId, long? agentId);
	}
}
