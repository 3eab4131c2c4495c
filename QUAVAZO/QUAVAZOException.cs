namespace QUAVAZO;

/// <summary>
/// Raised when QUAVAZO configuration or evaluation fails.
/// </summary>
public class QUAVAZOException : Exception
{
    public QUAVAZOException(string message) : base(message)
    {
    }

    public QUAVAZOException(Exception inner, string message) : base(message, inner)
    {
    }
}
