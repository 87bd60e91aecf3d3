using UnityEngine;

/// <summary>
/// The notes the player finds, shown in turn on this object's TextLabel.
/// </summary>
public class PlayerNotes : MonoBehaviour
{
    public string[] Notes;

    private int NextNote;

    /// <summary>
    /// Shows the next note, starting over after the last one.
    /// </summary>
    public void ShowNote()
    {
        GetComponent<TextLabel>().Text = Notes[NextNote % Notes.Length];
        NextNote++;

        if (renderer)
            renderer.enabled = true;
    }
}
