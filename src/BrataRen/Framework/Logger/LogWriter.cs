/*
 * Formats one category's messages and passes them to the plugin container shared by all writers. A
 * message goes no further if the configuration is disabled or the category's filter rejects its
 * level. Otherwise the category name is added in brackets unless formatCategoryManually is set,
 * and a local-time prefix is added when timestamp is on.
 */
using System;
using BrataRen.Framework.Logger.Plugin;

namespace BrataRen.Framework.Logger
{
    /// <summary>
    /// Declaration order is the ranking Allows compares with &gt;=: Info &lt; Critical &lt; Off.
    /// </summary>
    public enum LogLevel
    {
        Info,
        Critical,
        Off
    }

    /// <summary>
    /// Writes one category's messages to every plugin, when the category's filter lets them pass.
    /// </summary>
    public class LogWriter
    {
        private readonly Category category;
        private readonly PluginContainer plugins;
        private readonly Configuration configuration;

        public LogWriter(Category i_category, PluginContainer i_plugins, Configuration i_configuration)
        {
            category = i_category;
            plugins = i_plugins;
            configuration = i_configuration;
        }

        public void Info(string i_message)
        {
            write(LogLevel.Info, i_message);
        }

        public void Critical(string i_message)
        {
            write(LogLevel.Critical, i_message);
        }

        private void write(LogLevel i_level, string i_message)
        {
            if (!configuration.enabled || !category.Allows(i_level))
            {
                return;
            }

            // For category "Net" and message "up", the text becomes "[Net] up".
            string text = configuration.formatCategoryManually ? i_message : "[" + category.Name + "] " + i_message;
            if (configuration.timestamp)
            {
                // timestampFormat is a composite format with DateTime.Now as argument 0, so it
                // needs a {0...} item to show the time.
                text = string.Format(configuration.timestampFormat, DateTime.Now) + " " + text;
            }
            plugins.Write(i_level, category.Name, text);
        }
    }
}
