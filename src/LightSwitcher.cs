/*
 * On each TOGGLE_LIGHTS event, flips every direct child that has a Light component. Other children
 * and deeper descendants are left alone.
 */
using UnityEngine;

public class LightSwitcher : MonoBehaviour
{
    private void OnEnable()
    {
        EventManager.AddListener(EVENT.TOGGLE_LIGHTS, ToggleLight);
    }

    private void OnDisable()
    {
        EventManager.RemoveListener(EVENT.TOGGLE_LIGHTS, ToggleLight);
    }

    public void ToggleLight()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).gameObject.GetComponent<Light>())
            {
                if (transform.GetChild(i).gameObject.activeSelf)
                {
                    transform.GetChild(i).gameObject.SetActive(false);
                    // Skips the enable below, so a child that was just turned off stays off.
                    continue;
                }

                transform.GetChild(i).gameObject.SetActive(true);
            }
        }
    }
}
