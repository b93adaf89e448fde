using BrataRen.Framework.Services;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// Timed bundles: each bundle's offer runs on a timer of the timer service named by its save id.
	/// </summary>
	public class BundleService : IService
	{
		/// <summary>
		/// Stops the bundle's timer, once the bundle is bought.
		/// </summary>
		public void StopBundleTimer(string i_bundleId)
		{
			GGServices.GetTimerService().StopTimer(i_bundleId);
		}
	}
}
