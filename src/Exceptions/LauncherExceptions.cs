using System;

namespace Launcher.Extension.Exceptions
{
    public class GameAlreadyStartedException : Exception
    {
        public override string Message
        {
            get
            {
                return "Game already started";
            }
        }
    }
    public class NoDirectoryGameException : Exception
    {
        public override string Message
        {
            get
            {
                return "Game directory not found";
            }
        }
    }
    public class NoGameFilesException: Exception
    {
        public override string Message
        {
            get { 
                return "No game files(нет игровых файлов)";
            }
        }
    }

    public class NoSteamException : Exception
    {
        /// <summary>
        /// This field hides Exception.Message instead of overriding it, so code that catches
        /// Exception sees the default text.
        /// </summary>
        public string Message = "(Need working steam) Отсуствует стим или не запущен.";
    }

    public class ServerImageNotParsed : Exception
    {
    }

    public class WebServerNotAvailable : Exception
    {
        /// <summary>
        /// As above, a field rather than an override, so the text is only seen through this exact
        /// type.
        /// </summary>
        public string Message = "Web server is not available";
    }

}
