using System.Collections.Generic;

/// <summary>
/// A plain class, not a MonoBehaviour, so Unity never calls OnEnable or OnDisable here; the owner
/// must call them.
/// </summary>
public class Inventory
{
    public List<int> keyIDs = new List<int>();

    public void OnEnable()
    {
        // events should be invoked by the PlayerController
        EventManager.AddListener<int>(EVENT.REMOVE_FROM_INVENTORY, OnRemoveFromInventory);
        EventManager.AddListener<int>(EVENT.ADD_TO_INVENTORY, OnAddToInventory);
    }

    public void OnDisable()
    {
        // events should be invoked by the PlayerController
        EventManager.RemoveListener<int>(EVENT.REMOVE_FROM_INVENTORY, OnRemoveFromInventory);
        EventManager.RemoveListener<int>(EVENT.ADD_TO_INVENTORY, OnAddToInventory);
    }

    private void OnRemoveFromInventory(int keyID)
    {
        // Throws if the list is empty.
        UnityEngine.Debug.Log(keyIDs[0]);
        // Removing from the back, so no entry is skipped after a removal and every copy of the ID goes.
        for (int i = keyIDs.Count - 1; i >= 0; i--)
        {
            if (keyIDs[i] == keyID)
            {
                keyIDs.RemoveAt(i);
            }
        }
    }

    private void OnAddToInventory(int keyID)
    {
        keyIDs.Add(keyID);
    }

    private void OnEnterMenu()
    {
        // Passes the live list itself, so the UI reads the current keys.
        EventManager.TriggerEvent<List<int>>(EVENT.SEND_KEYS_TO_UI, keyIDs);
    }
}
