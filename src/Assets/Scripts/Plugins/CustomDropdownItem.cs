/*
 * One dropdown entry that forwards its click and enabled flag to dropdownParent.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomDropdownItem : MonoBehaviour
{
    public int itemID;
    public Text itemText;
    public bool bEnabled;
    public CustomDropdown dropdownParent;

    public void OnItemSelected()
    {
        this.dropdownParent.OnSelectItem(this, this.bEnabled);
    }
}
