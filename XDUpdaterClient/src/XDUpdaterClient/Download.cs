/*
 * One operation listed by the server: Type picks update, deletion or directory creation at
 * FilePath, and Url, Mirrors and CheckSum serve updates.
 */
using System;
using System.Collections.Generic;

namespace XDUpdaterClient
{
    public class Download
    {
        public string Url { get; set; }

        public int Version { get; set; }

        public string Id { get; set; }

        public int App { get; set; }

        public string CheckSum { get; set; }

        public string FilePath { get; set; }

        public List<RENRELOR.Mirror> Mirrors { get; set; }

        public RENRELOR.OperationType Type { get; set; }
    }
}
