// Stand-in for PublicLib, an assembly of the point-of-sale program that uses GreekEcrs.
// It holds only the members that GreekEcrs calls.
using System;
using System.IO;

namespace PublicLib
{
    /// <summary>
    /// Appends messages to ErrorLog.txt in the working directory.
    /// </summary>
    public class ErrorLoger : IDisposable
    {
        public void Log(string message, Exception ex)
        {
            File.AppendAllText("ErrorLog.txt", $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {message} {ex.Message}{Environment.NewLine}");
        }

        public void Dispose()
        {
        }
    }
}
