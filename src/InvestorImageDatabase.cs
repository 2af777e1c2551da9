/*
 * Indexes the inspector-assigned sprites by their asset name. The dictionary is built in Awake, or
 * on the first read of Sprites if that read comes earlier.
 */
using UnityEngine;
using System.Collections.Generic;

public class InvestorImageDatabase : MonoBehaviour
{
    public Sprite[] InvestorSprites;

    private Dictionary<string, Sprite> m_sprites;

    public Dictionary<string, Sprite> Sprites
    {
        get
        {
            if (m_sprites == null)
                ArrayToDictionary();

            return m_sprites;
        }
    }

    private void Awake()
    {
        ArrayToDictionary();
    }

    private void ArrayToDictionary()
    {
        // Rebuilds from scratch each time it runs. Dictionary.Add throws on a repeated key, so
        // every sprite in the array needs a distinct name.
        m_sprites = new Dictionary<string, Sprite>(InvestorSprites.Length);
        foreach (Sprite s in InvestorSprites)
        {
            m_sprites.Add(s.name, s);
        }
    }
}
