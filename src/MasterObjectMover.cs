/// <summary>
/// Moves the object the player holds; m_activeObject is that object, or null.
/// </summary>
public class MasterObjectMover : Singleton<MasterObjectMover>
{
	public DrawnObject m_activeObject;
}
