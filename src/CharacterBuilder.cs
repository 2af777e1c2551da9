/*
 * Shapes a character rig into one evolution. It resolves a definition's slash-separated node paths
 * to transforms, activates those nodes and disables everything else under Root. It then adds glow
 * copies of tagged sprites when the glow flag for that state is set. It can also destroy leaf
 * nodes unused by any definition, and it can shift sprite sorting orders from cached base values.
 * The rig asset names are chosen by device memory capability.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterBuilder : MonoBehaviour
{
    public class Node
	{
		public string			Name { get; set; }
		public List<Node>		Children { get; set; }
		public GameObject		Object { get; set; }
	}

    public static readonly string CharacterRigAssetHighSpec = "char_rig";
    public static readonly string CharacterRigAssetLowSpec = "char_rig_lowspec";

	/// <summary>
	/// Low-memory devices get the lowspec rig name. With no DeviceQualityManager instance, the
	/// high-spec name is used.
	/// </summary>
	public static string CharacterRigAsset
	{
		get
		{
			var deviceManager = DeviceQualityManager.Instance;
			if (deviceManager && DeviceQualityManager.Instance.CurrentDevice.MemoryCapability == DeviceQualityManager.MemoryCapability.Low)
			{
				return CharacterRigAssetLowSpec;
			}
			else
			{
				return CharacterRigAssetHighSpec;
			}
		}
	}

	public static readonly string CharacterGlowableTag = "CharacterGlowable";
	public static readonly string CharacterGlowTag = "CharacterGlow";

	public static readonly string OddballRigAssetHighSpec = "oddball_rig";
    public static readonly string OddballRigAssetLowSpec = "oddball_rig_lowspec";

    public static string OddballRigAsset
    {
        get
        {
			var deviceManager = DeviceQualityManager.Instance;

            if (deviceManager && DeviceQualityManager.Instance.CurrentDevice.MemoryCapability == DeviceQualityManager.MemoryCapability.Low)
            {
                return OddballRigAssetLowSpec;
            }
            else
            {
                return OddballRigAssetHighSpec;
            }
        }
    }
	
	#region Character Glow

	[Header("Glow Parameters")]
	public Material		CharacterGlowMaterial;
	public float		GlowOutlineSize = 0.2f;
	public int			GlowSortingOrder;
	public string		GlowSortingLayer;

	public bool			EnableGlowForNormalEvolution;
	public bool			EnableGlowForGasMaskEvolution;
	public bool			EnableGlowForGlowEvolution;
	public bool			EnableGlowForGreenSkinEvolution;
	public bool			EnableGlowForAntennaEvolution;
    public bool			EnableGlowForNoseEvolution;
    public bool			EnableGlowForArmsEvolution;

	private List<GameObject> m_glowNodes = new List<GameObject>();
	#endregion

	public Transform	Root;

	public Character Character { get; private set; }

	/// <summary>
	/// Caches each SpriteRenderer's original sorting order only once, inactive ones included, so
	/// later offsets start from the base value and do not add up.
	/// </summary>
	public void Initialise()
    {
		if (m_spriteRenderers == null)
        {
			m_spriteRenderers = new List<SpriteRendererInfo>();
			SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>(true);
			for (int i = 0; i < renderers.Length; i++)
            {
                m_spriteRenderers.Add(new SpriteRendererInfo() { Renderer = renderers[i], SortOrder = renderers[i].sortingOrder });
            }
        }
    }

	public void Build(Character character, CharacterEvolutionMappings.EvoState evoState)
    {
        if (character != null)
        {
			Character = character;
            // The definition is looked up by the enum's integer value. An index past the array's
            // end throws.
            var definition = character.Definitions[(int)evoState];
            Build(definition);
        }
    }

	public void Build(CharacterDefinition definition)
    {
		// Glow is applied after activation because FindGlowableNodes skips objects that are not
		// activeSelf.
		List<GameObject> activeNodes = GetActiveNodes(definition);
		DisableUnusedNodes(activeNodes, Root);
		ApplyGlow(definition.EvoState);
	}

    /// <summary>
    /// Walks the path list in order, using each path's last segment as a child name. A path that
    /// starts with the previous match is searched under the last matched transform. Any other path
    /// is searched in each ancestor of that transform, going upward. For example, "a/b", then
    /// "a/b/c" finds c under b, and then "a/d" finds d under b's parent.
    /// </summary>
    private List<GameObject> GetActiveNodes(CharacterDefinition definition)
    {
		List<GameObject> activeNodes = new List<GameObject>();
		Transform activeRoot = gameObject.transform;
		string currentActiveNode = string.Empty;

		try
        {
            for (int i = 0; i < definition.ActiveNodes.Count; i++)
            {
    			string node = definition.ActiveNodes[i];
    			string context = GetChildContext(node);
    			// Paths without a '/' are skipped.
    			if (context == null) continue;

    			if (string.IsNullOrEmpty(currentActiveNode) || node.StartsWith(currentActiveNode))
    				activeRoot = activeRoot.transform.Find(context);
    			else
                {
    				for (Transform parent = activeRoot.parent; parent != null; parent = parent.parent)
                    {
    					activeRoot = parent.Find(context);
    					if (activeRoot != null)
    						break;
    				}
    			}

    			if (activeRoot != null)
                {
    				currentActiveNode = node;
    				activeNodes.Add(activeRoot.gameObject);
    			}
    		}
        }
        catch(System.Exception)
        {
            // Any exception ends the walk and returns the nodes matched so far. One example is a
            // lookup on a null transform after an earlier path failed to match.
            return activeNodes;
        }

		return activeNodes;
    }

	/// <summary>
	/// Returns the text after the last '/', so "body/head/eyes" gives "eyes". A path with no slash
	/// gives null.
	/// </summary>
	private string GetChildContext(string context)
    {
		int index = context.LastIndexOf('/');
		if (index == -1)
			return null;
		return context.Substring(index + 1);
	}

	/// <summary>
	/// Root is always kept active. Any other node is active only if it was matched, and the
	/// recursion goes only below active nodes. Descendants of a disabled node keep their own flags
	/// but are hidden by it.
	/// </summary>
	private void DisableUnusedNodes(List<GameObject> activeNodes, Transform root)
    {
		GameObject		current  = root.gameObject;
		
		if (activeNodes.Contains(current) || root == Root)
        {
			current.SetActive(true);
			for (int i = 0; i < root.childCount; i++)
				DisableUnusedNodes(activeNodes, root.GetChild(i));
		}
		else
			current.SetActive(false);
	}
	
	public void BuildEvolution(CharacterEvolutionMappings.EvoState state)
    {
		CharacterEvolutionMappings mappings = GetComponent<CharacterEvolutionMappings>();
		if (mappings == null)
			return;
		mappings.ApplyEvolutionState(state);
		ApplyGlow(state);
	}

	#region Character Glow

	private void ApplyGlow(CharacterEvolutionMappings.EvoState state)
    {
		int i;
		for (i = 0; i < m_glowNodes.Count; i++)
        {
			// Detaching first takes the copy out of the hierarchy at once, before it is destroyed.
			m_glowNodes[i].transform.parent = null;
			ClickerHelpers.DestroyObject(m_glowNodes[i]);
		}
		m_glowNodes.Clear();
		
		if (state == CharacterEvolutionMappings.EvoState.Normal && EnableGlowForNormalEvolution)
			FindGlowableNodes(Root);
		else if (state == CharacterEvolutionMappings.EvoState.GasMask && EnableGlowForGasMaskEvolution)
			FindGlowableNodes(Root);
		else if (state == CharacterEvolutionMappings.EvoState.Glow && EnableGlowForGlowEvolution)
			FindGlowableNodes(Root);
		else if (state == CharacterEvolutionMappings.EvoState.GreenSkin && EnableGlowForGreenSkinEvolution)
			FindGlowableNodes(Root);
		else if (state == CharacterEvolutionMappings.EvoState.Antenna && EnableGlowForAntennaEvolution)
			FindGlowableNodes(Root);
		else if (state == CharacterEvolutionMappings.EvoState.Nose && EnableGlowForNoseEvolution)
			FindGlowableNodes(Root);
		else if (state == CharacterEvolutionMappings.EvoState.Arms && EnableGlowForArmsEvolution)
			FindGlowableNodes(Root);

		// Runs whether or not any glow copies were made.
		GlowableCharacterDefaults gd = GetComponent<GlowableCharacterDefaults>();
		if (gd != null)
			gd.InitialiseGlows();
    }

	/// <summary>
	/// Skips disabled subtrees. A tagged node is copied as its own child at identity transform,
	/// with the glow material and sorting, and the search does not go below it.
	/// </summary>
	private void FindGlowableNodes(Transform root)
    {
		if (!root.gameObject.activeSelf)
			return;

		bool glowNode = root.gameObject.CompareTag(CharacterGlowableTag);
		if (glowNode)
        {
			GameObject obj = Object.Instantiate(root.gameObject) as GameObject;
			obj.transform.SetParent(root, false);
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			obj.transform.localRotation = Quaternion.identity;
			// The glow tag marks the copy for FindGlowNodes.
			obj.tag = CharacterGlowTag;
			m_glowNodes.Add(obj);

			SpriteRenderer renderer = obj.GetComponent<SpriteRenderer>();
			renderer.sharedMaterial = CharacterGlowMaterial;
			renderer.sortingLayerName = GlowSortingLayer;
			renderer.sortingOrder = GlowSortingOrder;
			// The glow copy just added is itself a child, so a count above one means the original
			// had children.
			if (root.childCount > 1)
            {
				// Is a leaf, but also has children
				Debug.LogWarning(string.Format("{0} is a glowable node with children. Children will be ignored.", root.gameObject.name));
			}
		}
		else
        {
			for (int i = 0; i < root.childCount; i++)
				FindGlowableNodes(root.GetChild(i));
		}
	}

	/// <summary>
	/// Destroys every glow-tagged object under root without looking inside them.
	/// </summary>
	private void FindGlowNodes(Transform root)
    {
		if (root.gameObject.CompareTag(CharacterGlowTag))
			ClickerHelpers.DestroyObject(root.gameObject);
		else
        {
			for (int i = 0; i < root.childCount; i++)
				FindGlowNodes(root.GetChild(i));
		}
	}

	#endregion

	/// <summary>
	/// Takes the union of nodes matched by every non-null definition, so a node used by any
	/// evolution survives.
	/// </summary>
	public void CullUnusedNodes(Character character)
    {
		var activeNodes = new HashSet<GameObject>();
		for (int i = 0; i < character.Definitions.Length; i++)
        {
			if (character.Definitions[i] != null)
            {
				List<GameObject> nodes = GetActiveNodes(character.Definitions[i]);
				for (int j = 0; j < nodes.Count; j++)
					activeNodes.Add(nodes[j]);
			}
		}
		CullUnusedNodes(activeNodes, Root);
	}
	
	/// <summary>
	/// Only leaves are checked. A leaf is destroyed when it is disabled and in no definition, and
	/// parents are never removed. Object.Destroy is deferred to the end of the frame, so childCount
	/// stays steady during the loop.
	/// </summary>
	private void CullUnusedNodes(HashSet<GameObject> activeNodes, Transform root)
    {
		if (root.childCount == 0)
        {
			GameObject current = root.gameObject;
			if (!current.activeSelf && !activeNodes.Contains(current))
				Object.Destroy(current);
		}
		else
        {
			for (int i = 0; i < root.childCount; i++)
				CullUnusedNodes(activeNodes, root.GetChild(i));
		}
	}

	private struct SpriteRendererInfo
    {
		public SpriteRenderer Renderer;
		public int SortOrder;
	}

	private List<SpriteRendererInfo> m_spriteRenderers;

	/// <summary>
	/// Each order is base plus parentSiblingIndex × spriteOffset. For example, base 3, index 2 and
	/// offset 10 give 23. Destroyed renderers are skipped.
	/// </summary>
	public void SetSpriteOffsets(int parentSiblingIndex, int spriteOffset)
    {
		Initialise();
		
		for (int i = 0; i < m_spriteRenderers.Count; i++)
        {
			SpriteRendererInfo r = m_spriteRenderers[i];
			if (r.Renderer != null)
				m_spriteRenderers[i].Renderer.sortingOrder = m_spriteRenderers[i].SortOrder + parentSiblingIndex * spriteOffset;
		}
	}
}
