/*
 * Exception for a bad launcher name that keeps the rejected name in Source and always reports the
 * same message.
 */
using System;

namespace Launcher.Extension.Exceptions
{
    public class InvalidLauncherNameException : Exception
    {
        public override string Message
        {
            get
            {
                return "Invalid launcher name";
            }
        }

        public InvalidLauncherNameException(string launcherName)
        {
            Source = launcherName;
        }
    }
}
