namespace Launcher.Extension.Enums
{
    public enum Status
    {
        None,
        Check,
        ParseRemote,
        CheckAndUpdateClient,
        StartGame,
        StartedGame,
        KilledGame,
        DownloadGame,
        Exception
    }

    /// <summary>
    /// The numeric values are fixed by declaration order starting at Auth = 0, so inserting or
    /// reordering members changes codes that may already be exchanged with the server.
    /// </summary>
    public enum StatusCode
    {
        /// <summary>
        /// Authorized
        /// </summary>
        Auth = 0,
        /// <summary>
        /// Successfully i think
        /// </summary>
        OK,
        /// <summary>
        /// Ban appeard
        /// </summary>
        BAN,
        /// <summary>
        /// Found virtual machine
        /// </summary>
        VirtualMachine,
        /// <summary>
        /// No Strike Client
        /// </summary>
        SCR,
        /// <summary>
        /// Server error
        /// </summary>
        Error,
        /// <summary>
        /// If no connection to server
        /// </summary>
        NoConnection,
        /// <summary>
        /// More one login
        /// </summary>
        Disconnected,
        /// <summary>
        /// Invalid Nickname/Code
        /// </summary>
        NotFoundUser,
        /// <summary>
        /// User not authorized in our system
        /// </summary>
        NoAuth
    }
}
