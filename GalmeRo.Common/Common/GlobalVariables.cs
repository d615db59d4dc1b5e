using Microsoft.IdentityModel.Tokens;

namespace GalmeRo.Common.Common
{
	public class GlobalVariables
	{
		/// <summary>
		/// A new random key is created each time the process starts, so anything signed with it
		/// becomes invalid after a restart and is not accepted by other instances. Two GUIDs give the
		/// 256 bits HMAC-SHA256 signing requires.
		/// </summary>
		public static readonly SymmetricSecurityKey SecurityKey = new([.. Guid.NewGuid().ToByteArray(), .. Guid.NewGuid().ToByteArray()]);
	}
}
