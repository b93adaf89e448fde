/*
 * Exception that carries a numeric error code next to its message, as built by GGExceptionHelper.
 */
using System;
namespace BrataRen.Framework.Core
{
    public class GGException:Exception
    {
        public readonly int ErrorCode;
        public readonly string Source;

        public GGException(int i_errorCode, string i_message):base(i_message){
            this.ErrorCode = i_errorCode;
        }
    }
    
}
