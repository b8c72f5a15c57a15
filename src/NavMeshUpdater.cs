/*
 * Pressing T spawns a floorTile copy 20 units along x from where this object stood at Start,
 * tagged as a NavMesh source.
 */
using UnityEngine;

public class NavMeshUpdater : MonoBehaviour
{
    public GameObject floorTile;

    private Vector3 place;

    void Start()
    {
        // Fixed once here, so repeated spawns land on the same spot.
        place = new Vector3(transform.position.x + 20, transform.position.y, transform.position.z);
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.T))
        {
            Spawn();
        }
    }

    void Spawn()
    {
        GameObject obj = Instantiate(floorTile, place, Quaternion.identity);
        obj.AddComponent<NavMeshSourceTag>();
    }
}
