namespace Calsavex.NIS.Client.Permissions.Saik.GroupsAndTimezones
{
	/// <summary>
	/// What the SAIK objects' CompareTo returns when the edited copy differs from the server's.
	/// </summary>
	internal static class DifferenceLevel
	{
		public const int Modified = 1;
	}
}
