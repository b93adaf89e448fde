/// <summary>
/// The label over a camp object, as it is saved with the object.
/// </summary>
public class SaveData_ObjectLabelComponent
{
	public string m_labelText;
}
