/*
 * Exception for a rejected game folder that reports fixed Russian text instead of a message from
 * the caller.
 */
using System;
namespace Launcher.Extension.Exceptions
{
    internal class InvalidGameDirectoryException : Exception
    {
        public override string Message
        {
            get
            {
                return "Неверная папка с игрой(содержит";
            }
        }
    }
}
