namespace BrataRen.Framework.Services.Database
{
    /// <summary>
    /// Base of the game's API response bodies; the same fields and checks as the REST responses.
    /// </summary>
    public class GGBaseAPIResponse : GGRESTBaseResponse
    {
    }
}
