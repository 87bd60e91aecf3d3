/*
 * Drives a door's open and close animations and its bash effects. SetState plays the animation and
 * sound only when the state really changes. Toggle refuses to act while an animation runs. Bash
 * spawns a short-lived spark effect turned toward the side the player stands on. Two coroutines
 * chain bashes with fixed delays: one adds a scream, and the other can remove the door mesh and
 * leave the doorway open.
 */
using UnityEngine;
using System.Collections;

public class Door : MonoBehaviour {

    public bool IsOpen;
    public float OpenDistance = 2.0f;
    public Transform playerLook;

    public AudioClip OpenSound;
    public AudioClip CloseSound;

    public GameObject BashEffect;
    public AudioClip BashScream;
    public AudioClip BashDestroy;

	// Use this for initialization
	void Start () {
        IsOpen = false;
        playerLook = GameObject.FindWithTag(Tags.LookDirection).transform;
	}

    private void SetState(bool bOpen)
    {
        // Calling Open on an open door, or Close on a closed one, does nothing, so sounds do not
        // replay.
        if (bOpen != IsOpen)
        {
            IsOpen = bOpen;
            if (bOpen)
            {
                animation.Play("DoorAnimOpen");
                AudioSource.PlayClipAtPoint(OpenSound, transform.position);
            }
            else
            {
                animation.Play("DoorAnimClose");
                AudioSource.PlayClipAtPoint(CloseSound, transform.position);
            }
        }
    }

    public void Open()
    {
        SetState(true);
    }

    public void Close()
    {
        SetState(false);
    }

    public void Toggle()
    {
        // Ignoring toggles mid-animation stops the door from reversing while it is still swinging.
        if (animation.isPlaying) return;
        SetState(!IsOpen);
    }

    public void Bash()
    {
        Vector3 Direction = GameObject.FindWithTag(Tags.Player).transform.position - transform.position;
        Direction.y = 0.0f;
        Direction.Normalize();

        Vector3 SparkDir;
        // The side with the larger dot product is the side the player is on. For example, a dot of
        // 0.3 with right against -0.3 with -right gives SparkDir = right.
        if (Vector3.Dot(Direction, transform.right) < Vector3.Dot(Direction, -transform.right))
        {
            SparkDir = -transform.right;
        }
        else
        {
            SparkDir = transform.right;
        }

        // The effect appears 1.3 units above the door's origin and is cleaned up after 3 seconds.
        GameObject bashobj = Instantiate(BashEffect, transform.position + Vector3.up * 1.3f, Quaternion.LookRotation(SparkDir, Vector3.up)) as GameObject;
        Destroy(bashobj, 3.0f);
    }

    public void PlayBashWithMonster()
    {
        StartCoroutine(BashWithMonster());
    }

    IEnumerator BashWithMonster()
    {
        // Start Bash effect
        Bash();

        // Sequence: a bash, the scream 0.1 seconds later, then a second bash 0.2 seconds after
        // that.
        yield return new WaitForSeconds(0.1f);

        AudioSource.PlayClipAtPoint(BashScream, transform.position + Vector3.up);

        yield return new WaitForSeconds(0.2f);
        Bash();
    }

    public void PlayBashAndDestroy(bool bDoDestroy = true)
    {
        StartCoroutine(BashAndDestroy(bDoDestroy));
    }

    IEnumerator BashAndDestroy(bool bDoDestroy)
    {
        // Bashes land at 0, 0.8, 1.2 and 2.0 seconds. With bDoDestroy, a fifth lands at 3.1
        // seconds together with the destroy sound.
        Bash();
        yield return new WaitForSeconds(0.8f);

        Bash();
        yield return new WaitForSeconds(0.4f);

        Bash();
        yield return new WaitForSeconds(0.8f);

        Bash();

        if(bDoDestroy)
        {
            yield return new WaitForSeconds(1.1f);
            Bash();
            AudioSource.PlayClipAtPoint(BashDestroy, transform.position + Vector3.up);

            // Destroy door object
            Transform doorObj = transform.Find("wall_02_c/door_01_c");
            Destroy(doorObj.gameObject);

            // The door counts as open once its mesh is gone, without playing the open animation.
            IsOpen = true;
        }

    }


	// Update is called once per frame
	void Update () {
	
	}
}
