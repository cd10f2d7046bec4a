/*
 * Builds a dropdown from copies of a template item. AddItem stacks the copies under a popup
 * canvas, ToggleDropdown shows or hides that canvas, and each item's click comes back through
 * OnSelectItem. OnSelectItem updates the caption and reports the new ID through dropdownCallback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CustomDropdown : MonoBehaviour
{
    public CustomDropdownItem itemTemplate;
    public int paddingX;
    public int paddingY;
    private float itemHeight;
    public delegate void DropdownCallback(int itemID);
    private int currentItemID = -1;
    public Text selectedItemText;
    public GameObject dropDownCanvas;
    public DropdownCallback dropdownCallback;

    private List<CustomDropdownItem> items = new List<CustomDropdownItem>();

    private void Init()
    {
        // Runs on every AddItem, so adding an item also closes an open list.
        this.dropDownCanvas.SetActive(false);
        this.itemHeight = this.itemTemplate.gameObject.GetComponent<RectTransform>().rect.height;
    }

    public void AddItem(int itemID, string itemName, bool bEnabled)
    {
        this.Init();

        int totalItems = this.items.Count;
        // The first item added becomes the selection without firing the callback.
        if (totalItems == 0)
        {
            this.currentItemID = itemID;
            this.selectedItemText.text = itemName;
        }
        CustomDropdownItem item = GameObject.Instantiate(this.itemTemplate).GetComponent<CustomDropdownItem>();

        item.transform.SetParent(this.dropDownCanvas.transform);
        item.transform.localScale = Vector3.one;
        // Items stack downward by the template's height: with paddingY 10 and height 30, the third
        // item sits at y = -50.
        item.transform.localPosition = new Vector3(this.paddingX, paddingY - (totalItems * this.itemHeight), 0);
        item.itemID = itemID;
        item.itemText.text = itemName;
        item.bEnabled = bEnabled;
        item.gameObject.SetActive(true);
        this.items.Add(item);
    }

    public void SetSelectedItemData(int itemID, string itemName)
    {
        this.currentItemID = itemID;
        this.selectedItemText.text = itemName;
    }

    public void ToggleDropdown()
    {
        AssetManager.PlayClickSFX();
        this.dropDownCanvas.SetActive(!this.dropDownCanvas.activeSelf);
    }

    public void OnSelectItem(CustomDropdownItem item, bool bEnabled)
    {
        AssetManager.PlayClickAltSFX();

        this.dropDownCanvas.SetActive(false);

        // The list closes even when the current item or a disabled one is picked, but neither case
        // changes the caption or calls back.
        if (this.currentItemID == item.itemID || !bEnabled)
        {
            return;
        }

        this.selectedItemText.text = item.itemText.text;
        this.currentItemID = item.itemID;

        if (this.dropdownCallback != null)
        {
            this.dropdownCallback(item.itemID);
        }
    }

    public void Hide()
    {
        this.dropDownCanvas.SetActive(false);
    }

    /// <summary>
    /// Takes a list index, not an itemID, and treats the item as enabled whatever its flag says.
    /// </summary>
    public void SelectItem(int i)
    {
        this.OnSelectItem(this.items[i], true);
    }
}
