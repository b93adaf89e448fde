/*
 * Keeps one lazily created logger that hands out LogWriter objects bound to named categories. Each
 * GetLogWriter overload turns its input (a string, or a type's short or full name) into a category
 * name and passes it to GetWriterInstance. GetWriterInstance adds a PlatformNativeLoggerPlugin
 * when the shared plugin container is still empty. Categories are cached by name, so repeated
 * requests share one Category object. Rules passed to SetFilterRule are applied to every existing
 * category and also kept, so categories created later get the same rules in the order they were
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Logger.Plugin;

namespace BrataRen.Framework.Logger
{
	public class GGLogger
	{
		public static string DEFAULT_MOCK_LOG_COLOR = "#ff00ffff";
		
		public static string COLOR__RED = "#ff0000ff";
		public static string COLOR__GREEN = "#00ff00ff";
		public static string COLOR__BLUE = "#0000ffff";
		public static string COLOR__YELLOW = "#ffff00ff";
		public static string COLOR__PINK = "#ff1493ff";
		public static string COLOR__ORANGE = "#ff8c00ff";
		
		private static GGLogger instance;

		private PluginContainer pluginContainer = new PluginContainer();

		private Configuration configuration = new Configuration();
		private List<string> rulesStartedToBegining = new List<string>();
		private Dictionary<string, Category> categories = new Dictionary<string, Category>();

        private GGLogger()
		{
		}

		public static LogWriter GetLogWriter(string i_category = "Global")
		{
			return GetInstance().GetWriterInstance(i_category);
		}

		/// <summary>
		/// With i_useFullClassname set, a type Foo.Bar gets the category "Foo.Bar" instead of
		/// "Bar", so two types with the same name in different namespaces get separate categories.
		/// </summary>
		public static LogWriter GetLogWriter(Type i_type, bool i_useFullClassname = false)
        {
            if (i_useFullClassname)
            {
                return GetInstance().GetWriterInstance(i_type.FullName);
            }

            return GetInstance().GetWriterInstance(i_type.Name);
        }

		public static LogWriter GetLogWriter<T>(bool i_useFullClassname = false)
		{
            if (i_useFullClassname)
            {
                return GetInstance().GetWriterInstance(typeof(T).FullName);
            }
			
			return GetInstance().GetWriterInstance(typeof(T).Name);
		}

		public static void SetFilterRule(string i_rule)
		{
			GetInstance().ApplyFilterRuleToCategories(i_rule);
		}

		public static PluginContainer GetPluginContainer()
		{
			return GGLogger.GetInstance().pluginContainer;
		}

		private LogWriter GetWriterInstance(string i_category)
		{
			if (!pluginContainer.HasPlugin())
			{
				// A writer requested before any plugin is registered still has an output. Once any
				// plugin is present, this default is not added.
				pluginContainer.AddPlugin(new PlatformNativeLoggerPlugin());
			}

			return new LogWriter(CreateCategoryInstance(i_category), pluginContainer, configuration);
		}

		private Category CreateCategoryInstance(string i_category)
		{
			// Null or empty names throw ArgumentException. Calling GetLogWriter with no arguments
			// uses "Global", so it never reaches this check.
			if (string.IsNullOrEmpty(i_category))
			{
				throw new ArgumentException("Category cannot be empty or null.");
			}
			
			Category tmpCategoryInstance = null;
			
			if (!categories.ContainsKey(i_category))
			{
				tmpCategoryInstance = new Category(i_category);
                categories.Add(i_category, tmpCategoryInstance);
				
				// New categories replay every earlier rule in insertion order, so they end up
				// filtered like the categories that existed when each rule was set.
				for (int iRule = 0, cRules = rulesStartedToBegining.Count; iRule < cRules; ++iRule)
				{
					tmpCategoryInstance.SetFilterRule(rulesStartedToBegining[iRule]);
				}
			}
			else
			{
				tmpCategoryInstance = categories[i_category];
			}

			return tmpCategoryInstance;
		}

		private void ApplyFilterRuleToCategories(string i_rule)
		{
			// The rule is stored before the loop, so a category created later also receives it.
			rulesStartedToBegining.Add(i_rule);

			for (int iCategory = 0, cCategories = categories.Count; iCategory < cCategories; ++iCategory)
			{
				categories.ElementAt(iCategory).Value.SetFilterRule(i_rule);
			}
		}

		private static GGLogger GetInstance()
		{
			if (instance == null)
			{
				instance = new GGLogger();
			}

			return instance;
		}
	}
}
