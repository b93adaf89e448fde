namespace BrataRen.Framework.Services.AssetBundles
{
    /// <summary>
    /// The asset bundle service as the game asks it: whether an asset ships in a bundle.
    /// </summary>
    public interface IAssetBundleService
    {
        bool IsAssetBundled(string assetName);
    }
}
