/// <summary>
/// The camp objects' animations. They are the engine's drawing, which this build does not have: a
/// played animation is only counted.
/// </summary>
public static class ObjectAnim
{
	public static int SpawnedSomethingPlayed;

	public static void PlaySpawnedSomething(DrawnObject obj)
	{
		SpawnedSomethingPlayed++;
	}
}
