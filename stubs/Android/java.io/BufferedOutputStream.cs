// Stand-in for Java's java.io.BufferedOutputStream over the file stream the game wraps: bytes
// are held until flush or close.
using System.Collections.Generic;

namespace java.io
{
	public class BufferedOutputStream
	{
		private readonly FileOutputStream m_out;
		private readonly List<byte> m_buffer = new List<byte>();

		public BufferedOutputStream(FileOutputStream output)
		{
			m_out = output;
		}

		public void write(byte[] b)
		{
			m_buffer.AddRange(b);
		}

		public void flush()
		{
			m_out.write(m_buffer.ToArray());
			m_buffer.Clear();
			m_out.flush();
		}

		public void close()
		{
			flush();
			m_out.close();
		}
	}
}
