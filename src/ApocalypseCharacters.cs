/*
 * Spawns a crowd of characters along a horizontal strip and makes each one alternate between
 * standing still and walking toward the middle point. SpawnCharacters must run first, because it
 * builds the per-character state list that Update reads every frame, and Update does nothing while
 * that list is null. Each entry's ElapsedTime also acts as a phase flag. It counts up from a
 * negative value while the character stands, then stays non-negative while it walks until it
 * reaches WalkingTime. NukeAllCharacters destroys the spawned objects and empties the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class ApocalypseCharacters : MonoBehaviour
{
	public Character[] Characters;
	public AnimationClip WalkingAnimation;
	public AnimationClip StandingAnimation;

	public int MaxNumCharacters;

	[System.Serializable]
	public class Range
	{
		public float Min;
		public float Max;

		/// <summary>
		/// Draws a uniform random float between Min and Max; the timing and speed settings below
		/// each draw their values through this.
		/// </summary>
		public float Get()
		{
			return UnityEngine.Random.Range (Min, Max);
		}
	}

	public Range WalkingSpeed;
	public Range WalkingTime;
	public Range StandingTime;
	public Range InitialStandingTime;

	/// <summary>
	/// Per-character state. Direction is +1 to walk right or -1 to walk left, and it is copied into
	/// the X scale to mirror the rig.
	/// </summary>
	public class ApocalypseCharacter
	{
		public GameObject Object { get; set; }
		public float WalkingTime { get; set; }
		public float WalkingSpeed { get; set; }
		public int Direction { get; set; }
		public float ElapsedTime { get; set; }
	}

	private List<ApocalypseCharacter> CharacterObjects { get; set; }
	private int SpriteRenderLayer { get; set; }

	public Transform LeftPoint;
	public Transform MiddlePoint;
	public Transform RightPoint;

	private float X(Transform t) { return t.localPosition.x; }

	public void SpawnCharacters ()
	{
		CharacterObjects = new List<ApocalypseCharacter>();

		// Sorting offset for the next character; it starts at zero so the first character keeps
		// its prefab sort orders.
		SpriteRenderLayer = 0;

		List<Character> characters = new List<Character>(Characters);
		characters.Shuffle();

		for (int i = 0; i < MaxNumCharacters; ++i) 
		{
			GameObject prefab = Resources.Load<GameObject>(CharacterBuilder.CharacterRigAsset);
			GameObject obj = GameObject.Instantiate(prefab) as GameObject;
			obj.transform.SetParent(transform, false);

			float x = UnityEngine.Random.Range(X(LeftPoint), X(RightPoint));
			obj.transform.localPosition = obj.transform.localPosition.SetX(x);

			ApocalypseCharacter c = new ApocalypseCharacter();
			c.Object = obj;
			c.WalkingTime = WalkingTime.Get();
			c.WalkingSpeed = WalkingSpeed.Get();
			// A negative start means the character stands for that many seconds before Update
			// switches it to walking.
			c.ElapsedTime = -InitialStandingTime.Get();
			// Characters left of MiddlePoint walk right (+1) and the rest walk left, so everyone
			// heads toward the middle.
			c.Direction = X(obj.transform) < X(MiddlePoint) ? 1 : -1;
			CharacterObjects.Add(c);

			Character character = characters.RemoveRandom<Character>();;
			CharacterBuilder builder = obj.GetComponent<CharacterBuilder>();
			builder.Build(character, CharacterEvolutionMappings.EvoState.Normal);
			builder.CullUnusedNodes(character);

			CharacterAnimation animation = obj.GetComponent<CharacterAnimation>();
			animation.Animation.AddClip(WalkingAnimation, WalkingAnimation.name);
			animation.Animation.AddClip(StandingAnimation, StandingAnimation.name);
			if (c.ElapsedTime < 0.0f)
			{
				animation.Animation.Play(StandingAnimation.name);
			}
			else
			{
				animation.Animation.Play(WalkingAnimation.name);
			}

			CharacterAudio audio = obj.GetComponent<CharacterAudio>();
			audio.Character = character;

			SpriteRenderer[] sprites = obj.GetComponentsInChildren<SpriteRenderer>(true);
			int spriteMaxRangeUsed = 0;
			for (int s = 0; s < sprites.Length; ++s)
			{
				SpriteRenderer sprite = sprites[s];
				sprite.sortingOrder += SpriteRenderLayer;

				spriteMaxRangeUsed = Mathf.Max(sprites[s].sortingOrder, spriteMaxRangeUsed);
			}
			// Stacks each character's sprites above the previous character's, so body parts of
			// different characters never interleave. For example, a rig whose sprites span orders
			// 0 to 25 gives the next character a base of 35, which moves its 0 to 25 up to 35 to
			// 60.
			SpriteRenderLayer = spriteMaxRangeUsed + 10;
		}
	}

	private void Update()
	{
		if (CharacterObjects == null)
			return;

		for (int i = 0; i < CharacterObjects.Count; ++i)
		{
			ApocalypseCharacter c = CharacterObjects[i];

			// The value before the increment is kept so the standing-to-walking switch fires only
			// on the frame where ElapsedTime crosses zero.
			float elapsedTime = c.ElapsedTime;
			c.ElapsedTime += Time.deltaTime;

			if (elapsedTime < 0.0f && c.ElapsedTime >= 0.0f)
			{
				CharacterAnimation characterAnimation = c.Object.GetComponent<CharacterAnimation>();
				characterAnimation.Animation.CrossFade(WalkingAnimation.name, 0.3f);

				Transform walkingTransform = c.Object.transform;
				walkingTransform.localScale = new Vector3(c.Direction, 1.0f, 1.0f);
			}

			if (c.ElapsedTime >= 0.0f)
			{
				Transform walkingTransform = c.Object.transform;
				// Moves by speed times frame time in the walking direction; for example, speed 2
				// over a 0.5 s frame with Direction -1 shifts X by -1.
				walkingTransform.localPosition = walkingTransform.localPosition.SetX(walkingTransform.localPosition.x + (c.WalkingSpeed * Time.deltaTime * c.Direction));
			}

			// The walk is finished. A new walk length and a negative standing time restart the
			// cycle, and the direction is re-aimed at the middle from the current position; the
			// scale only picks it up when the next walk begins.
			if (c.ElapsedTime >= c.WalkingTime)
			{
				c.WalkingTime = WalkingTime.Get();
				c.ElapsedTime = -StandingTime.Get();
				c.Direction = X(c.Object.transform) < X(MiddlePoint) ? 1 : -1;

				CharacterAnimation characterAnimation = c.Object.GetComponent<CharacterAnimation>();
				characterAnimation.Animation.CrossFade(StandingAnimation.name, 0.3f);
			}
		}
	}
		
	/// <summary>
	/// The list is cleared but kept, so Update keeps running over zero entries until
	/// SpawnCharacters builds a new one.
	/// </summary>
	public void NukeAllCharacters()
	{
		if (CharacterObjects != null)
		{
			for (int i = 0; i < CharacterObjects.Count; ++i)
			{
				ApocalypseCharacter c = CharacterObjects[i];
				Destroy(c.Object);
			}
			CharacterObjects.Clear();
		}
	}
}
