/*
 * Stand-in for the NiceIO path library, which no registry serves: only what this code calls.
 * A path is kept as a string with forward slashes; file queries read the real file system.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NiceIO
{
    public class NPath : IEquatable<NPath>
    {
        readonly string _path;

        public NPath(string path)
        {
            var kept = string.Join("/", path.Replace('\\', '/').Split('/').Where(segment => segment != "."));
            _path = kept == "" && path.StartsWith(".") ? "." : kept.TrimEnd('/');
        }

        public static implicit operator NPath(string path) => path == null ? null : new NPath(path);

        public override string ToString() => _path;

        public string FileName => Path.GetFileName(_path);

        /// <summary>The folder holding this path; the current folder for a relative bare name.</summary>
        public NPath Parent => new NPath(Path.GetDirectoryName(_path) switch { null => "", "" => ".", var parent => parent });

        public NPath Combine(string relative) => new NPath($"{_path}/{relative}");

        public bool HasExtension(string extension) =>
            string.Equals(Path.GetExtension(_path).TrimStart('.'), extension.TrimStart('.'), StringComparison.OrdinalIgnoreCase);

        public bool DirectoryExists() => Directory.Exists(_path);

        public NPath RelativeTo(NPath directory) => Path.GetRelativePath(directory._path, _path);

        /// <summary>Files directly in this folder; none when the folder does not exist.</summary>
        public NPath[] Files() => Files(null, false);

        /// <summary>Files with one of the extensions (all files when null), sorted by path.</summary>
        public NPath[] Files(string[] extensions, bool recursive)
        {
            if (!DirectoryExists())
                return Array.Empty<NPath>();
            return Directory.GetFiles(_path, "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                .Select(f => new NPath(f))
                .Where(f => extensions == null || extensions.Any(f.HasExtension))
                .OrderBy(f => f._path, StringComparer.Ordinal)
                .ToArray();
        }

        public bool Equals(NPath other) => other is not null && other._path == _path;
        public override bool Equals(object obj) => Equals(obj as NPath);
        public override int GetHashCode() => _path.GetHashCode();
        public static bool operator ==(NPath a, NPath b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(NPath a, NPath b) => !(a == b);
    }
}
