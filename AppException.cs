using System;

/// <summary>
/// Raised when the settings document cannot be loaded, queried or changed.
/// </summary>
class AppException : Exception
{
    public AppException(string message)
        : base(message)
    {
    }
}
