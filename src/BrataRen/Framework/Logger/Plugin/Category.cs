using System;

namespace BrataRen.Framework.Logger.Plugin
{
    /// <summary>
    /// A named log category and the lowest level it lets through. A filter rule is
    /// "name=level" or "*=level", with level Info, Critical or Off; a rule naming another
    /// category leaves this one as it is.
    /// </summary>
    public class Category
    {
        public string Name { get; private set; }

        private LogLevel minimumLevel = LogLevel.Info;

        public Category(string i_name)
        {
            Name = i_name;
        }

        public void SetFilterRule(string i_rule)
        {
            string[] parts = (i_rule ?? string.Empty).Split('=');
            LogLevel level;
            if (parts.Length == 2 && (parts[0].Trim() == "*" || parts[0].Trim() == Name) && Enum.TryParse(parts[1].Trim(), true, out level))
            {
                minimumLevel = level;
            }
        }

        public bool Allows(LogLevel i_level)
        {
            return minimumLevel != LogLevel.Off && i_level >= minimumLevel;
        }
    }
}
