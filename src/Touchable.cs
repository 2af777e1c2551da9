/*
 * A UI graphic that draws nothing but can still be hit by raycasts. It clears every mesh it is
 * asked for and reports a hit whenever it is active and enabled. While enabled it stays in
 * TouchableRegistry, where TouchableRaycaster finds it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Touchable : Graphic
{
    public int inputPriority = 0;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Registration follows enable state, so only enabled touchables are candidates for
        // raycasts.
        TouchableRegistry.Instance.Register(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        TouchableRegistry.Instance.Deregister(this);
    }

    public override bool Raycast(Vector2 sp, Camera eventCamera)
    {
        return gameObject.activeInHierarchy && isActiveAndEnabled;
    }

    [System.Obsolete]
    override protected void OnFillVBO(List<UIVertex> vbo)
    {
    }

    [System.Obsolete]
    override protected void OnPopulateMesh(Mesh m)
    {
        m.Clear();
    }

    override protected void OnPopulateMesh(VertexHelper toFill)
    {
        toFill.Clear();
    }
}
