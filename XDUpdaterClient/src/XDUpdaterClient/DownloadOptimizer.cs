using System;
using System.Collections.Generic;
using System.Linq;

namespace XDUpdaterClient
{
    public static class DownloadOptimizer
    {
        public static List<Download> Optimize(List<Download> downloadList)
        {
            downloadList = downloadList.OrderByDescending(download => download.Version)
                .GroupBy(download => download.FilePath)
                .Select(download => download.First())
                .OrderBy(download => download.Version).ToList();

            return downloadList;
        }
    }
}
