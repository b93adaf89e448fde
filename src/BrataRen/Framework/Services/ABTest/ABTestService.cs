namespace BrataRen.Framework.Services.ABTest
{
	/// <summary>
	/// The A/B test the player is registered in, as stored in the persistency keys
	/// "abtest_key" and "abtest_variant".
	/// </summary>
	public class ABTestService : IService
	{
		private const string KEY__TEST = "abtest_key";
		private const string KEY__VARIANT = "abtest_variant";

		public bool IsInABTest()
		{
			return GetRegisteredTest() != null;
		}

		/// <summary>
		/// Null when no test is registered.
		/// </summary>
		public ABTestData GetRegisteredTest()
		{
			string testKey = MergeDragons.GGServices.GetDB().GetString(KEY__TEST);
			if (string.IsNullOrEmpty(testKey))
			{
				return null;
			}
			return new ABTestData { TestKey = testKey, VariantKey = MergeDragons.GGServices.GetDB().GetString(KEY__VARIANT) };
		}
	}

	public class ABTestData
	{
		public string TestKey;
		public string VariantKey;
	}
}
