/*
 * Marker exception with no members of its own, so everything comes from the base Exception.
 */
using System;

namespace Launcher.Extension.Exceptions
{
    public class InvalidGettingDirectoryGameException : Exception
    {
    }
}
