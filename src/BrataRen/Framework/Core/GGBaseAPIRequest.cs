namespace BrataRen.Framework.Core
{
    /// <summary>
    /// Base of the game's API request bodies; each request adds the fields it must have.
    /// </summary>
    public class GGBaseAPIRequest
    {
        public virtual bool Validate()
        {
            return true;
        }
    }
}
