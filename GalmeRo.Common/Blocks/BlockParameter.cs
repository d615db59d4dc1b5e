/*
 * Holds one parameter's name, value and the source it comes from.
 */
namespace GalmeRo.Common.Blocks
{
	public class BlockParameter
	{
		public ParameterSource ParameterSource { get; set; }
		public string ParameterSourceId { get; set; }
		public string ParameterName { get; set; }
		public string Value { get; set; }
	}
}
