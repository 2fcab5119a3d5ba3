/*
 * Keeps files in named folders. Each folder and each file entry is a JSON row in the store, and
 * each file's bytes sit apart in the data folder's archive/, named by the entry's guid.
 * GetSubFolderBelongingToGeneric finds or makes a folder. Files go in through SaveDocument, and
 * SavePicture first reads a stream into bytes. The entry's guid later leads back to both the entry
 * and its bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    /// <summary>
    /// Files kept for the program's entities, in folders: the entries in the store, their contents under the data folder's archive/.
    /// </summary>
    public class DigitalArchiveManager
    {
        /// <summary>
        /// Entries are keyed by their guid, so Get(Guid) finds the row that SaveDocument wrote.
        /// </summary>
        private SimpleObjectProvider<DigitalArchive> archiveProvider = new SimpleObjectProvider<DigitalArchive>(archive => archive.Guid);

        private SimpleObjectProvider<DigitalArchiveDirectory> directoryProvider = new SimpleObjectProvider<DigitalArchiveDirectory>(directory => directory.Key);

        /// <summary>
        /// The folder of the entity of type T that the indexer names, made when it is missing.
        /// </summary>
        public DigitalArchiveDirectory GetSubFolderBelongingToGeneric<T>(string friendlyName, DigitalArchiveIndexer indexer)
        {
            // For T of Equipment and an indexer key of "7", the key is "Equipment/7". friendlyName
            // is used only when the folder is first made.
            string key = typeof(T).Name + "/" + indexer.Key;
            DigitalArchiveDirectory directory = directoryProvider.Get(key);

            if (directory == null)
            {
                directory = new DigitalArchiveDirectory { Key = key, Name = friendlyName };
                directoryProvider.Save(directory, true);
            }

            return directory;
        }

        public bool SavePicture(string name, Stream picture, DigitalArchiveDirectory directory, bool isProtected, string description)
        {
            using (var content = new MemoryStream())
            {
                // Copies from the stream's current position to its end; the caller keeps and
                // disposes the stream.
                picture.CopyTo(content);
                return SaveDocument(name, content.ToArray(), directory, isProtected, description);
            }
        }

        public bool SaveDocument(string name, byte[] content, DigitalArchiveDirectory directory, bool isProtected, string description)
        {
            var archive = new DigitalArchive
            {
                Guid = Guid.NewGuid(),
                FileName = name,
                DirectoryKey = directory.Key,
                IsProtected = isProtected,
                Description = description
            };

            // Does nothing when the folder exists. The bytes are written before the entry, each
            // under a fresh guid, so the insert finds no row with that key.
            Directory.CreateDirectory(ContentFolder());
            File.WriteAllBytes(ContentPath(archive.Guid), content);

            return archiveProvider.Save(archive, true);
        }

        public List<DigitalArchive> ListFilesInDirectory(DigitalArchiveDirectory directory)
        {
            // Reads every entry of every folder and keeps this folder's entries, in the order they
            // were stored.
            return archiveProvider.GetAll().Where(archive => archive.DirectoryKey == directory.Key).ToList();
        }

        public DigitalArchive Get(Guid guid)
        {
            return archiveProvider.Get(guid);
        }

        /// <summary>
        /// The file's content, null when it is missing.
        /// </summary>
        public byte[] GetContentFor(Guid guid)
        {
            return File.Exists(ContentPath(guid)) ? File.ReadAllBytes(ContentPath(guid)) : null;
        }

        private static string ContentFolder()
        {
            return Path.Combine(GlobalVars.DataFolder, "archive");
        }

        private static string ContentPath(Guid guid)
        {
            return Path.Combine(ContentFolder(), guid.ToString());
        }
    }
}
