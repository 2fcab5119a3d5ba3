using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// The SQLite file under the data folder that every provider reads and writes: one row an entity, with
    /// the entity's class name as Type, its key as Key and the entity as JSON in Data.
    /// </summary>
    public static class Store
    {
        private const string Schema = @"
CREATE TABLE Entity (Type TEXT, Key TEXT, Data TEXT, PRIMARY KEY (Type, Key));
INSERT INTO Entity (Type, Key, Data) VALUES ('UserBE', '1', '{""Id"":1,""Name"":""Admin"",""Password"":"""",""PictureId"":0,""Active"":true}');";

        /// <summary>
        /// Opens the store, making it with its schema where there is none yet.
        /// </summary>
        public static SqliteConnection Open()
        {
            string path = Path.Combine(GlobalVars.DataFolder, "pelnorel.db");
            bool isNew = !File.Exists(path);
            Directory.CreateDirectory(GlobalVars.DataFolder);

            var connection = new SqliteConnection("Data Source=" + path);
            connection.Open();

            if (isNew)
            {
                var command = connection.CreateCommand();
                command.CommandText = Schema;
                command.ExecuteNonQuery();
            }

            return connection;
        }

        /// <summary>
        /// The Data of the rows of that type, in the order they were added; only the row with that key when a key is given.
        /// </summary>
        public static List<string> Read(string type, string key)
        {
            using (var connection = Open())
            {
                var command = connection.CreateCommand();
                command.CommandText = "SELECT Data FROM Entity WHERE Type = $type AND ($key IS NULL OR Key = $key) ORDER BY rowid";
                command.Parameters.AddWithValue("$type", type);
                command.Parameters.AddWithValue("$key", (object)key ?? DBNull.Value);

                var data = new List<string>();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        data.Add(reader.GetString(0));
                    }
                }

                return data;
            }
        }

        /// <summary>
        /// Runs a statement on the row named by $type and $key, with $data; true when it changed a row.
        /// </summary>
        public static bool Execute(string sql, string type, string key, string data)
        {
            using (var connection = Open())
            {
                var command = connection.CreateCommand();
                command.CommandText = sql;
                command.Parameters.AddWithValue("$type", type);
                command.Parameters.AddWithValue("$key", key);
                command.Parameters.AddWithValue("$data", (object)data ?? DBNull.Value);

                return command.ExecuteNonQuery() > 0;
            }
        }
    }
}
