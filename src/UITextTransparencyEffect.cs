/*
 * Fades in the child Text each time this object is enabled. Alpha restarts at -0.02 and rises by
 * 0.0003 per frame, so reaching 1 takes 3400 frames.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITextTransparencyEffect : MonoBehaviour
{
    private Text text;

    private void OnEnable()
    {
        text.color = new Color(text.color.r, text.color.g, text.color.b, -0.02f);
    }

    private void Awake()
    {
        text = transform.Find("Text").GetComponent<Text>();
    }

    private void Update()
    {
        if(text.color.a < 1.0f)
        {
            text.color = new Color(text.color.r, text.color.g, text.color.b, text.color.a + 0.0003f);
        }
    }
}
