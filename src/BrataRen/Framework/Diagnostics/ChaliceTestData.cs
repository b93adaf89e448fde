namespace BrataRen.Framework.Diagnostics
{
    /// <summary>
    /// Chalice test data that the settings context may hold under "chalice_data".
    /// </summary>
    public class ChaliceTestData
    {
    }
}
