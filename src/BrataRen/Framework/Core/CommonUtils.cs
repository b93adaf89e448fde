/*
 * Enum helpers: ParseEnum matches member names case-insensitively through Enum.Parse, and
 * EnumToString returns null for a null enum, optionally lower-cased.
 */
using System;
using UnityEngine;


namespace BrataRen.Framework.Core
{
	public static class CommonUtils
	{
		public static T ParseEnum<T>(string i_strValue)
		{
			return (T)Enum.Parse(typeof(T), i_strValue, true);
		}

        public static String EnumToString(Enum i_enum, bool i_toLower = false)
		{
            return i_enum != null ? i_toLower ? (i_enum.ToString().ToLower()) : i_enum.ToString() : null;
		}
	}
}
