/*
 * Holds a validation message tied to a block's id and name.
 */
namespace GalmeRo.Common.Blocks
{
	public class BlockValidationResult
	{
		public string Id { get; set; }
		public string BlockName { get; set; }
		public string ValidationMessage { get; set; }
	}
}
