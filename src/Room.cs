/*
 * Switches a room between layouts by enabling one layout object and hiding the others, and
 * retextures ceiling, wall and floor objects with the materials stored for a layout. Layouts and
 * all three material arrays are indexed by the layout's enum value.
 */
using UnityEngine;

[System.Serializable]
public class Room : MonoBehaviour {
    // VARIABLES
    //#################################################
    public ROOM_LAYOUT CurrentLayout;
    public GameObject[] Layouts;

    public Material[] CeilingMaterials;

    public Material[] WallMaterials;

    public Material[] FloorMaterials;

    private UnityEngine.Rendering.SphericalHarmonicsL2[] bakedLightProbe;
    //#################################################

    // FUNCTIONS
    //#################################################
    public void ChangeLayout(ROOM_LAYOUT layout) {
        // If the chosen slot is empty, nothing changes and the current layout stays visible.
        if (Layouts[(int)layout] == null)
            return;

        Layouts[(int)layout].SetActive(true);

        for (int i = 0; i < Layouts.Length; i++) {
            if (Layouts[i] != null && i != (int)layout) {
                Layouts[i].gameObject.SetActive(false);
            }
        }
    }

    public void UpdateMaterialArray(Material[] materialList, ROOM_LAYOUT layout, Material material) {
        materialList[(int)layout] = material;
    }

    public void ChangeCurrentMaterial(ROOM_LAYOUT layout) {
        // Scans every active GameObject; each takes the material for the first of Ceiling, Wall or
        // Floor its name contains, checked in that order, so "FloorWall" gets the wall material.
        GameObject[] allObjects = FindObjectsOfType<GameObject>();
        for (int i = 0; i < allObjects.Length; i++) {
            if (allObjects[i].name.Contains("Ceiling")) {
                // A null material slot leaves the object's existing material unchanged.
                if(CeilingMaterials[(int)layout] != null) {
                    allObjects[i].GetComponent<MeshRenderer>().material = CeilingMaterials[(int)layout];
                }

                continue;
            }

            if(allObjects[i].name.Contains("Wall")) {
                if (WallMaterials[(int)layout] != null) {
                    allObjects[i].GetComponent<MeshRenderer>().material = WallMaterials[(int)layout];
                }

                continue;
            }

            if (allObjects[i].name.Contains("Floor")) {
                if (FloorMaterials[(int)layout] != null) {
                    allObjects[i].GetComponent<MeshRenderer>().material = FloorMaterials[(int)layout];
                }

                continue;
            }
        }
    }
    //#################################################
}
