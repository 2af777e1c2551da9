/*
 * Asset for one evolution stage: the lowest lifetime reset count at which it applies, plus one
 * sprite for each image slot that MonkeyEvolution fills.
 */
using MelriLor.Core;
using UnityEngine;

[AssetCreator]
public class MonkeyEvolutionDefinition : ScriptableObject
{
	public int NumResets;

    public Sprite Antennae01;
    public Sprite Antennae02;
    public Sprite ArmsManic;
    public Sprite BodyDefault;
    public Sprite BodyManic;
    public Sprite BrainGlass;
    public Sprite BrainGlassGlow;
    public Sprite BrainMatter;
    public Sprite HeadDeadpan;
    public Sprite HeadDefault;
    public Sprite HeadManic;
    public Sprite Tail;
}
