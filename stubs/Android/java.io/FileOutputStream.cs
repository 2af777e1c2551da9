// Stand-in for Java's java.io.FileOutputStream: creates the file and writes bytes to it.
namespace java.io
{
	public class FileOutputStream
	{
		private readonly System.IO.FileStream m_stream;

		public FileOutputStream(File file)
		{
			m_stream = System.IO.File.Create(file.Path);
		}

		public void write(byte[] b)
		{
			m_stream.Write(b, 0, b.Length);
		}

		public void flush()
		{
			m_stream.Flush();
		}

		public void close()
		{
			m_stream.Dispose();
		}
	}
}
