/*
 * String extension that joins two path parts, returning the other part unchanged when either is
 * null or empty instead of calling Path.Combine.
 */
namespace App.Reflection.Proxies
{
    internal static class PathExtensions
    {
        public static string CombinePaths(this string basePath, string relativePath)
        {
            if (string.IsNullOrEmpty(basePath))
            {
                return relativePath;
            }

            if (string.IsNullOrEmpty(relativePath))
            {
                return basePath;
            }

            return System.IO.Path.Combine(basePath, relativePath);
        }
    }
}
