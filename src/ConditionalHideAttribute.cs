using UnityEngine;

/// <summary>
/// Inspector attribute: the field it marks is shown only while the bool field named by
/// ConditionalSourceField is set; HideInInspector hides it entirely instead of greying it out.
/// </summary>
public class ConditionalHideAttribute : PropertyAttribute
{
    public string ConditionalSourceField;
    public bool HideInInspector;

    public ConditionalHideAttribute(string conditionalSourceField, bool hideInInspector)
    {
        ConditionalSourceField = conditionalSourceField;
        HideInInspector = hideInInspector;
    }
}
