/*
 * Keeps the logger's output plugins in the order they were added and hands each formatted line to
 * every plugin in turn. PlatformNativeLoggerPlugin sends Critical lines to the engine's error log
 * and any other level to the plain log.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Logger.Plugin
{
    public interface ILoggerPlugin
    {
        /// <summary>
        /// i_text arrives already formatted by LogWriter, with the category and time prefixes when
        /// they are on.
        /// </summary>
        void Write(LogLevel i_level, string i_category, string i_text);
    }

    public class PluginContainer
    {
        private readonly List<ILoggerPlugin> plugins = new List<ILoggerPlugin>();

        public void AddPlugin(ILoggerPlugin i_plugin)
        {
            plugins.Add(i_plugin);
        }

        /// <summary>
        /// Tells callers whether any output is wired; Write with no plugins does nothing.
        /// </summary>
        public bool HasPlugin()
        {
            return plugins.Count > 0;
        }

        public void Write(LogLevel i_level, string i_category, string i_text)
        {
            // Exceptions are not caught, so one plugin that throws keeps the later plugins from
            // getting the line.
            foreach (ILoggerPlugin plugin in plugins)
            {
                plugin.Write(i_level, i_category, i_text);
            }
        }
    }

    /// <summary>
    /// Writes to the platform's own log through the engine's Debug.
    /// </summary>
    public class PlatformNativeLoggerPlugin : ILoggerPlugin
    {
        public void Write(LogLevel i_level, string i_category, string i_text)
        {
            if (i_level == LogLevel.Critical)
            {
                UnityEngine.Debug.LogError(i_text);
            }
            else
            {
                UnityEngine.Debug.Log(i_text);
            }
        }
    }
}
