/*
 * One archived file's entry: the guid names its bytes on disk, DirectoryKey its folder.
 */
using System;

namespace RalnoRa.Entities
{
    public class DigitalArchive
    {
        public Guid Guid { get; set; }

        public string FileName { get; set; }

        public string DirectoryKey { get; set; }

        public bool IsProtected { get; set; }

        public string Description { get; set; }
    }
}
