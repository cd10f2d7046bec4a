using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SetFontFilteringToPoint : MonoBehaviour
{
    void Start()
    {
        // Switches the Text's font texture to point filtering, also in the editor.
        gameObject.GetComponent<Text>().font.material.mainTexture.filterMode = FilterMode.Point;
    }
}
