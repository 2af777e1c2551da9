/*
 * A lazily created, process-wide list of enabled Touchables. Each Touchable adds itself on enable
 * and removes itself on disable, and TouchableRaycaster reads the list directly.
 */
using System.Collections.Generic;

public class TouchableRegistry
{
    public List<Touchable> Touchables { get; private set; }
    private static TouchableRegistry s_instance;

    private TouchableRegistry()
    {
        Touchables = new List<Touchable>();
    }

    public static TouchableRegistry Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new TouchableRegistry();
            }

            return s_instance;
        }
    }

    public void Register(Touchable touchable)
    {
        // There is no duplicate check. Remove drops one occurrence per call, so enable and disable
        // pairs stay balanced.
        Touchables.Add(touchable);
    }

    public void Deregister(Touchable touchable)
    {
        Touchables.Remove(touchable);
    }
}
