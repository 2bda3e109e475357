using System;

namespace Jalrobex
{
    /// <summary>
    /// Writes one line to standard error for each event: the time, then the message.
    /// </summary>
    public static class EventLogger
    {
        public static void LogError(string message)
        {
            Console.Error.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message);
        }

        public static void LogMessage(Exception exception)
        {
            LogError(exception.GetType().Name + ": " + exception.Message);
        }
    }
}
