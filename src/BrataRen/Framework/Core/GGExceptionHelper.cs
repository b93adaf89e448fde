/*
 * Builds GGException instances and their messages, each prefixed with the code in brackets. The
 * Type overloads look up the template in GGErrorRepository and append the source type name, while
 * the string overloads use the caller's text directly.
 */
using System;
using System.Text;


namespace BrataRen.Framework.Core
{
    public static class GGExceptionHelper
    {
        public static GGException CreateException(int i_errorCode, Type i_source, string[] i_args = null){
            return new GGException(i_errorCode, CreateErrorMessage(i_errorCode, i_source, i_args));
        }

        public static GGException CreateException(int i_errorCode, string i_message, string[] i_args = null)
        {
            return new GGException(i_errorCode, CreateErrorMessage(i_errorCode, i_message, i_args));
        }

        public static string CreateErrorMessage(int i_errorCode, Type i_source, string[] i_args = null){
            string msg = GGErrorRepository.GetErrorMessage(i_errorCode);
            if (!string.IsNullOrEmpty(msg))
            {
                var sb = new StringBuilder();
                sb.Append("[").Append(i_errorCode).Append("] ");
                sb.Append(msg);
                sb.Append(i_source != null ? " [source:" + i_source.FullName + "]" : " [source:undefined_source]");
                string retMsg = sb.ToString();
                // Formatting runs over the whole message after the source is appended. For code
                // 10002 with args {"Audio"}, the {0} becomes Audio, giving "[10002] Somebody is
                // trying to access "Audio" ..." followed by the source tag.
                if (i_args != null && i_args.Length > 0)
                {
                    retMsg = string.Format(retMsg, i_args);
                }

                return retMsg;
            }
            else {
                // An unknown code still yields a message rather than null.
                return "[" + i_errorCode + "] [message_not_defined]";
            }
        }

        public static string CreateErrorMessage(int i_errorCode, string i_message, string[] i_args = null)
        {
            var sb = new StringBuilder();
            sb.Append("[" + i_errorCode + "] ");
            // An empty message falls back to listing the args; a message with null args is used
            // unformatted.
            sb.Append(!string.IsNullOrEmpty(i_message) ? i_args != null ? string.Format(i_message, i_args) : i_message : " [message_not_defined] " + getArgsStr(i_args));
            return sb.ToString();
        }

        /// <summary>
        /// Joins args as "[args:a, b]" for {"a","b"}; null or empty args give an empty string.
        /// </summary>
        private static string getArgsStr(string[] i_args){
            string retVal = string.Empty;
            if (i_args != null && i_args.Length > 0) {
                retVal = "[args:";
                for (int i = 0; i < i_args.Length; i++)
                {
                    retVal += i_args[i];
                    if (i < i_args.Length - 1)
                    {
                        retVal += ", ";
                    }
                }
                retVal += "]";
            }
            return retVal;
        }
    }

}
