namespace VallaTro.Models.Tcp
{
    /// <summary>
    /// A client of the TCP server; only the server's delegates name it.
    /// </summary>
    public class TcpServerConnection
    {
    }
}
