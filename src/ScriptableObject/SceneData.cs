/*
 * Sets up and runs the per-scene game state: on Awake it registers itself with GameManager,
 * decides which rooms start locked, collects doors, keys, food and the book, then scatters the
 * pickups over child points of itemLocations under per-floor and per-room caps. roomsLocked is the
 * shared table that nearly every method reads, holding per room its lock state, floor, placed-item
 * count and blocked-room list. Update does nothing until GameManager.instance.start is set. It
 * then advances a clock with bells, retargets predators after the third bell, shows a key hint
 * outside hard mode, samples player positions for PositionStoreFurthest and checks the finish box
 * for an exit. DoorUnlocked reveals the exit key once enough doors are open, and SpawnPersons
 * instantiates predators, the player and the other prey.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneData : MonoBehaviour
{
    [System.Serializable]
    public class ItemFloorsSorted
    {
        public Transform transform;
        public int floor;
        public Item.ItemIndex itemIndex;
    }

    [System.Serializable]
    public class ItemFloorTrack
    {
        public bool locked;
        public int floor;
        public int count;
        /// <summary>
        /// Starts with the room itself (added in RoomLockedSetup) and grows when keys are hidden
        /// inside locked rooms during placement.
        /// </summary>
        public List<Item.ItemIndex> blockedItemIndexList = new List<Item.ItemIndex>();

        public ItemFloorTrack(bool locked, int floor)
        {
            this.locked = locked;
            this.floor = floor;
        }
    }

    public List<Person> preys = new List<Person>();
    public List<Person> predators = new List<Person>();
    /// <summary>
    /// Pickups still waiting for a spawn point; RoomLockedSetup fills it and
    /// RandomizeLocationsForItems drains it to empty.
    /// </summary>
    private List<Item> items = new List<Item>();
    /// <summary>
    /// Every Key found at setup, including the exit key; the key hint in Update searches this list.
    /// </summary>
    private List<Item> keys = new List<Item>();
    /// <summary>
    /// Spawn points still free. Placement removes used and capped points, DoorUnlocked draws the
    /// exit key's spot from what is left, and OnDrawGizmos draws them.
    /// </summary>
    private List<ItemFloorsSorted> itemLocationsList = new List<ItemFloorsSorted>();

    /// <summary>
    /// Indexed directly everywhere, so every itemIndex carried by an item, a door or a location
    /// group must have an entry, or the indexer throws KeyNotFoundException.
    /// </summary>
    public Dictionary<Item.ItemIndex, ItemFloorTrack> roomsLocked = new Dictionary<Item.ItemIndex, ItemFloorTrack>();
    public List<ItemFloorTrack> t = new List<ItemFloorTrack>();

    /// <summary>
    /// The Key whose itemIndex is Entrance; RoomLockedSetup hides it and DoorUnlocked places and
    /// shows it. Its grandparent's fourth child also parents the crumpled paper.
    /// </summary>
    private Item keyExit;
    /// <summary>
    /// Index 0 is the prey and player spawn area, index 1 the predator area; each transform's
    /// localScale sets the area's size.
    /// </summary>
    public Transform[] spawnPersons = new Transform[2];
    public Transform[] finish = new Transform[1];
    [HideInInspector] public GameObject keyRenderer;
    /// <summary>
    /// Overwritten in Awake with the AudioSources of all objects tagged LoudSpeaker.
    /// </summary>
    public AudioSource[] loudSpeakers;
    public AudioSource[] otherSpeakers;

    public ItemFloorsSorted[] itemLocations;

    [HideInInspector] public new Camera camera;
    [HideInInspector] public bool collectedBook;
    /// <summary>
    /// Player positions sampled over time, seeded in Awake with both spawn points;
    /// PositionStoreFurthest picks from them.
    /// </summary>
    [HideInInspector] public List<Vector3> positionsStored = new List<Vector3>();

    public int itemsTotal;
    /// <summary>
    /// Per-floor cap on placed pickups, set to half of itemsTotal rounded up.
    /// </summary>
    public int itemsTotalFloor;
    /// <summary>
    /// Cap on pickups placed in any one room, counted in ItemFloorTrack.count.
    /// </summary>
    public int itemsTotalLockedRoom = 2;
    /// <summary>
    /// Per-floor cap on pickups in unlocked rooms; reaching it drops that floor's Null points.
    /// </summary>
    public int itemsTotalMainRoom = 5;
    public int doorsUnlocked;
    /// <summary>
    /// The exit key appears on the unlock that makes doorsUnlocked equal this value; hard mode adds
    /// 2 to the inspector value.
    /// </summary>
    public int doorsToUnlockForKey;
    /// <summary>
    /// Count of random lockable rooms opened at setup; RoomLockedSetup counts it down to 0 while
    /// opening them.
    /// </summary>
    public int doorsUnlockedAtStart = 4;

    private int gameTimeInterval;
    [HideInInspector] public float gameTime;
    [HideInInspector] public float keyHelpTimer;
    private float keyHelpFrequency;
    [HideInInspector] public float timerPositionStore = 24;
    /// <summary>
    /// Uses the int overload of Random.Range, so the next sampling delay is a whole number of
    /// seconds from 16 to 63.
    /// </summary>
    private float TimerPositionStoreSet
    {
        get
        {
            return Random.Range(16, 64);
        }
    }
    /// <summary>
    /// Starts below zero so the first predator retarget after the third bell happens on its first
    /// frame.
    /// </summary>
    private float lunchTimeSearchTimer = -1;

    public bool gizmosShow;
    public bool pathwayToggle;

    private void Awake()
    {
        // Registers this scene with GameManager before anything else reads
        // GameManager.instance.sceneData.
        GameManager.instance.sceneData = this;
        if (GameManager.hard)
        {
            RenderSettings.fog = true;
        }
        else
        {
            RenderSettings.fog = false;
        }

        // RoomLockedSetup must run first: it fills items, keys, keyExit and itemsTotalFloor, all
        // of which RandomizeLocationsForItems reads.
        RoomLockedSetup();
        RandomizeLocationsForItems();

        // Only index 0 of each array has a tag fallback; spawnPersons[1] is read below, so it must
        // be assigned in the inspector.
        if (finish[0] == null)
        {
            finish[0] = GameObject.FindGameObjectWithTag("Finish").transform;
        }
        if (spawnPersons[0] == null)
        {
            spawnPersons[0] = GameObject.FindGameObjectWithTag("Respawn").transform;
        }

        collectedBook = false;
        camera = Camera.main;
        // The hint marker is expected to be this object's second child.
        keyRenderer = transform.GetChild(1).gameObject;

        GameObject[] loudSpeakers1 = GameObject.FindGameObjectsWithTag("LoudSpeaker");
        loudSpeakers = new AudioSource[loudSpeakers1.Length];
        for (int i = 0; i < loudSpeakers1.Length; i++)
        {
            loudSpeakers[i] = loudSpeakers1[i].GetComponent<AudioSource>();
        }
        // Seeding two points means positionsStored never has fewer than two entries, because
        // eviction only trims it down to 12.
        positionsStored.Add(spawnPersons[0].position);
        positionsStored.Add(spawnPersons[1].position);
        gameTime = 0;
    }

    private void Update()
    {
        if (!GameManager.instance.start)
            return;

        // Turns the hint marker's forward axis toward the player and hides it once the player is
        // within 4 units.
        if (keyRenderer.activeInHierarchy)
        {
            Vector3 vector = (GameManager.instance.personUserInterface.transform.position - keyRenderer.transform.position);
            keyRenderer.transform.forward = vector;

            if (vector.magnitude < 4)
            {
                keyRenderer.SetActive(false);
            }
        }

        // A bell rings at 480, 960 and 1440 seconds; e.g. with gameTimeInterval 1 the next bell
        // needs gameTime ≥ 960. After the third the clock stops and the predator search below
        // takes over.
        if (gameTimeInterval < 3)
        {
            gameTime += Time.deltaTime;
            if (gameTime >= 480 * (gameTimeInterval + 1))
            {
                gameTimeInterval++;
                GameManager.instance.audioSource.clip = GameManager.instance.audioExtras.bell[0];
                GameManager.instance.audioSource.Play();
            }
        }
        else
        {
            // Every 0.8 s, each predator targets the first active, player-controlled prey that
            // fits in its belly. A prey it already holds as Prey is skipped, so the predator may
            // move on to a later prey in the list.
            if (lunchTimeSearchTimer > 0)
            {
                lunchTimeSearchTimer -= Time.deltaTime;
            }
            else
            {
                lunchTimeSearchTimer = 0.8f;
                for (int i = 0; i < predators.Count; i++)
                {
                    for (int j = 0; j < preys.Count; j++)
                    {
                        if (predators[i].personData.person == preys[j] && predators[i].personData.relation == Person.PersonOther.Relation.Prey)
                        {
                            continue;
                        }
                        if (preys[j].player && preys[j].IsActiveInPlay && predators[i].body.belly.HasSpaceForPrey(predators[i], preys[j]))
                        {
                            predators[i].personData.SetPerson(preys[j], Person.PersonOther.Relation.Prey);
                            break;
                        }
                    }
                }
            }

        }

        // Outside hard mode, every 4 s of active play the hint timer grows while slot 0 is empty
        // or holds a key whose room is already open, and resets otherwise.
        if (!GameManager.hard && GameManager.instance.personUserInterface.IsActiveInPlay)
        {
            keyHelpFrequency += Time.deltaTime;
            if (keyHelpFrequency >= 4)
            {
                keyHelpFrequency = 0;

                Person person = GameManager.instance.personUserInterface;
                // The key check short-circuits, so roomsLocked is only indexed when slot 0 holds a
                // Key; a key's itemIndex is the room it opens.
                if (person.inventory[0] == null || (person.inventory[0].itemtype == Item.ItemType.Key && !roomsLocked[person.inventory[0].itemIndex].locked))
                {
                    keyHelpTimer += 4;
                }
                else
                {
                    keyHelpTimer = 0;
                }

                // 46 checks of 4 s each, i.e. 184 s without a useful key, before the hint is
                // shown.
                if (keyHelpTimer >= 46 * 4)
                {
                    // 800 acts as a sentinel: if no eligible key is nearer than that, the marker
                    // is hidden.
                    float dist = 800;
                    int index = 0;

                    for (int i = 0; i < keys.Count; i++)
                    {
                        // Eligible keys are active, still open a locked room, are not held and lie
                        // in a room that is already unlocked, so the player can reach them.
                        if (keys[i].gameObject.activeInHierarchy && roomsLocked[keys[i].itemIndex].locked && keys[i].holder == null && !roomsLocked[keys[i].inroomIndex].locked)
                        {
                            // Height difference is weighted by 4 so keys on other floors count as
                            // farther; e.g. 1 unit across and 3 up gives (1, 12, 0), about 12.04.
                            Vector3 keyPos = new Vector3((person.transform.position.x - keys[i].transform.position.x), (person.transform.position.y - keys[i].transform.position.y) * 4, person.transform.position.z - keys[i].transform.position.z);
                            float mag = keyPos.magnitude;
                            if (mag < dist)
                            {
                                index = i;
                                dist = mag;
                            }
                        }
                    }

                    if (dist < 800)
                    {
                        // Lifts the marker above the key by the key's sideLongest.
                        keyRenderer.transform.position = new Vector3(keys[index].transform.position.x, keys[index].transform.position.y + (keys[index].sideLongest), keys[index].transform.position.z);
                    }
                    keyRenderer.SetActive(dist < 800);
                }
                else
                {
                    if (keyRenderer.activeSelf)
                    {
                        keyRenderer.SetActive(false);
                    }
                }
            }
        }
        else if (GameManager.hard && !GameManager.instance.audioSource.isPlaying && GameManager.instance.start)
        {
            GameManager.instance.audioSource.clip = GameManager.instance.audioExtras.hardModeAmbience[0];
            GameManager.instance.audioSource.Play();
        }

        // Runs every frame; PositionStoreCheck keeps its own countdown.
        PositionStoreCheck();

        // The exit is only checked once the Entrance door is unlocked.
        if (!roomsLocked[Item.ItemIndex.Entrance].locked)
        {
            Collider[] cols = new Collider[2];
            // The buffer holds two colliders, so at most two overlaps are reported; the box uses
            // half the finish transform's scale as half-extents and layer mask 64.
            int tot = Physics.OverlapBoxNonAlloc(finish[0].transform.position, finish[0].localScale * 0.5f, cols, Quaternion.identity, 64);
            for (int i = 0; i < tot; i++)
            {
                if (cols[i].CompareTag("Prey"))
                {
                    Person person = cols[i].GetComponent<Person>();
                    if (person.player)
                    {
                        Person.State state = person.state;
                        // A trapped or dead player in the box ends Update for this frame, so no
                        // other collider in the buffer is looked at.
                        if (state == Person.State.Trapped || state == Person.State.Dead)
                        {
                            return;
                        }
                    }
                    else
                    {
                        continue;
                    }
                    // Holding a Book in slot 1 while exiting sets collectedBook before the game
                    // status call.
                    if (person.inventory[1] != null)
                    {
                        if (person.inventory[1].itemtype == Item.ItemType.Book)
                        {
                            collectedBook = true;
                        }
                    }
                    GameManager.instance.GameStatus(0, true);
                }
            }
        }
    }

    /// <summary>
    /// Spawns totalSpawnable persons in a fixed order: predators first, then the player, then the
    /// rest as prey. indexAlreadyAdded tracks used non-zero prefab indices so rolled prefabs do not
    /// repeat.
    /// </summary>
    public void SpawnPersons()
    {
        // Random point within ±40% of the spawn transform's x and y scale, with the y scale
        // offsetting world z and the height kept; e.g. scale (10, 6, 1) gives x offsets in [-4, 4]
        // and z offsets in [-2.4, 2.4].
        Vector3 PositionRandom(int spawnIndex)
        {
            float x = Random.Range(-spawnPersons[spawnIndex].localScale.x * 0.4f, spawnPersons[spawnIndex].localScale.x * 0.4f);
            float y = Random.Range(-spawnPersons[spawnIndex].localScale.y * 0.4f, spawnPersons[spawnIndex].localScale.y * 0.4f);
            return new Vector3(spawnPersons[spawnIndex].position.x + x, spawnPersons[spawnIndex].position.y, spawnPersons[spawnIndex].position.z + y);
        }

        int totalSpawnable = 8;

        int amountPredators = 1;
        // Starts at 3 and the player's turn lowers it to 2; in the two-predator mode it ends at
        // -1, so no student predators are rolled.
        int amountPredatorsStudent = 4 - amountPredators;

        int amountPlayer = 1;
        List<int> indexAlreadyAdded = new List<int>();

        // The hard check comes first, so hard mode spawns 4 persons with one predator even when
        // predatorIndex is 88.
        if (GameManager.hard)
        {
            totalSpawnable = 4;
        }
        else if (GameManager.predatorIndex == 88)
        {
            totalSpawnable = 12;
            amountPredators = 2;
            amountPredatorsStudent = 0;
        }
        int amountSpawnables = totalSpawnable;
        for (int i = 0; i < totalSpawnable; i++)
        {
            bool playerSpawned = false;
            bool predatorSpawned = false;
            int uniformIndexPrefab = 0;
            int PrefabIndex = 0;

            if (amountPredators > 0)
            {
                amountPredators--;
                predatorSpawned = true;
                if (GameManager.predatorIndex != 88)
                {
                    PrefabIndex = GameManager.predatorIndex;
                }
                else
                {
                    // Rolls 1 to 4, negated for gender preference 1. Each pass first steps to the
                    // next index in the same sign's cycle (1→2→3→4→1, or -1…-4), then tests it for
                    // being cleared and unused. Four passes end back at the rolled value, which is
                    // kept if nothing qualifies.
                    PrefabIndex = Random.Range(0, 4) + 1;
                    if (GameManager.predatorGenderPreference == 1)
                    {
                        PrefabIndex *= -1;
                    }
                    int safe = 4;
                    while (safe > 0)
                    {
                        safe--;
                        if (PrefabIndex > 0)
                        {
                            PrefabIndex++;
                            if (PrefabIndex > 4)
                            {
                                PrefabIndex = 1;
                            }
                        }
                        else if (PrefabIndex < 0)
                        {
                            PrefabIndex--;
                            if (PrefabIndex < -4)
                            {
                                PrefabIndex = -1;
                            }
                        }

                        if (GameManager.instance.gameProgress[PrefabIndex].cleared > 0 && !indexAlreadyAdded.Contains(PrefabIndex))
                        {
                            break;
                        }
                    }
                }
                if (!indexAlreadyAdded.Contains(PrefabIndex))
                {
                    indexAlreadyAdded.Add(PrefabIndex);
                }
            }
            else if (amountPlayer > 0)
            {
                amountPlayer--;
                playerSpawned = true;
                uniformIndexPrefab = GameManager.playerUniform;
                PrefabIndex = GameManager.playerIndex;
                // Index 0 is never recorded, so any number of persons may use prefab 0.
                if (PrefabIndex != 0 && !indexAlreadyAdded.Contains(PrefabIndex))
                {
                    indexAlreadyAdded.Add(GameManager.playerIndex);
                }
                amountPredatorsStudent--;
            }
            else
            {
                // amountSpawnables is never lowered, so each remaining slot has a 1 in
                // totalSpawnable+1 chance, e.g. 1 in 9 with 8 spawns.
                if (GameManager.predatorStudents && Random.Range(0, amountSpawnables + 1) == 0 && amountPredatorsStudent > 0)
                {
                    PrefabIndex = Random.Range(0, 3) + 1;
                    int genderChosen = GameManager.predatorGenderPreference;
                    if (!GameManager.predatorStudentGenderLock)
                    {
                        genderChosen = Random.Range(0, 2);
                    }
                    if (genderChosen == 1) PrefabIndex = -PrefabIndex;
                    // Tests the rolled index before stepping, so up to four indices in the same
                    // sign are tried; if none is cleared and unused, the person falls back to
                    // prefab 0.
                    int safe = 4;
                    while (true)
                    {
                        if (safe == 0)
                        {
                            PrefabIndex = 0;
                            break;
                        }

                        if (!indexAlreadyAdded.Contains(PrefabIndex) && GameManager.instance.gameProgress[PrefabIndex].cleared > 0)
                        {
                            break;
                        }
                        safe--;
                        if (PrefabIndex > 0)
                        {
                            PrefabIndex++;
                            if (PrefabIndex > 4)
                            {
                                PrefabIndex = 1;
                            }
                        }
                        else if (PrefabIndex < 0)
                        {
                            PrefabIndex--;
                            if (PrefabIndex < -4)
                            {
                                PrefabIndex = -1;
                            }
                        }
                    }
                }
                // Prefab 0 persons get a random uniform 0 or 1.
                if (PrefabIndex == 0)
                {
                    uniformIndexPrefab = Random.Range(0, 2);
                }
                else if (!indexAlreadyAdded.Contains(PrefabIndex))
                {
                    indexAlreadyAdded.Add(PrefabIndex);
                }
            }
            Quaternion quaternion = Quaternion.Euler(0, 0, 0);
            Vector3 spawnPosition;
            if (!predatorSpawned)
            {
                spawnPosition = PositionRandom(0);
            }
            else
            {
                spawnPosition = PositionRandom(1);
            }

            if (PrefabIndex == 3 && GameManager.instance.random2Cleared_F)
            {
                uniformIndexPrefab = Random.Range(0, 2);
            }

            // The template is deactivated first so the clone is created inactive. The role flags
            // below are then set before the clone's own Awake and OnEnable run on SetActive(true).
            GameManager.instance.gameProgress[PrefabIndex].prefab.SetActive(false);
            Person person = Instantiate(GameManager.instance.gameProgress[PrefabIndex].prefab, spawnPosition, quaternion).GetComponent<Person>();
            person.body.uniformIndex = uniformIndexPrefab;
            person.player = playerSpawned;
            if (predatorSpawned)
            {
                person.prey = false;
                person.predator = true;
            }
            else
            {
                // Non-predators only get prey set; predator keeps the prefab's value.
                person.prey = true;
            }

            person.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Builds roomsLocked from a fixed table, with floor 0, floor 2 and floor -1 rooms. It opens a
    /// few random locked rooms, then gathers doors and pickups, deactivating each pickup and
    /// queueing it in items for placement.
    /// </summary>
    private void RoomLockedSetup()
    {
        roomsLocked.Clear();
        List<Item.ItemIndex> potentialLockRooms = new List<Item.ItemIndex>();
        roomsLocked.Add(Item.ItemIndex.Null, new ItemFloorTrack(false, 0));
        roomsLocked.Add(Item.ItemIndex.Entrance, new ItemFloorTrack(true, 0));
        roomsLocked.Add(Item.ItemIndex.Classroom1, new ItemFloorTrack(true, 0));
        roomsLocked.Add(Item.ItemIndex.Classroom2, new ItemFloorTrack(true, 0));
        roomsLocked.Add(Item.ItemIndex.Classroom3, new ItemFloorTrack(true, 0));
        roomsLocked.Add(Item.ItemIndex.Classroom4, new ItemFloorTrack(true, 0));
        roomsLocked.Add(Item.ItemIndex.Classroom5, new ItemFloorTrack(true, 0));
        roomsLocked.Add(Item.ItemIndex.Restroom1, new ItemFloorTrack(false, 0));
        roomsLocked.Add(Item.ItemIndex.SecurityRoom, new ItemFloorTrack(true, 0));
        roomsLocked.Add(Item.ItemIndex.StorageRoom, new ItemFloorTrack(false, 0));
        roomsLocked.Add(Item.ItemIndex.TheatreRoom, new ItemFloorTrack(false, 0));

        roomsLocked.Add(Item.ItemIndex.Classroom6, new ItemFloorTrack(true, 2));
        roomsLocked.Add(Item.ItemIndex.Classroom7, new ItemFloorTrack(true, 2));
        roomsLocked.Add(Item.ItemIndex.Classroom8, new ItemFloorTrack(true, 2));
        roomsLocked.Add(Item.ItemIndex.Restroom2, new ItemFloorTrack(false, 2));
        roomsLocked.Add(Item.ItemIndex.Library, new ItemFloorTrack(true, 2));
        roomsLocked.Add(Item.ItemIndex.NurseOffice, new ItemFloorTrack(true, 2));
        roomsLocked.Add(Item.ItemIndex.PrincipleOffice, new ItemFloorTrack(true, 2));

        roomsLocked.Add(Item.ItemIndex.RestroomB, new ItemFloorTrack(false, -1));
        roomsLocked.Add(Item.ItemIndex.JanitorRoom, new ItemFloorTrack(true, -1));
        roomsLocked.Add(Item.ItemIndex.Kitchen, new ItemFloorTrack(true, -1));
        roomsLocked.Add(Item.ItemIndex.PowerRoom, new ItemFloorTrack(true, -1));

        // Every room blocks itself. Of the 16 rooms that start locked, all but PrincipleOffice and
        // Entrance, 14 in all, may be opened at start.
        foreach (var item in roomsLocked)
        {
            roomsLocked[item.Key].blockedItemIndexList.Add(item.Key);
            if (item.Value.locked)
            {
                switch (item.Key)
                {
                    case Item.ItemIndex.PrincipleOffice:
                    case Item.ItemIndex.Entrance:
                        continue;
                    default:
                        potentialLockRooms.Add(item.Key);
                        break;
                }
            }
        }
        // Int overload: 3 to 7 apples normally, 0 or 1 in hard mode.
        int amountFoodToSpawn = Random.Range(3, 8);
        if (GameManager.hard)
        {
            doorsUnlockedAtStart = 0;
            doorsToUnlockForKey += 2;
            amountFoodToSpawn = Random.Range(0, 2);
        }
        // Opens that many distinct random candidates; each pick is removed so no room is chosen
        // twice.
        while (doorsUnlockedAtStart > 0)
        {
            doorsUnlockedAtStart--;
            int index = Random.Range(0, potentialLockRooms.Count);

            roomsLocked[potentialLockRooms[index]].locked = false;
            potentialLockRooms.RemoveAt(index);
        }

        items.Clear();
        // The default search skips inactive objects, so only pickups and doors active at scene
        // load are collected.
        Item[] items1 = GameObject.FindObjectsByType<Item>(FindObjectsSortMode.None);
        List<Item> doors = new List<Item>();
        for (int i = 0; i < items1.Length; i++)
        {
            if (items1[i].itemtype == Item.ItemType.Door)
            {
                doors.Add(items1[i]);
                if (!roomsLocked[items1[i].itemIndex].locked)
                {
                    // Doors of rooms that start unlocked are opened immediately.
                    items1[i].OpenDoorCoroutine(null, true, null, true);
                }
            }
            else if (items1[i].itemtype == Item.ItemType.Food || items1[i].itemtype == Item.ItemType.Key || items1[i].itemtype == Item.ItemType.Book)
            {
                if (items1[i].itemtype == Item.ItemType.Key)
                {
                    keys.Add(items1[i]);
                    if (items1[i].itemIndex == Item.ItemIndex.Entrance)
                    {
                        // The exit key stays in keys but is hidden and kept out of items;
                        // DoorUnlocked places it later.
                        keyExit = items1[i];
                        keyExit.gameObject.SetActive(false);
                        continue;
                    }
                }
                else if (items1[i].itemtype == Item.ItemType.Food)
                {
                    // The first Food item found spawns all apples as its siblings; later Food
                    // items find the count at zero.
                    while (amountFoodToSpawn > 0)
                    {
                        amountFoodToSpawn--;
                        GameObject gameObject = Instantiate(GameManager.instance.apple, items1[i].transform.position, items1[i].transform.rotation, items1[i].transform.parent);
                        items.Add(gameObject.GetComponent<Item>());
                    }
                }

                items1[i].gameObject.SetActive(false);
                items.Add(items1[i]);
            }
        }

        // Counts every queued pickup, apples included; e.g. 13 pickups give a per-floor cap of 7.
        itemsTotal = items.Count;
        itemsTotalFloor = Mathf.CeilToInt(itemsTotal * 0.5f);
    }

    /// <summary>
    /// Expands itemLocations into individual points and trims each group. It places one food in the
    /// Kitchen and a key in the PrincipleOffice, then spreads the remaining items by random floor
    /// and lock choice. Leftover points get crumpled paper.
    /// </summary>
    private void RandomizeLocationsForItems()
    {
        for (int i = 0; i < itemLocations.Length; i++)
        {
            // Groups with no room (Null) keep up to 8 points, room groups up to 4.
            int itemMaxForRooms = itemLocations[i].itemIndex == Item.ItemIndex.Null ? 8 : 4;
            int amount = 0;
            for (int j = 0; j < itemLocations[i].transform.childCount; j++)
            {
                ItemFloorsSorted temp = new ItemFloorsSorted()
                {
                    transform = itemLocations[i].transform.GetChild(j).transform,
                    floor = itemLocations[i].floor,
                    itemIndex = itemLocations[i].itemIndex,
                };

                itemLocationsList.Add(temp);
                amount++;
            }

            while (amount > itemMaxForRooms)
            {
                amount--;
                // Picks only among this group's trailing points. Because the range is one entry
                // short of the group, the group's first point is never removed; e.g. 6 points
                // trimmed to 4 always keep the first.
                int index1 = Random.Range(itemLocationsList.Count - amount, itemLocationsList.Count);
                itemLocationsList.RemoveAt(index1);
            }
        }

        List<ItemFloorsSorted> itemLocationsPrincipleOffice = new List<ItemFloorsSorted>();
        List<ItemFloorsSorted> itemLocationsKitchen = new List<ItemFloorsSorted>();
        int itemsInFloor1Total = 0;
        int itemsInFloor1Main = 0;
        int itemsInFloor2Total = 0;
        int itemsInFloor2Main = 0;
        int itemsInB1Total = 0;
        int itemsInB1Main = 0;

        // Called after each placement, once the caller has raised the room's count. It removes
        // every remaining point on the floor when the floor total reaches itemsTotalFloor. Failing
        // that, when the floor's unlocked-room count reaches itemsTotalMainRoom, it removes only
        // that floor's Null points. It also removes all of a room's points once that room, locked
        // or not, holds itemsTotalLockedRoom items.
        void CheckLocationsCount(Item.ItemIndex itemIndex, int floor)
        {
            bool floorFull = false;
            bool floorMainFull = false;
            bool lockRoomReachedMax = false;

            switch (floor)
            {
                case 0:
                    itemsInFloor1Total++;
                    if (!roomsLocked[itemIndex].locked)
                    {
                        itemsInFloor1Main++;
                    }

                    if (itemsInFloor1Total >= itemsTotalFloor)
                    {
                        floorFull = true;
                    }
                    else if (itemsInFloor1Main >= itemsTotalMainRoom)
                    {
                        floorMainFull = true;
                    }
                    break;
                case 2:
                    itemsInFloor2Total++;
                    if (!roomsLocked[itemIndex].locked)
                    {
                        itemsInFloor2Main++;
                    }

                    if (itemsInFloor2Total >= itemsTotalFloor)
                    {
                        floorFull = true;
                    }
                    else if (itemsInFloor2Main >= itemsTotalMainRoom)
                    {
                        floorMainFull = true;
                    }
                    break;
                case -1:
                    itemsInB1Total++;
                    if (!roomsLocked[itemIndex].locked)
                    {
                        itemsInB1Main++;
                    }
                    if (itemsInB1Total >= itemsTotalFloor)
                    {
                        floorFull = true;
                    }
                    else if (itemsInB1Main >= itemsTotalMainRoom)
                    {
                        floorMainFull = true;
                    }
                    break;
                // Floors other than 0, 2 and -1 are not counted toward any floor cap.
                default:
                    break;
            }
            if (itemIndex != Item.ItemIndex.Null)
            {
                if (roomsLocked[itemIndex].count >= itemsTotalLockedRoom)
                {
                    lockRoomReachedMax = true;
                }
            }
            if (floorFull || floorMainFull || lockRoomReachedMax)
            {
                for (int j = 0; j < itemLocationsList.Count; j++)
                {
                    if ((floorFull && itemLocationsList[j].floor == floor) ||
                        (lockRoomReachedMax && itemLocationsList[j].itemIndex == itemIndex) ||
                        (floorMainFull && itemLocationsList[j].floor == floor && itemLocationsList[j].itemIndex == Item.ItemIndex.Null))
                    {
                        itemLocationsList.RemoveAt(j);
                        // Steps back after RemoveAt so the element shifted into this slot is still
                        // checked.
                        j--;
                    }
                }
            }
        }

        int locationIndex = 0;
        int playerItemLimit = 1;
        // The two group lists hold the same objects as itemLocationsList, so removing by reference
        // later keeps both in step.
        for (int i = 0; i < itemLocationsList.Count; i++)
        {
            if (itemLocationsList[i].itemIndex == Item.ItemIndex.PrincipleOffice)
            {
                itemLocationsPrincipleOffice.Add(itemLocationsList[i]);
            }
            else if (itemLocationsList[i].itemIndex == Item.ItemIndex.Kitchen)
            {
                itemLocationsKitchen.Add(itemLocationsList[i]);
            }
        }

        for (int i = 0; i < items.Count; i++)
        {
            // Only the first Food item goes to the Kitchen. This needs at least one Kitchen point,
            // since an index into an empty list would throw.
            if (items[i].itemtype == Item.ItemType.Food && playerItemLimit > 0)
            {
                locationIndex = Random.Range(0, itemLocationsKitchen.Count);
                items[i].gameObject.SetActive(true);
                items[i].transform.position = itemLocationsKitchen[locationIndex].transform.position;
                items[i].transform.rotation = Random.rotationUniform;
                SetForceRandom(items[i]);
                itemLocationsList.Remove(itemLocationsKitchen[locationIndex]);
                itemLocationsKitchen.RemoveAt(locationIndex);
                playerItemLimit--;
                roomsLocked[Item.ItemIndex.Kitchen].count++;
                // -1 is passed as the floor to match Kitchen's floor in roomsLocked.
                CheckLocationsCount(Item.ItemIndex.Kitchen, -1);

                // Stepping back keeps the loop on the item shifted into the removed slot.
                items.RemoveAt(i);
                i--;
            }
        }
        locationIndex = Random.Range(0, itemLocationsPrincipleOffice.Count);
        int keyIteration = 4;
        int keyIndex = Random.Range(0, keys.Count);

        // Steps forward from a random key, checking at most five, to skip the PrincipleOffice and
        // Entrance keys.
        while ((keys[keyIndex].itemIndex == Item.ItemIndex.PrincipleOffice || keys[keyIndex].itemIndex == Item.ItemIndex.Entrance) && keyIteration > 0)
        {
            keyIteration--;
            keyIndex++;
            if (keyIndex >= keys.Count)
            {
                keyIndex = 0;
            }
        }

        if (keys[keyIndex].itemIndex == Item.ItemIndex.PrincipleOffice || keys[keyIndex].itemIndex == Item.ItemIndex.Entrance)
        {
            Debug.Log("Can not find key for principle's office");
        }
        else
        {
            if (roomsLocked[keys[keyIndex].itemIndex].locked)
            {
                // The PrincipleOffice key must not later be placed in the room whose key now sits
                // in the PrincipleOffice.
                roomsLocked[Item.ItemIndex.PrincipleOffice].blockedItemIndexList.Add(keys[keyIndex].itemIndex);
            }
            keys[keyIndex].gameObject.SetActive(true);
            keys[keyIndex].transform.SetPositionAndRotation(itemLocationsPrincipleOffice[locationIndex].transform.position, Random.rotationUniform);
            keys[keyIndex].CheckDoorLocked();
            keys[keyIndex].inroomIndex = Item.ItemIndex.PrincipleOffice;
            SetForceRandom(keys[keyIndex]);

            items.Remove(keys[keyIndex]);
            itemLocationsList.Remove(itemLocationsPrincipleOffice[locationIndex]);
            itemLocationsPrincipleOffice.RemoveAt(locationIndex);
            roomsLocked[Item.ItemIndex.PrincipleOffice].count++;
        }

        // Each pass takes a random item and decides locked versus unlocked (Random.Range(0, 4) >
        // 1, 50%). The floor roll maps 0–2 to floor 2 (30%), 3–5 to floor -1 (30%) and 6–9 to
        // floor 0 (40%).
        while (items.Count > 0)
        {
            int itemRandomIndex = Random.Range(0, items.Count);
            bool putItemInLockedRoom = Random.Range(0, 4) > 1;
            List<ItemFloorsSorted> itemLocations = new List<ItemFloorsSorted>();
            int randomFloorNum = Random.Range(0, 10);
            if (randomFloorNum <= 2)
            {
                randomFloorNum = 2;
            }
            else if (randomFloorNum > 2 && randomFloorNum <= 5)
            {
                randomFloorNum = -1;
            }
            else
            {
                randomFloorNum = 0;
            }

            if (items[itemRandomIndex].itemtype == Item.ItemType.Book)
            {
                // The book is discarded when predatorIndex is 88 or the current predator's
                // progress already has escapedWithBook; otherwise it always goes into a locked
                // room.
                if (GameManager.predatorIndex == 88 || GameManager.instance.gameProgress[GameManager.predatorIndex].escapedWithBook)
                {
                    Item tempItem = items[itemRandomIndex];
                    items.RemoveAt(itemRandomIndex);
                    tempItem.gameObject.SetActive(false);
                    continue;
                }
                else
                {
                    putItemInLockedRoom = true;
                }
            }
            int attemptsCount = 0;
            // An unlocked-room item rolled onto its own room's floor moves off it 3 times in 4.
            // The +1 is remapped below: 0→1→2, 2→3→-1, -1→0.
            if (!putItemInLockedRoom && roomsLocked[items[itemRandomIndex].itemIndex].floor == randomFloorNum && Random.Range(0, 4) != 0)
            {
                randomFloorNum += 1;
            }
            // Unlocked placements rolled onto floor 2 are moved to floor 0 2 times in 3.
            if (randomFloorNum == 2 & !putItemInLockedRoom)
            {
                if (Random.Range(0, 3) > 0)
                {
                    randomFloorNum = 0;
                }
            }

            // Collects free points on the current floor whose room lock matches the choice; locked
            // placements also skip rooms in the item's room's blocked list. A failure moves to the
            // next floor, and after three failures the lock choice flips. Starting from 0 this
            // tries 0, 2, -1 in one mode and then in the other.
            do
            {
                if (randomFloorNum == 1)
                {
                    randomFloorNum = 2;
                }
                else if (randomFloorNum > 2)
                {
                    randomFloorNum = -1;
                }
                for (int j = 0; j < itemLocationsList.Count; j++)
                {
                    if (itemLocationsList[j].floor == randomFloorNum)
                    {
                        if ((!putItemInLockedRoom && (!roomsLocked[itemLocationsList[j].itemIndex].locked)) || (putItemInLockedRoom && roomsLocked[itemLocationsList[j].itemIndex].locked))
                        {
                            if (!putItemInLockedRoom || !roomsLocked[items[itemRandomIndex].itemIndex].blockedItemIndexList.Contains(itemLocationsList[j].itemIndex))
                            {
                                itemLocations.Add(itemLocationsList[j]);
                            }
                        }
                    }
                }

                if (itemLocations.Count != 0)
                {
                    break;
                }
                else
                {
                    attemptsCount++;
                    randomFloorNum += 1;
                }
                if (attemptsCount == 3)
                {
                    putItemInLockedRoom = !putItemInLockedRoom;
                }
            } while (attemptsCount != 6);

            // After all six tries the item is dropped and stays inactive.
            if (attemptsCount == 6)
            {
                print("ERROR: Couldn't find location");
                items.RemoveAt(itemRandomIndex);
                continue;
            }

            locationIndex = Random.Range(0, itemLocations.Count);
            if (itemLocations[locationIndex].itemIndex != Item.ItemIndex.Null)
            {
                roomsLocked[itemLocations[locationIndex].itemIndex].count++;

                // A locked room's item placed in another locked room passes its blocked list on.
                // E.g. the Kitchen key (list [Kitchen]) hidden in a locked Library makes the
                // Library list [Library, Kitchen], so the Library key will avoid locked Kitchen
                // points.
                if (roomsLocked[items[itemRandomIndex].itemIndex].locked && roomsLocked[itemLocations[locationIndex].itemIndex].locked)
                {
                    for (int i = 0; i < roomsLocked[items[itemRandomIndex].itemIndex].blockedItemIndexList.Count; i++)
                    {
                        roomsLocked[itemLocations[locationIndex].itemIndex].blockedItemIndexList.Add(roomsLocked[items[itemRandomIndex].itemIndex].blockedItemIndexList[i]);
                    }
                }
            }

            items[itemRandomIndex].gameObject.SetActive(true);
            items[itemRandomIndex].transform.SetPositionAndRotation(itemLocations[locationIndex].transform.position, Random.rotation);
            items[itemRandomIndex].CheckDoorLocked();
            // inroomIndex records the room holding the item; the key hint uses it to judge
            // reachability.
            items[itemRandomIndex].inroomIndex = itemLocations[locationIndex].itemIndex;
            SetForceRandom(items[itemRandomIndex]);

            items.RemoveAt(itemRandomIndex);
            // The cap check runs before the used point is removed; if the check already removed
            // it, List.Remove just returns false.
            CheckLocationsCount(itemLocations[locationIndex].itemIndex, itemLocations[locationIndex].floor);
            itemLocationsList.Remove(itemLocations[locationIndex]);
        }

        // 8 to 23 papers, limited by the points still free, each parented under keyExit's
        // grandparent's fourth child and given an 80% push chance.
        int leftoverPaper = Random.Range(8, 24);
        while (leftoverPaper > 0 && itemLocationsList.Count > 0)
        {
            leftoverPaper--;
            int indexLocation = Random.Range(0, itemLocationsList.Count);
            GameObject generated = Instantiate(GameManager.instance.crumbledPaper, itemLocationsList[indexLocation].transform.position, Random.rotation, keyExit.transform.parent.parent.GetChild(3));
            Item item = generated.GetComponent<Item>();
            SetForceRandom(item, 8);
            itemLocationsList.RemoveAt(indexLocation);
        }
    }

    /// <summary>
    /// Counts down and then, every 16–63 s, records the last grounded position of each live player
    /// prey. While fewer than 8 positions are stored the next delay is cut to 40%, e.g. 30 s
    /// becomes 12 s.
    /// </summary>
    public void PositionStoreCheck()
    {
        if (timerPositionStore > 0)
        {
            timerPositionStore -= Time.deltaTime;
            return;
        }

        timerPositionStore = TimerPositionStoreSet;
        for (int i = 0; i < preys.Count; i++)
        {
            if (!preys[i].player || preys[i].state == Person.State.Dead || preys[i].state == Person.State.Trapped)
            {
                continue;
            }
            Vector3 pos = preys[i].PositionGroundedLast;
            PositionCheck(pos);
        }

        if (positionsStored.Count < 8)
        {
            timerPositionStore *= 0.4f;
        }

        // Adds the position only if it is at least 8 units from every stored one. Above 12
        // entries, random entries are evicted, which can include the spawn seeds.
        void PositionCheck(Vector3 position)
        {
            bool isNotTooClose = true;
            for (int i = 0; i < positionsStored.Count; i++)
            {
                if ((positionsStored[i] - position).magnitude < 8)
                {
                    isNotTooClose = false;
                    break;
                }
            }
            if (isNotTooClose)
            {
                positionsStored.Add(position);
                while (positionsStored.Count > 12)
                {
                    positionsStored.RemoveAt(Random.Range(0, positionsStored.Count));
                }
            }
        }
    }

    /// <summary>
    /// Tracks the two farthest stored points from the predator, weighting height by 4 as in the key
    /// hint, and returns one of the two at random. temp[0] starts at the predator's own position
    /// and shifts into temp[1] when the first farther point arrives.
    /// </summary>
    public Vector3 PositionStoreFurthest(Person predator)
    {
        Vector3[] temp = new Vector3[2];
        temp[0] = predator.transform.position;
        float distance1 = 0;
        float distance2 = 0;
        for (int i = 0; i < positionsStored.Count; i++)
        {
            float dist = new Vector3((positionsStored[i].x - predator.transform.position.x), (positionsStored[i].y - predator.transform.position.y) * 4, positionsStored[i].z - predator.transform.position.z).magnitude;
            if (dist > distance1)
            {
                distance2 = distance1;
                distance1 = dist;
                temp[1] = temp[0];
                temp[0] = positionsStored[i];
            }
            else if (dist > distance2)
            {
                distance2 = dist;
                temp[1] = positionsStored[i];
            }
        }
        int index = Random.Range(0, temp.Length);
        return temp[index];
    }

    /// <summary>
    /// Ignores null items and doors already open, so each door counts once toward doorsUnlocked.
    /// </summary>
    public void DoorUnlocked(Item item)
    {
        if (item == null || !roomsLocked[item.itemIndex].locked)
        {
            return;
        }

        roomsLocked[item.itemIndex].locked = false;
        doorsUnlocked++;
        item.CheckDoorLocked();

        // The check is equality, so the exit key is placed only on the unlock that reaches the
        // threshold.
        if (doorsUnlocked == doorsToUnlockForKey)
        {
            List<ItemFloorsSorted> temp = new List<ItemFloorsSorted>();
            for (int i = 0; i < itemLocationsList.Count; i++)
            {
                if (roomsLocked[itemLocationsList[i].itemIndex].locked)
                {
                    temp.Add(itemLocationsList[i]);
                }
            }
            int index = 0;
            ItemFloorsSorted itemLocation;
            // Prefers free points in rooms still locked and falls back to any free point; this
            // needs at least one free point left.
            if (temp.Count > 0)
            {
                index = Random.Range(0, temp.Count);
                itemLocation = temp[index];
            }
            else
            {
                index = Random.Range(0, itemLocationsList.Count);
                itemLocation = itemLocationsList[index];
            }
            itemLocationsList.Remove(itemLocation);
            keyExit.gameObject.SetActive(true);
            keyExit.transform.SetPositionAndRotation(itemLocation.transform.position, Random.rotation);
            keyExit.inroomIndex = itemLocation.itemIndex;
            keyExit.CheckDoorLocked();
        }
    }

    /// <summary>
    /// Reports the same status as exiting through the finish only when every predator is digested;
    /// an empty list leaves done false.
    /// </summary>
    public void CheckPredatorStatus()
    {
        bool done = false;
        for (int i = 0; i < predators.Count; i++)
        {
            if (predators[i].digested == false)
            {
                done = false;
                break;
            }
            else
            {
                done = true;
            }
        }
        if (done)
        {
            GameManager.instance.GameStatus(0, true);
        }
    }

    private void OnDrawGizmos()
    {
        if (gizmosShow)
        {
            Gizmos.color = Color.blue;
            // After placement this shows the points still free; before play it shows every raw
            // child point.
            if (itemLocationsList.Count > 0)
            {
                for (int j = 0; j < itemLocationsList.Count; j++)
                {
                    Gizmos.DrawSphere(itemLocationsList[j].transform.position, 0.5f);
                }
            }
            else
            {
                for (int i = 0; i < itemLocations.Length; i++)
                {
                    for (int j = 0; j < itemLocations[i].transform.childCount; j++)
                    {
                        Gizmos.DrawSphere(itemLocations[i].transform.GetChild(j).position, 0.5f);
                    }
                }
            }
        }

        // Works as a one-shot toggle: every PatrolPath renderer takes the opposite of the first
        // one's state, then the flag resets itself.
        if (pathwayToggle)
        {
            PatrolPath[] patrol = FindObjectsByType<PatrolPath>(FindObjectsSortMode.None);
            bool enabled = false;
            if (patrol.Length > 0)
            {
                enabled = !patrol[0].GetComponent<Renderer>().enabled;
            }
            foreach (PatrolPath path in patrol)
            {
                path.GetComponent<Renderer>().enabled = enabled;
            }

            pathwayToggle = false;
        }
    }

    /// <summary>
    /// Pushes the item with a chance in 10 (default 2, i.e. 20%). It starts at a random world-axis
    /// direction and cycles to the first one free of hits within 4 units on layer mask 11. It
    /// applies no push if all four are blocked.
    /// </summary>
    internal static void SetForceRandom(Item item, int chance = 2)
    {
        if (Random.Range(0, 10) >= chance)
        {
            return;
        }

        bool forwardClear = IsDirectionClear(Vector3.forward);
        bool backClear = IsDirectionClear(Vector3.back);
        bool rightClear = IsDirectionClear(Vector3.right);
        bool leftClear = IsDirectionClear(Vector3.left);
        Vector3 forceDirection = Vector3.zero;
        int directionIndex = Random.Range(0, 4);
        int attempts = 4;
        while (attempts > 0)
        {
            attempts--;
            if (directionIndex == 0 && forwardClear)
            {
                forceDirection = Vector3.forward;
                break;
            }
            if (directionIndex == 1 && backClear)
            {
                forceDirection = Vector3.back;
                break;
            }
            if (directionIndex == 2 && rightClear)
            {
                forceDirection = Vector3.right;
                break;
            }
            if (directionIndex == 3 && leftClear)
            {
                forceDirection = Vector3.left;
                break;
            }
            directionIndex++;
            if (directionIndex > 3)
            {
                directionIndex = 0;
            }
        }

        if (forceDirection != Vector3.zero)
        {
            // Int overload gives 4 to 8; keys get double, 8 to 16.
            float force = Random.Range(4, 9);
            if (item.itemtype == Item.ItemType.Key)
            {
                force *= 2;
            }
            item.SetForce(forceDirection, force);
        }

        bool IsDirectionClear(Vector3 dir)
        {
            bool clear = true;
            if (Physics.Raycast(item.transform.position, dir, 4, 11))
            {
                clear = false;
            }
            return clear;
        }
    }
}
