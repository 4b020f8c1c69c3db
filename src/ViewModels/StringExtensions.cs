/*
 * Caps text at its first 40 newline-separated lines and drops the rest; text of 40 lines or fewer
 * is returned unchanged.
 */
using System;
using System.Linq;

namespace ZoomOSCSidecar.ViewModels
{
    public static class StringExtensions
    {
        public static string LimitLines(this string source)
        {
            if (source.Split("\n").Length <= 40)
                return source;

            return string.Join("\n", source.Split("\n").Take(40));
        }
    }
}
