namespace Logic
{
	/// <summary>
	/// Flashes an object white for a moment. The flash is drawn by the engine, which this build
	/// does not have, so nothing is seen.
	/// </summary>
	public static class Flasher
	{
		public static void FlashWhite(DrawnObject obj)
		{
		}
	}
}
