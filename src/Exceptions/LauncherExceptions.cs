/*
 * Exception types for launcher failures: a game already running, a missing game folder or game
 * files, Steam absent or not running, an unparsed server image, and an unreachable web server.
 * Every type here except ServerImageNotParsed overrides Message with fixed text, so callers get no
 * custom message. Some of the texts mix English and Russian.
 */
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

    /// <summary>
    /// Raised when Steam is missing or not running; the text gives the English hint in parentheses,
    /// then the Russian sentence.
    /// </summary>
    public class NoSteamException : Exception
    {
        public override string Message
        {
            get
            {
                return "(Need working steam) Отсуствует стим или не запущен.";
            }
        }
    }

    /// <summary>
    /// Has no Message override, so it reports the base Exception text.
    /// </summary>
    public class ServerImageNotParsed : Exception
    {
    }

    public class WebServerNotAvailable : Exception
    {
        public override string Message
        {
            get
            {
                return "Web server is not available";
            }
        }
    }

}
