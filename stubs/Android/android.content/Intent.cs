// Stand-in for Android's android.content.Intent: the action, data and flags it is given.
namespace android.content
{
	public class Intent
	{
		public string Action;
		public android.net.Uri Data;
		public int Flags;

		public Intent setAction(string action)
		{
			Action = action;
			return this;
		}

		public Intent setData(android.net.Uri data)
		{
			Data = data;
			return this;
		}

		public Intent addFlags(int flags)
		{
			Flags |= flags;
			return this;
		}
	}
}
