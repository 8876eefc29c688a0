namespace Quasaren.Pos.Interfaces
{
	/// <summary>
	/// Wymagania posiadania nmsid i flagi zaznaczenia z folderu QuasarenNode
	/// </summary>
	public interface INodeCheck
	{
		/// <summary>
		/// Czy jest ustawione jako Check
		/// </summary>
		bool Check { get; set; }
		/// <summary>
		/// Id nmsa
		/// </summary>
		int QuasarenId { get; set; }
	}
}
