using System;

namespace RalnoRa.Framework
{
    /// <summary>
    /// Told of each entity that is created, updated or deleted; it writes one line on the console log.
    /// </summary>
    public static class DataOperationsManager
    {
        public static void OnCreate(object entity)
        {
            Write("Created", entity);
        }

        public static void OnUpdate(object entity)
        {
            Write("Updated", entity);
        }

        public static void OnDelete(object entity)
        {
            Write("Deleted", entity);
        }

        private static void Write(string operation, object entity)
        {
            Console.WriteLine("{0} {1}", operation, entity.GetType().Name);
        }
    }
}
