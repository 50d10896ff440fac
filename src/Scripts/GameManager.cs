/*
 * Keeps one persistent game controller that holds the shared settings and per-predator progress,
 * saves and loads them with TigerForge EasyFileSave, and runs scene changes, pausing and the
 * on-screen HUD. Awake keeps the first instance, resets defaults and then overlays saved values,
 * and finds every HUD element by fixed child indices. LoadSceneCoroutine starts the LoadScene
 * coroutine; a non-menu scene ends in GameStatus(1), which spawns persons, and GameStatus(0)
 * records the result and returns to scene 0, which saves first. The static AudioManager plays
 * clips with reduced range for blocked or height-separated sounds and alerts nearby non-player
 * persons.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.SceneManagement;
using System;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake to run; later copies destroy themselves. The static AudioManager
    /// reads it, so it must exist before any sound is played.
    /// </summary>
    public static GameManager instance;

    /// <summary>
    /// Stored as the slider value times 20, so the default of 60 matches a slider value of 3.
    /// </summary>
    public static int sensitivityLook = 60;

    /// <summary>
    /// These static settings survive scene loads; Save and Load persist all of them except
    /// predatorIndex and textPointer.
    /// </summary>
    public static int quality = 2;
    public static int playerIndex = 0;
    public static int playerUniform = 0;
    /// <summary>
    /// Key into gameProgress for the predator being played against; the value 88 takes the branch
    /// marked 2random in GameStatus.
    /// </summary>
    public static int predatorIndex = 1;
    /// <summary>
    /// Set to 1 while a gameplay prompt is shown and to 0 when it is cleared;
    /// InformationTextUpdateUI passes it to TouchButtonExtrasUI.
    /// </summary>
    public static int textPointer = 0;
    public static int predatorGenderPreference;

    /// <summary>
    /// Not saved; when true, TipsUpdate shows "..." instead of a tip.
    /// </summary>
    public static bool hard = false;
    public static bool predatorStudentGenderLock = true;
    public static bool predatorStudents = true;

    /// <summary>
    /// Filled in Awake from the first two children of the touch control group; the group's
    /// remaining children are the touch buttons.
    /// </summary>
    public static Joystick[] joystick = new Joystick[2];
    public static UIData userInterfaceData = new UIData();


    /// <summary>
    /// Prefabs indexed the same way as the gameProgress keys that LoadDefault builds from them.
    /// </summary>
    public GameObject[] people = new GameObject[1];
    public Dictionary<int, GameProgress> gameProgress = new Dictionary<int, GameProgress>();

    /// <summary>
    /// Highlight for the crouch and run touch buttons; InventoryUpdateUI uses the same colour
    /// literal for the selected hand.
    /// </summary>
    [HideInInspector] public Color colorSelected = new Color(0.8f, 0.3f, 0.7f);

    /// <summary>
    /// Each touch button sets its entry to 1 through TouchButtonAction, and TouchButtonExtrasUI
    /// sets all entries back to 0.
    /// </summary>
    [HideInInspector] public float[] inputActions = new float[3];

    [HideInInspector] public AudioSource audioSource;
    [HideInInspector] public Person personUserInterface;
    public Canvas canvasScreenSpace;

    /// <summary>
    /// Set back to 0 each time LoadScene finishes.
    /// </summary>
    [HideInInspector] public float gameAutoEnd;
    /// <summary>
    /// Only Pause flips this; LoadScene and GameStatus unpause first so time runs again.
    /// </summary>
    [HideInInspector] public bool pause;
    /// <summary>
    /// True only after a non-menu scene has finished loading; Pause does nothing and GameStatus(0)
    /// returns early while it is false, so a round's end is recorded once.
    /// </summary>
    [HideInInspector] public bool start;
    /// <summary>
    /// Set when a 2random round is escaped; saved and loaded with the other progress.
    /// </summary>
    [HideInInspector] public bool random2Cleared_F;
    [HideInInspector] public bool random2Cleared_M;
    /// <summary>
    /// Turns on the joystick group for play scenes and lets TouchButtonExtrasUI recolour the touch
    /// buttons.
    /// </summary>
    public bool touchDisplay;
    public bool demo;

    public static class Tips
    {
        /// <summary>
        /// Fourteen tips; userInterfaceData.tipIndex picks one, and the array length feeds the "n /
        /// total" counter.
        /// </summary>
        public static readonly string[] tip = {"Find the exit key and escape through the exit door.",
                                               "A purple key means the door it belongs to is locked. Take the key to the door it belongs to",
                                               "Keys will only be picked up by your right hand; other items will be picked up by your left hand.",
                                               "Keys that are eaten will be vomited after some time.",
                                               "If you do not obtain a purple key for some time, a key will be visible through walls",
                                               "Sounds you make can be heard by predators, try to sneak around if you do not want to be heard.",
                                               "The more a predator eats, the harder it is to digest and the slower they become.",
                                               "The sounds predators make are loud. Listen for it to determine where they are without being seen.",
                                               "If a predator spot you, try and break line of sight and crouch away or run behind anyone you see.",
                                               "If you become food to a predator, you can struggle to upset their stomach and try to escape.",
                                               "Apples can make upsetting a predator's stomach easier. Different color apples can have additional effects.",
                                               "If you find the book, try to escape with it.",
                                               "Crumbled paper is nothing special",
                                               "If you hear that bell ring three times, it is basically gameover."};
    }



    /// <summary>
    /// References here are found in Awake by walking the canvas hierarchy, not assigned by hand.
    /// </summary>
    [System.Serializable]
    public class UIData
    {
        public Image game;
        public TextMeshProUGUI displayScreenText;
        public GameObject gamePaused;
        public Slider lookSensitivity;
        public TextMeshProUGUI tipText;

        public TextMeshProUGUI gameplayText;

        public int tipIndex = 0;
        /// <summary>
        /// Slots 0 and 1 show the two hands; slot 2 shows the stomach fill and its percentage.
        /// </summary>
        public TextMeshProUGUI[] itemUIText = new TextMeshProUGUI[3];
        public Image[] itemUIImage = new Image[3];
        public Image[] itemUIImageContainer = new Image[3];
        /// <summary>
        /// Holds the second stomach image that StomachUpdateUI scales when called with predator
        /// true.
        /// </summary>
        public Image[] itemUIImage2 = new Image[1];
        /// <summary>
        /// Filled from the children of the joystick group that follow the two joysticks.
        /// </summary>
        public Image[] touchButton = new Image[4];
    }

    /// <summary>
    /// Serializable so clip sets can be assigned in the inspector; only escapedSound[0] is played
    /// in this class.
    /// </summary>
    [System.Serializable]
    public class Audios
    {
        public AudioClip[] bell;
        public AudioClip[] doorSounds;
        public AudioClip[] escapedSound;
        public AudioClip[] hardModeAmbience;
    }

    /// <summary>
    /// Per-predator progress record; GameStatus caps cleared at 99, and Save writes each field
    /// under a key built from the dictionary key.
    /// </summary>
    public class GameProgress
    {
        public GameObject prefab;
        public int cleared;
        public bool escapedWithBook;
        public bool clearedHard;
        public bool clearedBySomeStudent;
        public bool clearedByOtherStudent;

        /// <summary>
        /// The two clearedBy flags start false and are set only by GameStatus or Load.
        /// </summary>
        public GameProgress(GameObject prefab, int cleared = 0, bool clearedHard = false, bool escapedWithBook = false)
        {
            this.prefab = prefab;
            this.cleared = cleared;
            this.clearedHard = clearedHard;
            this.escapedWithBook = escapedWithBook;
        }
    }

    /// <summary>
    /// Order matters: defaults come first so gameProgress exists and missing saved keys fall back
    /// to defaults, then the HUD references are found, and last ResetUI hides the canvas.
    /// </summary>
    void Awake()
    {
        //GameManager script ignores itself if an existing GameManager exists.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // Returning right away stops the duplicate from overwriting the shared static HUD and
            // joystick references.
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(this);

        // Load iterates gameProgress and uses the current values as fallbacks, so LoadDefault must
        // run before it.
        LoadDefault();
        tigerForgeFileSave = new TigerForge.EasyFileSave("game_data");
        Load();

        audioSource = GetComponent<AudioSource>();

        if (canvasScreenSpace == null)
        {
            // Falls back to the first child when no canvas was assigned in the inspector.
            canvasScreenSpace = transform.GetChild(0).GetComponent<Canvas>();
        }

        // Every lookup below depends on fixed child indices, so reordering the canvas children
        // changes what each field points to.
        userInterfaceData.gamePaused = canvasScreenSpace.transform.GetChild(1).gameObject;
        userInterfaceData.lookSensitivity = userInterfaceData.gamePaused.transform.GetChild(3).GetChild(7).GetChild(0).GetComponent<Slider>();
        // Integer division, so the stored 60 sets the slider to 3.
        userInterfaceData.lookSensitivity.value = sensitivityLook / 20;
        userInterfaceData.tipText = userInterfaceData.gamePaused.transform.GetChild(4).GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>();

        userInterfaceData.displayScreenText = canvasScreenSpace.transform.GetChild(2).GetChild(0).GetComponent<TextMeshProUGUI>();
        userInterfaceData.game = canvasScreenSpace.transform.GetChild(0).GetComponent<Image>();
        userInterfaceData.gameplayText = userInterfaceData.game.transform.GetChild(3).GetComponent<TextMeshProUGUI>();
        // Slots 0 and 1 share one layout (text under child 0, icon at child 1, the parent as the
        // container); slot 2 nests its text one level deeper and takes its icon from child 0.
        for (int i = 0; i < userInterfaceData.itemUIImage.Length; i++)
        {
            if (i == 0 || i == 1)
            {
                userInterfaceData.itemUIText[i] = userInterfaceData.game.transform.GetChild(0).GetChild(i).GetChild(0).GetComponent<TextMeshProUGUI>();
                userInterfaceData.itemUIImage[i] = userInterfaceData.itemUIText[i].transform.parent.GetChild(1).GetComponent<Image>();
                userInterfaceData.itemUIImageContainer[i] = userInterfaceData.itemUIText[i].transform.parent.GetComponent<Image>();
            }
            else if (i == 2)
            {
                userInterfaceData.itemUIText[i] = userInterfaceData.game.transform.GetChild(0).GetChild(i).GetChild(1).GetChild(0).GetComponent<TextMeshProUGUI>();
                userInterfaceData.itemUIImage[i] = userInterfaceData.game.transform.GetChild(0).GetChild(i).GetChild(0).GetComponent<Image>();
                userInterfaceData.itemUIImageContainer[i] = userInterfaceData.game.transform.GetChild(0).GetChild(i).GetComponent<Image>();
            }
        }
        userInterfaceData.itemUIImage2[0] = userInterfaceData.game.transform.GetChild(1).GetChild(0).GetComponent<Image>();

        joystick[0] = transform.GetChild(0).GetChild(0).GetChild(4).GetChild(0).GetComponent<Joystick>();
        joystick[1] = transform.GetChild(0).GetChild(0).GetChild(4).GetChild(1).GetComponent<Joystick>();

        // The count is the group's child count minus the two joysticks, so a group of six children
        // fills touchButton[0] to touchButton[3].
        for (int i = 0; i < joystick[0].transform.parent.childCount - joystick.Length; i++)
        {
            userInterfaceData.touchButton[i] = joystick[0].transform.parent.GetChild(i + joystick.Length).GetComponent<Image>();
        }


        // Passing true hides the canvas until a scene load shows it again.
        ResetUI(true);
    }

    public SceneData sceneData;
    public TigerForge.EasyFileSave tigerForgeFileSave;
    public Audios audioExtras;
    /// <summary>
    /// Shows the loading text, waits the optional delay, loads the scene asynchronously, then sets
    /// up either the menu (scene 0) or a play scene.
    /// </summary>
    public IEnumerator LoadScene(int sceneIndex, float delayTime, string text)
    {
        // Unpausing restores Time.timeScale to 1; with a time scale of 0, Time.deltaTime is 0 and
        // the delay loop below would not advance.
        if (pause)
        {
            Pause();
        }
        // This hides the canvas, and the next lines turn it back on only to show the loading
        // panel.
        ResetUI(true);
        start = false;
        audioSource.Stop();

        float time = 0;
        canvasScreenSpace.gameObject.SetActive(true);
        userInterfaceData.displayScreenText.transform.parent.gameObject.SetActive(true);
        userInterfaceData.displayScreenText.text = text;

        // The delay counts scaled frame time, so a delay of 4 waits about four seconds at time
        // scale 1.
        if(delayTime > 0)
        {
            while (time < delayTime)
            {
                time += Time.deltaTime;
                yield return null;
            }
        }

        AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(sceneIndex);

        while(!asyncOperation.isDone)
        {
            time += Time.deltaTime;
            yield return null;
        }

        // A play scene waits until sceneData is non-null, because GameStatus(1) spawns persons
        // through it.
        if (sceneIndex != 0)
        {
            while(sceneData == null)
            {
                yield return null;
            }
            userInterfaceData.tipIndex = 0;
        }

        if (sceneIndex == 0)
        {
            // The menu gets a free, visible cursor and no joysticks.
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;

            if (joystick[0].transform.parent.gameObject.activeSelf)
            {
                joystick[0].transform.parent.gameObject.SetActive(false);
            }

            ResetUI(true);
        }
        else
        {
            ResetUI(false);
            start = true;

            // The cursor is locked only in builds, not in the editor.
            if(!Application.isEditor)
            {
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
            }

            if(touchDisplay)
            {
                joystick[0].transform.parent.gameObject.SetActive(true);
            }

            // Turns on the HUD and spawns the scene's persons.
            GameStatus(1);
        }

        gameAutoEnd = 0;

        // Hides the loading panel once the new scene is set up.
        userInterfaceData.displayScreenText.transform.parent.gameObject.SetActive(false);

        yield return null;
    }

    //Loading can be done with specified seconds.
    public void LoadSceneClick(int sceneIndex)
    {
        LoadSceneCoroutine(sceneIndex, 0, "Loading");
    }

    /// <summary>
    /// Going to scene 0 saves first, so results recorded by GameStatus are written before the menu
    /// loads; fog is turned off before every load.
    /// </summary>
    public void LoadSceneCoroutine(int sceneIndex, float delayTime = 0f, string text = "Loading")
    {
        if (sceneIndex == 0)
        {
            Save();
        }

        if (RenderSettings.fog)
        {
            RenderSettings.fog = false;
        }

        StartCoroutine(LoadScene(sceneIndex, delayTime, text));
    }


    /// <summary>
    /// Counts down to 0 while DoorTimerSound runs; callers can check for a value above 0.
    /// </summary>
    [HideInInspector] public float soundDoorTimer = 0;
    /// <summary>
    /// Sets the timer, lowers it by the frame time each frame, and clamps it at 0 so it never reads
    /// negative.
    /// </summary>
    public IEnumerator DoorTimerSound(float time = 1)
    {
        soundDoorTimer = time;
        while (soundDoorTimer > 0)
        {
            soundDoorTimer -= Time.deltaTime;

            if(soundDoorTimer < 0)
            {
                soundDoorTimer = 0;
            }

            yield return null;
        }
    }

    [HideInInspector] public float timeBreak = 0;

    //From the play scene when winning and losing the game, it will return to menu and display if you won or lost.
    public void GameStatus(int status, bool result = false)
    {
        if (pause)
        {
            Pause();
        }

        if (status == 0)
        {
            if (!start)
            {
                return;
            }
            start = false;
            float timer = 0;
            string displayShow = "Loading";

            userInterfaceData.displayScreenText.transform.parent.gameObject.SetActive(true);
            userInterfaceData.game.gameObject.SetActive(false);
            // An escape waits 4 seconds on the "You Have Escaped" text and updates progress; a
            // loss loads at once with "Loading".
            if (result)
            {
                timer = 4;
                displayShow = "You Have Escaped";

                if (predatorIndex != 88)
                {
                    if (sceneData.collectedBook)
                    {
                        gameProgress[predatorIndex].escapedWithBook = true;
                    }

                    if (hard)
                    {
                        gameProgress[predatorIndex].clearedHard = true;
                    }
                    // Capped at 99, so a count of 99 goes to 100 and is set back to 99.
                    gameProgress[predatorIndex].cleared++;
                    if (gameProgress[predatorIndex].cleared > 99)
                    {
                        gameProgress[predatorIndex].cleared = 99;
                    }

                    // playerIndex 0 sets clearedBySomeStudent; any other player index sets
                    // clearedByOtherStudent.
                    if (playerIndex == 0)
                    {
                        gameProgress[predatorIndex].clearedBySomeStudent = true;
                    }
                    else
                    {
                        gameProgress[predatorIndex].clearedByOtherStudent = true;
                    }

                }
                else //2random
                {
                    // Maps each predator in the scene to its gameProgress key 1 to 4 by name; a
                    // name not listed leaves 0, so key 0 is counted instead.
                    int[] searchIndex = new int[sceneData.predators.Count];
                    for (int i = 0; i < searchIndex.Length; i++)
                    {
                        switch (sceneData.predators[i].personName)
                        {
                            case Person.PersonName.Bella:
                                searchIndex[i] = 1;
                                break;
                            case Person.PersonName.Tulpy:
                                searchIndex[i] = 2;
                                break;
                            case Person.PersonName.Satie:
                                searchIndex[i] = 3;
                                break;
                            case Person.PersonName.Ligeska:
                                searchIndex[i] = 4;
                                break;
                        }
                    }
                    
                    

                    // Every mapped predator gets its clear count raised, with the same cap of 99.
                    for (int i = 0; i < searchIndex.Length; i++)
                    {
                        gameProgress[searchIndex[i]].cleared++;
                        if (gameProgress[searchIndex[i]].cleared > 99)
                        {
                            gameProgress[searchIndex[i]].cleared = 99;
                        }
                    }
                    // The flag is set when the first mapped key is positive, which the switch
                    // above gives for each listed name.
                    if(searchIndex[0]>0 && !random2Cleared_F)
                    {
                        random2Cleared_F = true;
                    }
                    else if(searchIndex[0]<0 && !random2Cleared_M)
                    {
                        random2Cleared_M = true;
                    }
                }
                
            }

            // The escape clip plays whenever status 0 ends a round, whether the round was escaped
            // or not.
            audioSource.clip = audioExtras.escapedSound[0];
            audioSource.Play();

            // The book flag is reset before going back to the menu, and the load to scene 0 saves
            // the updated progress.
            sceneData.collectedBook = false;
            LoadSceneCoroutine(0, timer, displayShow);
        }
        else if (status == 1)
        {
            userInterfaceData.game.gameObject.SetActive(true);
            sceneData.SpawnPersons();
        }
        else if(status == -1)
        {
            // Unlike status 0, this skips the start check, the sound and the progress update.
            LoadSceneCoroutine(0, 0, "Loading");
        }
    }

    //Called button to adjust the look sensitivity (aka: Mouse speed)
    public void SensitivityAdjust(float value)
    {
        // Stores the slider value times 20, rounded, so a slider value of 2.7 gives 54.
        sensitivityLook = Mathf.RoundToInt(value * 20);
    }

    //Pauses the game, while pausing the game, the game time will be turned off (Time.timeScale = 0) and show the game user interface.
    //Which users can adjust look sensitivity, get some more tips or return to main menu
    public void Pause()
    {
        if (!start)
        {
            return;
        }
        pause = !pause;

        if (pause)
        {
            Time.timeScale = 0;
            userInterfaceData.game.gameObject.SetActive(false);
            userInterfaceData.gamePaused.SetActive(true);

            // Refreshes the slider from the stored value in case it changed since the last pause.
            userInterfaceData.lookSensitivity.value = sensitivityLook / 20;

            // Passing false shows the current tip without advancing it.
            TipsUpdate(false);

            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
        else if (!pause)
        {
            Time.timeScale = 1;
            userInterfaceData.gamePaused.SetActive(false);
            userInterfaceData.game.gameObject.SetActive(true);

            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;

            // The integer Random.Range excludes its upper bound, so the next pause shows a tip
            // from 0 to 13.
            userInterfaceData.tipIndex = UnityEngine.Random.Range(0, Tips.tip.Length);
        }
    }

    //Updating the tip, When unpaused, people will play random tips. When paused, can click (next) button to go to next tip
    public void TipsUpdate(bool button = true)
    {
        if (!hard)
        {
            if (button)
            {
                userInterfaceData.tipIndex++;
                if (userInterfaceData.tipIndex >= Tips.tip.Length)
                {
                    userInterfaceData.tipIndex = 0;
                }
            }

            userInterfaceData.tipText.text = Tips.tip[userInterfaceData.tipIndex];
            // The counter text lives in a sibling branch two levels above the tip text.
            userInterfaceData.tipText.transform.parent.parent.GetChild(1).GetChild(0).GetComponent<TextMeshProUGUI>().text =
            (userInterfaceData.tipIndex + 1) + " / " + Tips.tip.Length;
        }
        else
        {
            userInterfaceData.tipText.text = "...";
        }
    }

    /// <summary>
    /// Plays a clip on the given source (or the manager's own), then, for a non-apex source, alerts
    /// non-player persons within the original range; nothing plays for a null clip or while
    /// sceneData reports gameTime below 1.
    /// </summary>
    public static void AudioManager(AudioClip audioClip, AudioSource audioSource, float volume = 1, float distanceMax = 32, Person source = null)
    {
        if (audioClip == null || (instance.sceneData != null && instance.sceneData.gameTime < 1) )
        {
            return;
        }

        if (audioSource == null)
        {
            audioSource = instance.audioSource;
        }

        // Keeps the unreduced range for the alert pass below, so cuts made for the listener do not
        // shrink how far persons hear.
        float distanceMaxTemp = distanceMax;

        //Sound volume when UI user's ear's distance increases when blocked by walls or distance larger than 4 unity units
        if (source != instance.personUserInterface)
        {
            if (source != null && Physics.Raycast(source.MidPosition, instance.personUserInterface.HeadPosition - source.MidPosition, out RaycastHit raycastHit, distanceMax, 64 | 1 | 8))
            {
                if (raycastHit.transform.gameObject != instance.personUserInterface.gameObject)
                {
                    distanceMax *= 0.75f;
                }
            }

            if (Mathf.Abs(audioSource.transform.position.y - instance.personUserInterface.transform.position.y) > 4)
            {
                distanceMax *= 0.75f;
                volume *= 0.75f;
            }
        }

        audioSource.clip = audioClip;
        audioSource.volume = volume;
        // Full volume holds out to a quarter of the range, so a range of 18 gives a minimum
        // distance of 4.5.
        audioSource.minDistance = distanceMax * 0.25f;
        audioSource.maxDistance = distanceMax;
        audioSource.Play();


        //When the NPC or user's ear's distance increases, the distance the wall of the object will hear too when blocking walls.
        if (source == null || source.PredatorApex)
        {
            return;
        }

        // The buffer holds four colliders, so at most four persons on layer 6 are checked per
        // call.
        Collider[] colliders = new Collider[4];
        int overlapCollider = Physics.OverlapSphereNonAlloc(audioSource.transform.position, distanceMaxTemp, colliders, 1<<6);

        // For each other non-player person, a raycast that hits something other than that person
        // cuts the range by half for a height gap over 4 units or else by a quarter; the cut
        // carries over to later persons in the loop, and only a raycast that hits something can
        // lead to Alert.
        for (int i = 0; i < overlapCollider; i++)
        {
            if (colliders[i].transform.gameObject != source.gameObject)
            {
                Person person = colliders[i].GetComponent<Person>();
                if (!person.player)
                {
                    if (Physics.Raycast(source.MidPosition, person.HeadPosition - source.MidPosition, out RaycastHit raycastHit, distanceMaxTemp, 64 | 1 | 8))
                    {
                        if (raycastHit.transform.gameObject != person.gameObject)
                        {
                            if (Mathf.Abs(person.transform.position.y - source.transform.position.y) > 4)
                            {
                                distanceMaxTemp *= 0.5f;
                            }
                            else
                            {
                                distanceMaxTemp *= 0.75f;
                            }
                        }

                        if ((person.HeadPosition - source.MidPosition).magnitude <= distanceMaxTemp)
                        {
                            person.Alert(source, audioSource.transform);
                        }
                    }
                }
            }
        }
    }

    //Reset all user interface things like texts and images on and off etc
    public void ResetUI(bool boolValue = false)
    {
        boolValue = !boolValue;
        userInterfaceData.gameplayText.gameObject.SetActive(false);

        int i = 0;
        bool end = false;
        while (!end)
        {
            end = true;
            if (userInterfaceData.itemUIText.Length > i && userInterfaceData.itemUIText[i] != null)
            {
                userInterfaceData.itemUIText[i].text = "";
                end = false;
            }

            if (userInterfaceData.itemUIImage.Length > i && userInterfaceData.itemUIImage[i] != null)
            {
                // Slot 2 is the stomach bar, so its sprite and visibility are kept.
                if (i != 2)
                {
                    userInterfaceData.itemUIImage[i].sprite = null;
                    userInterfaceData.itemUIImage[i].enabled = false;
                }
                
                end = false;
            }


            i++;
        }

        // Redraws the inventory right away so a live HUD person's items reappear.
        if (personUserInterface != null)
        {
            InventoryUpdateUI(personUserInterface);
        }
        

        canvasScreenSpace.gameObject.SetActive(boolValue);
    }

    //Update user interface when user status changes
    public void ChangeUI(Person person)
    {
        if(person != personUserInterface)
        {
            return;
        }

        int statusValue = 0;

        if (person.state == Person.State.Dead)
        {
            statusValue = 2;
        }
        else if (person.state == Person.State.Trapped)
        {
            statusValue = 1;
            // Being trapped also hides the key renderer.
            if (sceneData.keyRenderer.activeSelf == true)
            {
                sceneData.keyRenderer.SetActive(false);
            }
        }

        for (int i = 0; i < userInterfaceData.game.transform.childCount - 1; i++)
        {
            bool active = false;

            if (i == statusValue)
            {
                active = true;
            }

            userInterfaceData.game.transform.GetChild(i).gameObject.SetActive(active);
        }
    }
    //Update inventory UI users by showing it's image, text changes and images that should be enabled
    public void InventoryUpdateUI(Person person)
    {
        if (person != personUserInterface)
        {
            return;
        }
        for (int i = 0; i < person.inventory.Length; i++)
        {
            if (i < 2)
            {
                string text = "";
                bool enabled = false;
                if(person.inventory[i] != null)
                {
                    text = person.inventory[i].name;
                    enabled = true;
                    // The sprite shown is the item's image entry at its current imageIndex.
                    userInterfaceData.itemUIImage[i].sprite = person.inventory[i].image[person.inventory[i].imageIndex];
                }
                userInterfaceData.itemUIText[i].text = text;
                userInterfaceData.itemUIImage[i].enabled = enabled;
            }

            Color colorChange = Color.white;
            if (person.inventorySelection == i)
            {
                colorChange = new Color(0.8f, 0.3f, 0.7f);
            }

            userInterfaceData.itemUIImageContainer[i].color = colorChange;
        }
        userInterfaceData.itemUIImage[2].transform.parent.gameObject.SetActive(person.predator);
        userInterfaceData.itemUIImage[1].transform.parent.gameObject.SetActive(person.personName != Person.PersonName.Tulpy);
    }

    //Update users hand inventory index when pressed, 0 = left hand; 1 = Right hand.
    public void InventoryButtonSelect(int index)
    {
        if (personUserInterface == null)
        {
            return;
        }
        personUserInterface.inventorySelection = index;
        InventoryUpdateUI(personUserInterface);
    }

    //Update the user image indicating how full the users stomach is
    public void StomachUpdateUI(Person person, bool predator = false)
    {
        if(person != personUserInterface)
        {
            return;
        }
        if (predator)
        {
            person = person.personData.person;
        }

        float process = person.body.belly.process;

        if(process == -1)
        {
            process = 0;
        }

        if (!predator)
        {
            userInterfaceData.itemUIImage[2].rectTransform.localScale = new Vector3(
            userInterfaceData.itemUIImage[2].rectTransform.localScale.x,
            process,
            userInterfaceData.itemUIImage[2].rectTransform.localScale.z);

            // Hunger as a share of FULL_TIME, clamped to 0..1, scaled to percent and rounded up,
            // so 0.423 shows "43%".
            float percent = (person.body.belly.hungerTimer / Person.Body.Belly.FULL_TIME);
            percent = Mathf.Clamp01(percent) * 100;
            percent = Mathf.Ceil(percent);
            userInterfaceData.itemUIText[2].text = percent + "%";
        }
        else
        {
            userInterfaceData.itemUIImage2[0].rectTransform.localScale = new Vector3(
            userInterfaceData.itemUIImage2[0].rectTransform.localScale.x,
            process,
            userInterfaceData.itemUIImage2[0].rectTransform.localScale.z);
        }
    }

    //Update users text depending on the situation of the user behind too in person's update
    public void InformationTextUpdateUI(Person person, int textType, bool disable = false)
    {
        if (person != personUserInterface)
        {
            return;
        }

        userInterfaceData.gameplayText.gameObject.SetActive(!disable);

        if (disable)
        {
            textType = 0;
        }

        // Any shown prompt sets textPointer to 1; the branches that clear the text set it back to
        // 0.
        textPointer = 1;

        if (textType == 0)
        {
            userInterfaceData.gameplayText.text = "";
            textPointer = 0;
        }
        else if (textType == -2)
        {
            // While vibarateActive is true the previous text stays, and textPointer is still 1.
            if (person.personData.person.vibarateActive == false)
            {
                userInterfaceData.gameplayText.text = "[F]: Struggle";
            }
        }
        else if (textType == 1)
        {
            // foundDoor stays true (and the text is cleared) for a non-interactable item or a door
            // whose key is not in inventory[0]; a matching key asks to switch hands unless slot 0
            // is already selected.
            bool foundDoor = true;
            if (person.itemInRange.interactable)
            {
                if (person.itemInRange.itemtype != Item.ItemType.Door)
                {
                    foundDoor = false;
                    userInterfaceData.gameplayText.text = "[F]: Pick up";
                }
                else
                {
                    if (person.inventory[0] != null)
                    {
                        if (person.inventory[0].itemIndex == person.itemInRange.itemIndex)
                        {
                            foundDoor = false;
                            if (person.inventorySelection != 0)
                            {
                                userInterfaceData.gameplayText.text = "[Q]: Switch";
                            }
                            else
                            {
                                userInterfaceData.gameplayText.text = "[F]: Unlock door";
                            }
                        }
                    }
                }
            }

            if (foundDoor)
            {
                userInterfaceData.gameplayText.text = "";
                textPointer = 0;
            }
        }
        else if (textType == 2)
        {
            userInterfaceData.gameplayText.text = "[F]: Eat";
        }
        else if (textType == 3)
        {
            userInterfaceData.gameplayText.text = "[F]: Rub belly";
        }

        TouchButtonExtrasUI(person, textPointer);
    }

    /// <summary>
    /// Goes to the menu through scene 0, so settings and progress are saved, but no result is
    /// recorded.
    /// </summary>
    public void MainMenuReturn()
    {
        LoadSceneCoroutine(0, 0, "Loading");
    }

    /// <summary>
    /// action indexes inputActions, so it must be 0, 1 or 2.
    /// </summary>
    public void TouchButtonAction(int action)
    {
        if (personUserInterface == null)
        {
            return;
        }

        inputActions[action] = 1;
    }

    /// <summary>
    /// interactType 0 greys the interact button and 1 makes it white; any other value, such as the
    /// default -1, leaves it as it is.
    /// </summary>
    public void TouchButtonExtrasUI(Person person, int interactType = -1)
    {
        if (!touchDisplay || personUserInterface == null)
        {
            return;
        }

        if (interactType == 0)
        {
            userInterfaceData.touchButton[0].color = new Color(0.5f, 0.5f, 0.5f);
        }
        else if(interactType == 1)
        {
            userInterfaceData.touchButton[0].color = Color.white;
        }

        // Crouch and run buttons are highlighted while those states are active.
        userInterfaceData.touchButton[1].color = person.IsCrouchActive ? colorSelected : Color.white;
        userInterfaceData.touchButton[2].color = person.IsRunning ? colorSelected : Color.white;

        // Clears every pending touch action each time the buttons are refreshed.
        for(int i = 0; i < inputActions.Length; i++)
        {
            inputActions[i] = 0;
        }
    }

    public GameObject apple;
    public GameObject crumbledPaper;

    /// <summary>
    /// Skipped in the editor; writes each setting, then per-predator fields under keys such as
    /// "predator_3_cleared_amount", then the file.
    /// </summary>
    public void Save()
    {
        if (Application.isEditor)
        {
            return;
        }

        tigerForgeFileSave.Add("quality", quality);
        tigerForgeFileSave.Add("predator_gender_preference", predatorGenderPreference);
        tigerForgeFileSave.Add("sensitivity", sensitivityLook);
        tigerForgeFileSave.Add("predator_students", predatorStudents);
        tigerForgeFileSave.Add("predator_students_gender_lock", predatorStudentGenderLock);

        tigerForgeFileSave.Add("player_select", playerIndex);
        tigerForgeFileSave.Add("player_uniform", playerUniform);

        foreach (var item in gameProgress)
        {
            string key = "predator_" + item.Key;
            tigerForgeFileSave.Add(key + "_cleared_amount", item.Value.cleared);
            
            tigerForgeFileSave.Add(key + "_book", item.Value.escapedWithBook);
            tigerForgeFileSave.Add(key + "_cleared_hard", item.Value.clearedHard);
            tigerForgeFileSave.Add(key + "_cleared_by_some_student", item.Value.clearedBySomeStudent);
            tigerForgeFileSave.Add(key + "_cleared_by_other_student", item.Value.clearedByOtherStudent);
        }

        //Predator 2random cleared
        tigerForgeFileSave.Add("predator_random_2_f", random2Cleared_F);
        tigerForgeFileSave.Add("predator_random_2_m", random2Cleared_M);

        tigerForgeFileSave.Save();
    }

    /// <summary>
    /// Resets the static settings and rebuilds gameProgress from people; the loop stops at index 5,
    /// so only keys 0 to 4 can be created.
    /// </summary>
    public void LoadDefault()
    {
        quality = 2;
        predatorGenderPreference = 0;
        predatorStudents = true;
        predatorStudentGenderLock = true;
        sensitivityLook = 60;

        playerIndex = 0;
        playerUniform = 0;
        predatorIndex = 1;

        gameProgress.Clear();
        for (int i = 0; i < people.Length; i++)
        {
            int indexValue = i;
            if(i >= 5 && i <= 8)
            {
                break;
            }
            gameProgress.Add(indexValue, new GameProgress(people[i]));
        }


        random2Cleared_F = false;
        random2Cleared_M = false;
    }

    /// <summary>
    /// Skipped in the editor; reads each key with the current value as fallback, except the
    /// clearedBy flags, which fall back to false.
    /// </summary>
    public void Load()
    {
        if (Application.isEditor)
        {
            return;
        }
        else
        {
            if (tigerForgeFileSave.Load())
            {
                quality = tigerForgeFileSave.GetInt("quality", quality);
                predatorGenderPreference = tigerForgeFileSave.GetInt("predator_gender_preference", predatorGenderPreference);
                sensitivityLook = tigerForgeFileSave.GetInt("sensitivity", sensitivityLook);
                predatorStudents = tigerForgeFileSave.GetBool("predator_students", predatorStudents);
                predatorStudentGenderLock = tigerForgeFileSave.GetBool("predator_students_gender_lock", predatorStudentGenderLock);

                playerIndex = tigerForgeFileSave.GetInt("player_select", playerIndex);
                playerUniform = tigerForgeFileSave.GetInt("player_uniform", playerUniform);

                // Only keys already in gameProgress are read, so saved entries must match the keys
                // LoadDefault creates.
                foreach (var item in gameProgress)
                {
                    string key = "predator_" + item.Key;
                    item.Value.cleared = tigerForgeFileSave.GetInt(key + "_cleared_amount", item.Value.cleared);
                    item.Value.escapedWithBook = tigerForgeFileSave.GetBool(key + "_book", item.Value.escapedWithBook);
                    item.Value.clearedHard = tigerForgeFileSave.GetBool(key + "_cleared_hard", item.Value.clearedHard);
                    item.Value.clearedBySomeStudent = tigerForgeFileSave.GetBool(key + "_cleared_by_some_student", false);
                    item.Value.clearedByOtherStudent = tigerForgeFileSave.GetBool(key + "_cleared_by_other_student", false);

                    
                }

                random2Cleared_F = tigerForgeFileSave.GetBool("predator_random_2_f", random2Cleared_F);
                random2Cleared_M = tigerForgeFileSave.GetBool("predator_random_2_m", random2Cleared_M);

                tigerForgeFileSave.Dispose();
            }
        }
    }

    //Deletes save and loads everything to default
    public void DeleteSave()
    {
        tigerForgeFileSave.Delete();
        LoadDefault();
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

}
