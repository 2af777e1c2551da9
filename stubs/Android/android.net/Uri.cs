// Stand-in for Android's android.net.Uri: a parsed uri keeps its text.
namespace android.net
{
	public class Uri
	{
		private readonly string m_text;

		private Uri(string text)
		{
			m_text = text;
		}

		public static Uri parse(string text)
		{
			return new Uri(text);
		}

		public override string ToString()
		{
			return m_text;
		}
	}
}
