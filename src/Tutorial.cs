/*
 * Describes one tutorial as an asset: text parts shown through a TutorialManager, prerequisite
 * tutorials, and unlockables granted when it finishes. StartTutorial binds the manager and shows
 * part 0, and each button click advances one part. After the last part, ViewAllText finishes at
 * once through StopTutorial. Custom instead hides the text and hands the manager a callback to
 * OnTutorialWait, so other code must end the tutorial. Only Complete is persisted, under ObjectID.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using MelriLor.Core;

[AssetCreator]
public class Tutorial : ScriptableObject, ISerializationCallbackReceiver
{
	public enum TutorialType
	{
		CauseDoomsday,
		DoomsdayIntro,
		FirstRoom,
		UpgradeRoom1,
		UpgradeRoom2,
		UnlockPressureGauge,
		UsePressureGauge,
		EnableNotifications,
		UnlockUpgrades,
		Presents1,
		Presents2,
		UnlockDoomsday,
		UseDoomsday,
		UnlockShop,
		UnlockEnvironment,
		Sale,
		NotEnoughHumans,
		MultiBuyButton,
		ShowRateGame,
		DismissRateGame,
		UnlockSpace,
		GoToSpace,
		SpaceRoomie,
		SpaceFacebook,
		SilverRoom,
		Missions
	}

	public string ObjectID;
	public TutorialType Type;
	public List<Tutorial> PreRequisites;

	#region stuff for dialogs
	
	public enum ExpressionType
	{
		Normal,
		Manic,
		Deadpan
	}

	public enum CompletionType
	{
		ViewAllText,
		Custom,
	}
		
	[Serializable]
	public class TutorialPart
	{
		public string TextKey;
		public float AnimationDelay;
		public ExpressionType FacialExpression;
	}

	public CompletionType CompletionTrigger;

	public List<TutorialPart> Parts;

	#endregion

	public TutorialManager.Unlockable[] Unlockables;

	public bool Complete
	{
		get;
		private set;
	}
	
	public bool InProgress
	{
		get;
		private set;
	}

	public TutorialManager Manager
	{
		get;
		private set;
	}

	public int CurrentPart
	{
		get;
		private set;
	}

	#region ISerializationCallbackReceiver implementation
	public void OnBeforeSerialize ()
	{
	}
	/// <summary>
	/// Unity calls this on every deserialization, so progress flags restart false and saved
	/// progress must be reapplied through FromDictionary.
	/// </summary>
	public void OnAfterDeserialize ()
	{
		InProgress = false;
		Complete = false;
	}

	public void ToDictionary(Dictionary<string, object> data)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		
		dict.Add("Complete", Complete);
		
		// Each tutorial needs a distinct ObjectID, because Dictionary.Add throws on a duplicate
		// key.
		data.Add(ObjectID, dict);
	}
	
	/// <summary>
	/// Expects the inner dictionary that ToDictionary stored under ObjectID, not the outer one.
	/// </summary>
	public void FromDictionary(Dictionary<string, object> data)
	{
		object val = null;
		if (data.TryGetValue("Complete", out val))
			Complete = System.Convert.ToBoolean(val);
	}
	#endregion

	public void StartTutorial(TutorialManager manager)
	{
		Manager = manager;
		
		CurrentPart = 0;
		
		InProgress = true;
		Complete = false;
		
		// Parts must hold at least one entry, or indexing part 0 throws.
		Manager.ShowUI(Parts[CurrentPart], null);
	}

	public void OnTutorialButtonClicked()
	{
		++CurrentPart;

		// With 3 parts, the third click sets CurrentPart to 3, which ends the text.
		if(CurrentPart >= Parts.Count)
		{
			if(CompletionTrigger == CompletionType.ViewAllText)
			{
				StopTutorial();
			}
			else if(CompletionTrigger == CompletionType.Custom)
			{
				Manager.ShowUI(null, () => {
					Manager.OnTutorialWait();
				});
			}
		}
		else
		{
			Manager.ShowUI(Parts[CurrentPart], null);
		}
	}

	public void StopTutorial()
	{
		Complete = true;
		InProgress = false;
		Manager.ShowUI(null, null);

		if(Unlockables != null)
		{
			for(int i = 0; i < Unlockables.Length; ++i)
			{
				Manager.Unlock(Unlockables[i]);
			}
		}
		
		Manager.OnTutorialStopped();
	}

	/// <summary>
	/// Unlike StopTutorial, this skips the UI and OnTutorialStopped. It uses the passed manager
	/// because Manager may never have been set.
	/// </summary>
	public void ForceComplete(TutorialManager manager)
	{
		Complete = true;
		InProgress = false;

		if(Unlockables != null)
		{
			for(int i = 0; i < Unlockables.Length; ++i)
			{
				manager.Unlock(Unlockables[i]);
			}
		}
	}

	/// <summary>
	/// An empty PreRequisites list returns true; the list itself must not be null.
	/// </summary>
	public bool ArePrerequisitesComplete(TutorialManager manager)
	{
		for(int i = 0; i < PreRequisites.Count; ++i)
		{
			Tutorial val = PreRequisites[i];

			if(!manager.IsComplete(val.Type))
			{
				return false;
			}
		}

		return true;
	}

	public void DebugComplete()
	{
	}
}
