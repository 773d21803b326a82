using Launcher.Extension.Enums;
using Launcher.Extension.Utils;
using System;

namespace Launcher.Extension.JsonModels
{
    /// <summary>
    /// A status reply from the server: a code plus a free-text message, whose layout depends on the
    /// code.
    /// </summary>
    public class ServerResponse
    {
        public StatusCode StatusCode { get; set; } = StatusCode.OK;
        public string StatusMessage { get; set; } = string.Empty;

        public ServerResponse(StatusCode statusCode, string message)
        {
            StatusCode = statusCode;
            StatusMessage = message;
        }

        /// <summary>
        /// Get answer if user banned.
        /// </summary>
        /// <param name="reason">Ban reason</param>
        /// <param name="dateTime">Date time unBan</param>
        public static ServerResponse GetBanResponse(string reason, DateTime dateTime)
        {
            // The ban message packs the reason and the unban moment as "reason;ticks", for example
            // "cheats;638000000000000000". The ticks follow the last ';', so a reason may hold ';'.
            string message = reason + ";" + dateTime.Ticks;

            return new ServerResponse(StatusCode.BAN, message);
        }

        public static ServerResponse GetOkResponse(string message = "")
        {
            return new ServerResponse(StatusCode.OK, message);
        }
        public static ServerResponse GetNotFoundResponse(string message = "не найден")
        {
            return new ServerResponse(StatusCode.NotFoundUser, message);
        }

        public static ServerResponse GetExceptionResponse(string message = "")
        {
            return new ServerResponse(StatusCode.Error, message);
        }

        /// <summary>
        /// If banned get reason ban
        /// </summary>
        public string Reason => StatusMessage.LastIndexOf(';') < 0 ? StatusMessage : StatusMessage.Remove(StatusMessage.LastIndexOf(';'));
        /// <summary>
        /// If banned get time unBan
        /// </summary>
        public DateTime DateTimeBan => StatusMessage.Substring(StatusMessage.LastIndexOf(';') + 1).ConvertFromTicks();
        /// <summary>
        /// If banned get time unBan convert to "dd.MM.yyyy HH:mm"
        /// </summary>
        public string DateBan => DateTimeBan.ToString("dd.MM.yyyy HH:mm");

        /// <summary>
        /// Produces, for example, "BAN:cheats;638000000000000000".
        /// </summary>
        public override string ToString() => $"{StatusCode}:{StatusMessage}";
    }
}
