/*
 * Tags a game object with an inventory item's id string and type.
 */
using SportsData;
using UnityEngine;

public class InventoryItemId : MonoBehaviour
{
    public string id;
    public InventoryItemType type;
}
