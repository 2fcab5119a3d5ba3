using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace RalnoRa.Data
{
    /// <summary>
    /// Reads and writes the entities of one type in the store, each under the key that the provider tells.
    /// </summary>
    public class SimpleObjectProvider<T>
    {
        private readonly Func<T, object> keyOf;

        /// <summary>
        /// With no key told, an entity is known by all of its values.
        /// </summary>
        public SimpleObjectProvider() : this(entity => JsonConvert.SerializeObject(entity))
        {
        }

        public SimpleObjectProvider(Func<T, object> keyOf)
        {
            this.keyOf = keyOf;
        }

        public List<T> GetAll()
        {
            return Store.Read(typeof(T).Name, null).Select(JsonConvert.DeserializeObject<T>).ToList();
        }

        public T Get(object key)
        {
            return Store.Read(typeof(T).Name, KeyText(key)).Select(JsonConvert.DeserializeObject<T>).FirstOrDefault();
        }

        /// <summary>
        /// Inserts a new entity (false when its key is taken), or updates a stored one (false when it is missing).
        /// </summary>
        public virtual bool Save(T entity, bool isNew)
        {
            string sql = isNew
                ? "INSERT OR IGNORE INTO Entity (Type, Key, Data) VALUES ($type, $key, $data)"
                : "UPDATE Entity SET Data = $data WHERE Type = $type AND Key = $key";

            return Store.Execute(sql, typeof(T).Name, KeyText(keyOf(entity)), JsonConvert.SerializeObject(entity));
        }

        public bool Delete(T entity)
        {
            return Store.Execute("DELETE FROM Entity WHERE Type = $type AND Key = $key", typeof(T).Name, KeyText(keyOf(entity)), null);
        }

        /// <summary>
        /// One above the highest id stored, 1 when there is none.
        /// </summary>
        protected int NextId(Func<T, int> idOf)
        {
            return GetAll().Select(idOf).DefaultIfEmpty(0).Max() + 1;
        }

        private static string KeyText(object key)
        {
            return Convert.ToString(key, CultureInfo.InvariantCulture);
        }
    }
}
