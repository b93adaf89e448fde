/*
 * Mutable logger settings: an enable switch, a timestamp switch with its format string, and a
 * manual category formatting flag.
 */
namespace BrataRen.Framework.Logger
{
	public class Configuration
	{
		public bool enabled = true;
		public bool timestamp = true;
        public string timestampFormat = "[{0:yyyy-MM-dd HH:mm:ss}]";

		public bool formatCategoryManually;
	}
}
