using UnityEngine;

/// <summary>
/// Reads and writes the text of the TextMesh on this object.
/// </summary>
public class TextLabel : MonoBehaviour
{
    public string Text
    {
        get { return GetComponent<TextMesh>().text; }
        set { GetComponent<TextMesh>().text = value; }
    }
}
