/*
 * Keeps only the highest Version for each FilePath, then sorts by ascending Version. For example,
 * a v3, a v5 and b v4 give b v4, then a v5.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace XDUpdaterClient
{
    public static class DownloadOptimizer
    {
        public static List<Download> Optimize(List<Download> downloadList)
        {
            return downloadList.OrderByDescending(download => download.Version)
                .GroupBy(download => download.FilePath)
                .Select(group => group.First())
                .OrderBy(download => download.Version).ToList();
        }
    }
}
