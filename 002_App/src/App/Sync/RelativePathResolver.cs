/*
 * Builds relative paths from one output folder to a file in another. When both folders share the
 * same first segment, the path climbs to their common ancestor and descends into the rest of the
 * target. Otherwise it climbs the full depth of the current folder and then appends the whole
 * target folder. Segments are split on the platform separator, empty segments are ignored, and the
 * separators this code inserts are forward slashes.
 */
using System;
using System.Linq;
using App.Contracts;
using PathHelper = System.IO.Path;
using StringBuilder = System.Text.StringBuilder;

namespace App.Sync
{
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class RelativePathResolver : ITypeNameFormatter
    {
        private static readonly char DirectorySeparator = PathHelper.DirectorySeparatorChar;
        private static readonly string _directorySeparator = DirectorySeparator.ToString();

        private readonly ITypeNamer _typeNamer;
        private readonly ITypeLabeler _typeLabeler;

        public RelativePathResolver(ITypeNamer typeNamer, ITypeLabeler typeLabeler)
        {
            _typeNamer = typeNamer;
            _typeLabeler = typeLabeler;
        }

        /// <summary>
        /// Resolves currType's output folder and full type name, then makes that file relative to
        /// currFilepath.
        /// </summary>
        public string ResolveRelativeTypePath(string currFilepath, Type currType)
        {
            var currFileName = _typeNamer.GetFullTypeName(currType);
            var currRootFolder = _typeLabeler.GetOutputPath(currType);
            var path = BuildRelativePath(currFilepath, currRootFolder, currFileName);

            return path;
        }

        public string BuildRelativePath(string currFilepath, string folderpath, string path)
        {
            string relativePath;

            if (IsSameRootDirectory(currFilepath, folderpath))
            {
                var movingUpPath = GenerateSameRootDirectoryPath(currFilepath, folderpath);
                // Equal folders need no descent part, so the "./" from the climb joins straight
                // onto path.
                relativePath = folderpath != currFilepath ? GenerateDestinationPath(currFilepath, folderpath) : string.Empty;
                return movingUpPath + relativePath + path;
            }

            // Different roots climb out of every non-empty segment of the current folder, e.g.
            // current a/b, target c/d and path x give ../../c/d/x.
            var currDepth = currFilepath.Split(DirectorySeparator).Where(x => !string.IsNullOrEmpty(x)).Count();

            var depth = new StringBuilder();

            AppendParentDirectories(currDepth, depth);

            // A slash is inserted only at an end where folderpath lacks a separator. An empty
            // folderpath gets the leading slash but no trailing one, e.g. depth ".." gives "../" +
            // path.
            var startsWithSeparator = folderpath.StartsWith(_directorySeparator) ? string.Empty : "/";
            var endsWithSeparator = folderpath.Length == 0 || folderpath.EndsWith(_directorySeparator)
                ? string.Empty
                : "/";

            // Platform separators become forward slashes, so on Windows c\d becomes c/d.
            var repeatedPath = folderpath.Replace(_directorySeparator, "/");

            return $"{depth}{startsWithSeparator}{repeatedPath}{endsWithSeparator}{path}";
        }

        private static string GenerateDestinationPath(string currFolder, string folderpath)
        {
            var builder = new StringBuilder();
            // Drops the shared leading segments and rejoins the rest between slashes, e.g. current
            // a/b and target a/c/d give /c/d/.
            var commonPrefixLength = GetCommonHierarchyLength(currFolder, folderpath);

            var destPath = folderpath
                .Split(DirectorySeparator)
                .Where(x => !string.IsNullOrEmpty(x))
                .Skip(commonPrefixLength)
                .ToList();
            
            builder.Append("/");
            
            destPath.ForEach(x => builder.Append(x + "/"));

            return builder.ToString();
        }

        /// <summary>
        /// Drops one leading separator and returns the first segment, e.g. "/a/b" and "a/b" both
        /// give "a"; null or empty input gives empty.
        /// </summary>
        internal static string GetRootSegment(string filepath)
        {
            if (string.IsNullOrEmpty(filepath)) return string.Empty;

            if (filepath.StartsWith(_directorySeparator)) filepath = filepath.Substring(_directorySeparator.Length);
            return filepath.Split(DirectorySeparator).FirstOrDefault() ?? string.Empty;
        }

        private static string GenerateSameRootDirectoryPath(string currFilepath, string folderpath)
        {
            // Same folder gives "./". Otherwise the climb is the current depth minus the shared
            // prefix, e.g. a/b/c to a/d climbs 3 - 1 = 2 levels, giving ../...
            if (currFilepath == folderpath)
            {
                return "./";
            }

            var currDepth = currFilepath.Split(DirectorySeparator).Where(x => !string.IsNullOrEmpty(x)).Count();
            var commonPrefixLength = GetCommonHierarchyLength(currFilepath, folderpath);

            var builder = new StringBuilder();

            AppendParentDirectories(currDepth - commonPrefixLength, builder);

            return builder.ToString();
        }

        /// <summary>
        /// Writes "." for zero levels and ".." for one, then adds "/.." per further level, e.g. 3
        /// gives ../../..; negative counts act like zero.
        /// </summary>
        private static void AppendParentDirectories(int levels, StringBuilder builder)
        {
            builder.Append(".");

            for (var i = 0; i < levels; i++)
            {
                if (i == 0)
                {
                    builder.Append(".");
                }
                else
                {
                    builder.Append("/..");
                }
            }
        }

        private static int GetCommonHierarchyLength(string currFilepath, string filepath)
        {
            var currHierarchy = currFilepath.Split(DirectorySeparator).Where(x => !string.IsNullOrEmpty(x)).ToList();
            var destHierarchy = filepath.Split(DirectorySeparator).Where(x => !string.IsNullOrEmpty(x)).ToList();

            // Counts leading segments equal in both paths, compared ordinally and
            // case-sensitively, up to the shorter length, e.g. a/b/c and a/b/d give 2.
            var currDepth = currHierarchy.Count > destHierarchy.Count ? destHierarchy.Count : currHierarchy.Count;

            var commonDepth = 0;
            for (var i = 0; i < currDepth; i++)
            {
                if (currHierarchy[i] != destHierarchy[i]) break;
                commonDepth++;
            }

            return commonDepth;
        }

        private static bool IsSameRootDirectory(string currFile, string path)
        {
            var currRootDir = GetRootSegment(currFile);
            var rootDir = GetRootSegment(path);

            return currRootDir == rootDir;
        }
    }
}
