/*
 * Asset holding share-text keys and four sprite layers. The populators disable any layer image
 * whose sprite is null.
 */
using MelriLor.Core;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialShareData : ScriptableObject 
{			
    public string[] SocialText;
    public Sprite   BackgroundLayer;
    public Sprite   BehindApocalypseLayer;
    public Sprite   EnvironmentLayer;
    public Sprite   ApocalypseLayer;
}
