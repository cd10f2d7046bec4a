/*
 * Makes an object follow its parent resizer's scale. It registers in Start, which also applies the
 * parent's current scale, and it resizes again each time the parent calls Resize.
 */
using UnityEngine;

public class ParticleResizer : MonoBehaviour
{
    public ParticleResizerParent parentResizer;

    void Start()
    {
        if (this.parentResizer != null)
        {
            this.parentResizer.AddChild(this);
        }
    }

    public void Resize()
    {
        float myScaleX = this.gameObject.transform.localScale.x;
        float myScaleY = this.gameObject.transform.localScale.y;
        float myScaleZ = this.gameObject.transform.localScale.z;
        // Magnitudes come from the parent, but each axis keeps this object's own sign so mirrored
        // effects stay mirrored: own (-1, 1, 1) with parent (2, 2, 2) becomes (-2, 2, 2).
        // parentResizer must be set before this runs.
        if (this.gameObject.transform.localScale.x != this.parentResizer.gameObject.transform.localScale.x ||
            this.gameObject.transform.localScale.y != this.parentResizer.gameObject.transform.localScale.y ||
            this.gameObject.transform.localScale.z != this.parentResizer.gameObject.transform.localScale.z)
        {
            float newScaleX = this.parentResizer.gameObject.transform.localScale.x;
            float newScaleY = this.parentResizer.gameObject.transform.localScale.y;
            float newScaleZ = this.parentResizer.gameObject.transform.localScale.z;
            if (myScaleX < 0)
            {
                newScaleX = -1 * newScaleX;
            }
            if (myScaleY < 0)
            {
                newScaleY = -1 * newScaleY;
            }
            if (myScaleZ < 0)
            {
                newScaleZ = -1 * newScaleZ;
            }

            this.gameObject.transform.localScale = new Vector3(newScaleX, newScaleY, newScaleZ);
        }
    }

    public void SetScale(Vector3 newScale)
    {
        // Sets the scale directly; the next Resize replaces the magnitudes with the parent's.
        this.gameObject.transform.localScale = newScale;
    }
}
