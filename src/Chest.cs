/*
 * Handles a chest's lid and the items hidden in it. When the chest opens, the items may be
 * revealed: if the sequence shared by all chests says so, one to three of its hidden item objects
 * are switched on. Once open, Update swings the lid.
 */
using UnityEngine;
using System.Collections.Generic;

public class Chest : MonoBehaviour {

    public GameObject TopCover;
    public bool IsOpen;

    public List<GameObject> ItemSpawns;
    /// <summary>
    /// A single instance shared by every chest and created by the first chest to start, so its
    /// sequence runs across all chests rather than per chest.
    /// </summary>
    private static Permutator EmptySeq;

	// Use this for initialization
	void Start () {
        if(EmptySeq == null)
            EmptySeq = new Permutator(3, 10, 1);
        IsOpen = false;
	}

    private void Open()
    {
        IsOpen = true;

        if( !EmptySeq.Next )
        {
            // Integer Random.Range excludes the upper bound, so Count is 1, 2 or 3.
            int Count = Random.Range(1, 4);
            for (int i = 0; i < Count; i++)
            {
                int Index = Random.Range(0, ItemSpawns.Count);
                GameObject item = ItemSpawns[Index];
                // Removing the picked entry keeps one spawn from being chosen twice.
                ItemSpawns.RemoveAt(Index);
                item.SetActive(true);
            }
        }
    }

	// Update is called once per frame
	void Update () {
        if(IsOpen)
        {
            Quaternion NewRot = Quaternion.Euler(0.0f, 0.0f, 52.0f);
            // Slerping from the current rotation by deltaTime each frame eases the lid toward 52
            // degrees on Z, slowing as it nears.
            TopCover.transform.localRotation = Quaternion.Slerp(TopCover.transform.localRotation, NewRot, Time.deltaTime);
        }
	}
}
