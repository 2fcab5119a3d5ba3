using System;

namespace RalnoRa.Framework
{
    public enum MessageImage
    {
        Information
    }

    public enum NotificationTarget
    {
        Network
    }

    /// <summary>
    /// Sends a notification: one line on the console log.
    /// </summary>
    public static class MessageDispatcher
    {
        public static void Notify(string title, string message, MessageImage image, NotificationTarget target)
        {
            Console.WriteLine("{0} notification ({1}): {2}: {3}", target, image, title, message);
        }
    }
}
