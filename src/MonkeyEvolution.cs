/*
 * Swaps the sprites on groups of UI images to match one evolution definition. On enable, or when
 * Refresh is called, it uses NUFDefinition until the CauseDoomsday tutorial is complete. After
 * that it uses the definition matching the lifetime reset count. ApplySprites then writes each
 * sprite of that definition to every non-null image in the matching array.
 */
using UnityEngine;
using UnityEngine.UI;

public class MonkeyEvolution : MonoBehaviour
{
    [Header("Definitions")]
    public MonkeyEvolutionDefinition NUFDefinition;
    public MonkeyEvolutionDefinition[] Definitions;

    [Header("Image Nodes")]
    public Image[] Antennae01;
    public Image[] Antennae02;
    public Image[] ArmsManic;
    public Image[] BodyDefault;
    public Image[] BodyManic;
    public Image[] BrainGlass;
    public Image[] BrainGlassGlow;
    public Image[] BrainMatter;
    public Image[] HeadDeadpan;
    public Image[] HeadDefault;
    public Image[] HeadManic;
    public Image[] Tail;

    private void OnEnable()
    {
        Refresh();
    }

    public void Refresh()
    {
        var definition = GetCurrentDefinition();
        // Null happens when no definition's NumResets is at or below the reset count; the images
        // then keep their current sprites.
        if (definition != null)
        {
            ApplySprites(definition);
        }
    }

    public void ApplySprites(MonkeyEvolutionDefinition definition)
    {
        ApplySprite(Antennae01, definition.Antennae01);
        ApplySprite(Antennae02, definition.Antennae02);
        ApplySprite(ArmsManic, definition.ArmsManic);
        ApplySprite(BodyDefault, definition.BodyDefault);
        ApplySprite(BodyManic, definition.BodyManic);
        ApplySprite(BrainGlass, definition.BrainGlass);
        ApplySprite(BrainGlassGlow, definition.BrainGlassGlow);
        ApplySprite(BrainMatter, definition.BrainMatter);
        ApplySprite(HeadDeadpan, definition.HeadDeadpan);
        ApplySprite(HeadDefault, definition.HeadDefault);
        ApplySprite(HeadManic, definition.HeadManic);
        ApplySprite(Tail, definition.Tail);
    }

    private MonkeyEvolutionDefinition GetCurrentDefinition()
    {
        var tutorialManager = TutorialManager.Instance;
        if (tutorialManager.IsComplete(Tutorial.TutorialType.CauseDoomsday) == false)
        {
            return NUFDefinition;
        }

        MonkeyEvolutionDefinition current = null;
        int numResets = ClickerGameController.Instance.LifeTimeResets;
        // The last qualifying entry in array order wins, so Definitions must be sorted by
        // ascending NumResets. For example, with NumResets 0, 3 and 10 and 5 resets, the entry
        // with 3 is chosen.
        for (var i = 0; i < Definitions.Length; ++i)
        {
            if (Definitions[i].NumResets <= numResets)
            {
                current = Definitions[i];
            }
        }

        return current;
    }

    private void ApplySprite(Image[] images, Sprite sprite)
    {
        for (var i = 0; i < images.Length; ++i)
        {
            // Empty slots in the inspector array are skipped rather than throwing.
            if (images[i] != null)
            {
                // The definition's sprite is assigned as it is, including null.
                images[i].sprite = sprite;
            }
        }
    }
}
