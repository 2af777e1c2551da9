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
		// Acts only when Platform is exactly Android; combined flags don't match.
		if (Platform == Platforms.Android)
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
