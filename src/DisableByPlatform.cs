using UnityEngine;

public class DisableByPlatform : MonoBehaviour 
{
	[System.Flags]
	public enum Platforms
	{
		PC		= 1,
		iOS		= 2,
		tvOS	= 4,
		Android = 8,
	}

	public enum ActionOnAwake
	{
		Disable,
		Destroy,
	}

	public ActionOnAwake Action;
	public Platforms Platform;

	void Awake()
	{
		// Acts when the running platform is one of the selected Platform flags.
		Platforms current = 0;
#if UNITY_TVOS
		current = Platforms.tvOS;
#elif UNITY_IOS
		current = Platforms.iOS;
#elif UNITY_ANDROID
		current = Platforms.Android;
#elif UNITY_STANDALONE
		current = Platforms.PC;
#endif
		if ((Platform & current) != 0)
		{
			DoAction();
		}
	}

	void DoAction()
	{
		if (Action == ActionOnAwake.Destroy)
		{
			Destroy(gameObject);
		}
		else if (Action == ActionOnAwake.Disable)
		{
			gameObject.SetActive(false);
		}
	}
}
