namespace Quasaren.Pos
{
	/// <summary>
	/// Rozdajnik obslugujacy typ danych pos
	/// </summary>
	public enum PosTextType { Standard, ANPR }
}
