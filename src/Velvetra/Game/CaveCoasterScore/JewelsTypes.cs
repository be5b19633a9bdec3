namespace Velvetra.Game.CaveCoasterScore
{
	/// <summary>
	/// The jewels in the order they are filled; Kron is the last.
	/// </summary>
	public enum JewelsTypes
	{
		Ring,
		Brooch,
		Earring,
		Necklace,
		Tiara,
		Kron
	}
}
