/*
 * Serializable save state holding a list of integers for keys in the inventory.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

[System.Serializable]
public struct SaveData {
    public List<int> KeysInInventory;
}
