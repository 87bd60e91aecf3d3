/*
 * Unity component for a lockable door. When the player looks at the door from nearby, it grows
 * lock and progress icons. Holding Fire1 fills a pick progress that unlocks and opens the door.
 * Partway through, a one-time bash event may fire. Progress drains when the player lets go, and
 * the icons shrink and are destroyed once the player looks away.
 */
using UnityEngine;
using UnityEngine.UI;

public class Unlockable : MonoBehaviour {

	public bool Locked = true;
	public bool PlaySilence;
	//Strong = more time takes to unlock
	public float Strength = 1.0f;
	public float UIDistance = 0.146f;
	public bool CanBash;
	public float OpenDistance = 2f;
	public bool CanToggle = true;
	public GameObject Door;
	public GameObject LockPrefab;
	public GameObject ProgressPrefab;
	public AudioClip UnlockSound;
	private bool Picking;
	private float Progress;
	private float BashProgress ;

	/// <summary>
	/// Shared by every instance and created by the first Start that finds it null; each bash roll
	/// reads its Next.
	/// </summary>
	private static Permutator BashChance;


	private Transform playerLook;
	private GameObject LockIcon;
	private GameObject ProgressIcon;
	private AudioSource PickingSound;

	void Start () {
		playerLook = GameObject.FindWithTag(Tags.LookDirection).transform;
		LockIcon = null;
		ProgressIcon = null;
		Picking = false;
		Progress = 0f;
		PickingSound = GetComponent<AudioSource>();
		 // A value above 1 means no bash point is armed yet, so the first locked click may roll
		 // one.
		 BashProgress = 1000f;

		if(BashChance == null) {
			BashChance = new Permutator(1, 10, 3);
		}
	}


	void Update() {

		bool lookingAt = false;

		Vector3 lookOffset = playerLook.position - transform.position;

		RaycastHit Hit;
		// The door counts as looked at when the look transform is within 5 units (squared, 25) and
		// a ray within OpenDistance hits this object or one of its parents.
		if(playerLook && lookOffset.sqrMagnitude <= 5 * 5 &&
			Physics.Raycast(playerLook.position, playerLook.forward, out Hit, OpenDistance) &&
			transform.IsChildOf(Hit.collider.transform))
		{
			lookingAt = true;
		}

		// Built once per look at zero scale so the icons grow in, on whichever side of the door
		// faces the player by the sign of the dot product.
		if(Locked && lookingAt && LockIcon == null) {
			Vector3 Right = new Vector3(0f, 0f, 1f);
			lookOffset.Normalize();
			float dot = Vector3.Dot(transform.forward, lookOffset);


			// Example: with UIDistance 0.146 and the player behind the door (dot below 0), the
			// icons sit at local z -0.146.
			Vector3 UISide = Right * UIDistance * (dot < 0 ? -1f: 1f);

			LockIcon = (GameObject)Instantiate(LockPrefab, Vector3.zero, Quaternion.identity);
			LockIcon.transform.parent = transform;
			LockIcon.transform.localPosition = UISide;
			LockIcon.transform.localRotation = Quaternion.identity;

			ProgressIcon = (GameObject)Instantiate(ProgressPrefab, Vector3.zero, Quaternion.identity);
			ProgressIcon.transform.parent = transform;
			ProgressIcon.transform.localPosition = UISide;
			ProgressIcon.transform.localRotation = Quaternion.Euler(0f, dot < 0 ? 90f : -90f, 270f);
			if(dot < 0)
				LockIcon.transform.localRotation *= Quaternion.Euler(0f, 180f, 0f);
			// Starts at the cutoff that ShowProgress gives for zero progress.
			ProgressIcon.renderer.material.SetFloat("_Cutoff", 1f);

			LockIcon.transform.localScale = Vector3.zero;
			ProgressIcon.transform.localScale = Vector3.zero;
		}

		if(!Picking && lookingAt && Input.GetButtonDown("Fire1")) {
			if(Locked) {
				Picking = true;
				Progress = 0f;
				PickingSound.Play();

				if(PlaySilence)
					GameObject.FindWithTag(Tags.Player).GetComponent<SpookSounds>().PlaySilence();

				// Rolls only once: a failed roll clears CanBash, and a successful one sets
				// BashProgress to at most 0.7, below the 1 this check needs. A Strength of 0.9 or
				// less is raised to between 1 and 2.5.
				if(CanBash && BashProgress > 1f) {
					bool doBash = BashChance.Next;
					if(!doBash) {
						CanBash = false;
					} else {
						if(Strength <= 0.9f)
							Strength = Random.Range(1f, 2.5f);

						BashProgress = Random.Range(0.3f, 0.7f);
					}
				}
			} else if(CanToggle) {
				Door.SendMessage("Toggle");
			}
		}

		//Try pick
		if(Picking) {
			if(Input.GetButton("Fire1")) {
				float old = Progress;
				// At Strength 1 a full pick takes 2.5 seconds of holding; at Strength 2 it takes
				// 5.
				Progress += Time.deltaTime / (2.5f * Strength);
				Progress = Mathf.Clamp(Progress, 0f, 1f);

				//Done
				if(Progress >= 1f) {
					Picking = false;
					Locked = false;
					PickingSound.Stop();
					AudioSource.PlayClipAtPoint(UnlockSound, transform.position);
					Door.SendMessage("Open");
				}

				// Fires only on the frame progress first crosses BashProgress, for example going
				// from 0.49 to 0.51 past 0.5.
				if(CanBash && old <= BashProgress && Progress > BashProgress) {
					//Bash
					Door.SendMessage("PlayBashWithMonster");
					CanBash = false;
				}
			}
			else {
				PickingSound.Stop();
				Picking = false;
			}

			ShowProgress(Progress);
		}


		// A released pick drains from full to empty in 0.3 seconds. This only affects the display,
		// since a new click resets Progress to 0.
		if(!Picking && Locked && Progress > 0f) {
			//Decrease
			Progress -= Time.deltaTime /  0.3f;
			Progress = Mathf.Clamp(Progress, 0f, 1f);

			ShowProgress(Progress);
		}


		// && binds before ||, so the icons keep growing while picking even if the player looks
		// away.
		if(lookingAt && Locked || Picking) {
			LockIcon.transform.localScale = Vector3.Slerp(LockIcon.transform.localScale, Vector3.one, Time.deltaTime * 10f);
			ProgressIcon.transform.localScale = Vector3.Slerp(ProgressIcon.transform.localScale,
				new Vector3(0.06f, 0.06f, 0.06f), Time.deltaTime * 10f);
		} else if(LockIcon != null) {
			LockIcon.transform.localScale = Vector3.Lerp(LockIcon.transform.localScale, Vector3.zero, Time.deltaTime * 7.5f);
			ProgressIcon.transform.localScale = Vector3.Lerp(ProgressIcon.transform.localScale, Vector3.zero, Time.deltaTime * 7.5f);
			// Destroyed once nearly invisible, so the next look rebuilds the icons on the side now
			// facing the player.
			if(LockIcon.transform.localScale.x <= 0.05f) {
				Destroy(LockIcon);
				Destroy(ProgressIcon);
				LockIcon = null;
				ProgressIcon = null;
			}
		}
	}

	void ShowProgress(float progress) {
		if(ProgressIcon != null) {
			// Maps progress 0 to 1 onto a cutoff from 1 down to 0.42; half progress gives 0.71.
			ProgressIcon.renderer.material.SetFloat("_Cutoff", 1f - progress * 0.58f);
		}
	}
}
