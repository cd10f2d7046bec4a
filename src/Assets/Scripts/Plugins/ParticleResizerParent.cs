/*
 * Holds registered ParticleResizers and pushes its scale to them; call Resize after changing this
 * object's scale.
 */
using System.Collections;
using UnityEngine;

public class ParticleResizerParent : MonoBehaviour
{
    private ArrayList children = new ArrayList();

    public void AddChild(ParticleResizer child)
    {
        this.children.Add(child);
        child.Resize();
    }

    public void Resize()
    {
        for (int i = 0; i < this.children.Count; i++)
        {
            ((ParticleResizer)this.children[i]).Resize();
        }
    }
}
