/*
 * Holds one room's door IDs and death-room number, and publishes them through UPDATE_DOORS_ID when
 * an untagged collider enters. Whenever TOGGLE_OFFMESHLINK_ACTIVE is raised, it also re-activates
 * any OffMeshLink on its own object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class MonsterRoomTrigger : MonoBehaviour
{
    public List<int> DoorIdsForThisRoom = new List<int>();
    public int MonsterDeathRoom = 0;

    /// <summary>
    /// The listener exists only while enabled; OnDisable removes the same delegate.
    /// </summary>
    private void OnEnable()
    {
        EventManager.AddListener(EVENT.TOGGLE_OFFMESHLINK_ACTIVE, OnToggleOffMeshLinkActive);
    }

    private void OnDisable()
    {
        EventManager.RemoveListener(EVENT.TOGGLE_OFFMESHLINK_ACTIVE, OnToggleOffMeshLinkActive);
    }

    private void OnToggleOffMeshLinkActive()
    {
        // Only switches activated on; nothing here turns it off. Objects without an OffMeshLink
        // ignore the event.
        if (gameObject.GetComponent<OffMeshLink>() != null && gameObject.GetComponent<OffMeshLink>().activated == false)
        {
            gameObject.GetComponent<OffMeshLink>().activated = true;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("Untagged")) // the only collider that is found inside a has nametag none
        {
            EventManager.TriggerEvent<List<int>, int>(EVENT.UPDATE_DOORS_ID, DoorIdsForThisRoom, MonsterDeathRoom);
        }
    }
}
