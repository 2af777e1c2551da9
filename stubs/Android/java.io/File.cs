// Stand-in for Java's java.io.File: a path, a folder or a file in a folder.
namespace java.io
{
	public class File
	{
		public readonly string Path;

		public File(string pathname)
		{
			Path = pathname;
		}

		public File(File parent, string child)
		{
			Path = System.IO.Path.Combine(parent.Path, child);
		}

		public string getName()
		{
			return System.IO.Path.GetFileName(Path);
		}
	}
}
