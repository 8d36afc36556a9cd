using System;
using VallaTro.Models.Tcp;

namespace VallaTro.Services
{
    /// <summary>
    /// Callback raised when a connection on the TCP server changes.
    /// </summary>
    public delegate void tcpServerConnectionChanged(TcpServerConnection connection);
    /// <summary>
    /// Callback carrying the server and the exception it raised.
    /// </summary>
    public delegate void tcpServerError(TcpServer server, Exception e);

    /// <summary>
    /// The TCP server the delegates above report on; only they name it.
    /// </summary>
    public class TcpServer
    {
    }
}
