/*
 * Declares reading an RPA parameter's value or credential, optionally for one agent, and writing a
 * value back that returns a parameter.
 */
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Services.Bll
{
	public interface IRpaParameterBaseService
	{
		Task<string> GetValue(RpaParameter rpaParameter, long? agentId);


		Task<string> GetCredential(RpaParameter rpaParameter, long? agentId);

		/// <summary>
		/// description and type default to null when omitted.
		/// </summary>
		Task<RpaParameter> SetValueToDataAsync(RpaParameter rpaParameter, string value, string description = null, DataType? type = null);
	}
}
