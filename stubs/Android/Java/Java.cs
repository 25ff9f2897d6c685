// Stand-in for Mono.Android's Java.Lang and Java.IO bindings (Java.Lang.Object, Java.IO.File): plain .NET types.
using System;
using System.IO;

namespace Java.Lang
{
    /// <summary>Base of every Android object.</summary>
    public class Object
    {
    }

    /// <summary>Base of the Java exceptions the stand-in throws.</summary>
    public class Throwable : System.Exception
    {
        /// <summary>Creates the exception with a message.</summary>
        public Throwable(string message) : base(message)
        {
        }
    }

    /// <summary>Thrown for a bad argument, as Android does (e.g. FileProvider without a matching root).</summary>
    public class IllegalArgumentException : Throwable
    {
        /// <summary>Creates the exception with a message.</summary>
        public IllegalArgumentException(string message) : base(message)
        {
        }
    }
}

namespace Java.IO
{
    /// <summary>A path on the device's file system (the host's file system here).</summary>
    public class File : Java.Lang.Object
    {
        /// <summary>Creates a file for a path.</summary>
        public File(string path)
        {
            Path = path ?? throw new ArgumentNullException(nameof(path));
        }

        /// <summary>Creates a file for a child of a directory.</summary>
        public File(File parent, string child) : this(System.IO.Path.Combine(parent.Path, child))
        {
        }

        /// <summary>The path as given.</summary>
        public string Path { get; }

        /// <summary>The absolute path.</summary>
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        /// <summary>The last segment of the path.</summary>
        public string Name => System.IO.Path.GetFileName(Path);

        /// <summary>True when a file or directory exists at the path.</summary>
        public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);

        /// <summary>True when the path is a directory.</summary>
        public bool IsDirectory => Directory.Exists(Path);

        /// <summary>Creates the directory and its parents; true when it was created.</summary>
        public bool Mkdirs()
        {
            if (Directory.Exists(Path))
            {
                return false;
            }
            Directory.CreateDirectory(Path);
            return true;
        }

        /// <inheritdoc/>
        public override string ToString() => Path;
    }
}
