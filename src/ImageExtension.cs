/// <summary>
/// Image file types that downloaded pictures are saved to disk as.
/// </summary>
public enum ImageExtension
{
	UNKNOWN,
	PNG,
	JPG
}
