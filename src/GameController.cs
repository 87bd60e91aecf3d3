/*
 * Scene-wide controller reached through the static Get. Because it is assigned in Awake, it is
 * available to other scripts' Start. It detects a gamepad, hides and locks the cursor outside the
 * editor, and handles the F11, Escape and recenter keys. EndLevel starts a fade-out with audio.
 * The Fader's OnEndFade callback then loads the credits on a win or reloads the dungeon otherwise.
 */
using UnityEngine;

public class GameController : MonoBehaviour {

    /// <summary>
    /// Holds whichever controller ran Awake last.
    /// </summary>
    private static GameController instance;
    public bool UsingGamepad;

    public bool Win;

    public static GameController Get()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;

        // Input check
        // Check if we're using gamepad
        Debug.Log("Joystick names:");
        string[] joystickNames = Input.GetJoystickNames();
        foreach(string name in joystickNames)
        {
            Debug.Log(name);
        }
        // Gamepad mode turns on when at least one joystick name is reported. Intro reads this flag
        // to choose its prompts.
        UsingGamepad = joystickNames.Length > 0;

        if (!Application.isEditor)
        {
            // Lock cursor to the center
            Screen.showCursor = false;
            Screen.lockCursor = true;
        }

        Win = false;
    }

	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
        // Fullscreen toggle on F11
        if(Input.GetKeyDown(KeyCode.F11))
        {
            Screen.fullScreen = !Screen.fullScreen;
        }

        // Check for ESC key, application quit
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape in the intro quits. From any other level it returns to the intro.
            if (Application.loadedLevelName == "Intro")
            {
                Application.Quit();
            }
            else
            {
                Application.LoadLevel("Intro");
            }
        }

        if(Input.GetKeyDown(KeyCode.E) || Input.GetButtonDown("Recenter"))
        {
            // Recenters the headset's tracked pose.
            OVRManager.display.RecenterPose();
        }
	}

    public void EndLevel(bool win = false)
    {
        Win = win;
        // A win uses the object named FaderWin; otherwise it uses Fader.
        Fader fader = GameObject.Find( win ? "FaderWin" : "Fader").GetComponent<Fader>();
        fader.FadeOut(1.0f, true, this.gameObject);
    }

    public void OnEndFade(Fader fader)
    {
        // Fader lowered the global volume during the fade, so it is restored before the next level
        // loads.
        AudioListener.volume = 1.0f;
        Application.LoadLevel( Win ? "Credits" : "Dungeon" );
    }
}
