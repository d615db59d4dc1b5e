namespace GalmeRo.Common.ViewModels.Lists
{
	/// <summary>
	/// Minimal user reference embedded in audit rows and filtered through the User column.
	/// </summary>
	public class UserListItem
	{
		/// <summary>
		/// Идентификатор
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// Имя пользователя
		/// </summary>
		public string Name { get; set; }
	}
}
