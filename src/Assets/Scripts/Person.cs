/*
 * Runs one character in a Unity scene, player-driven or AI-driven, acting as prey, predator or
 * both. Update reads input or runs the Idle/Patrol/Chase handler for the current State, then ticks
 * the shared timers, EffectCheck and the animator parameters; LateUpdate turns the head bones,
 * runs BellyCheck and places held items and the camera. StateChange switches State and resets
 * input, movement and the NavMeshAgent; controlsDisable together with idleTimer acts as a lock
 * that coroutines and handlers set and release. Eating flows from IngestCoroutine into Ingest,
 * then Belly.CapacityCheck and Belly.Process; BellyCheck then counts the digest and gurgle timers
 * down and starts BellyGurgle, which ends in Digestion, a regurgitation or an expulsion through
 * PickUp(-2). personData holds the one person this character is dealing with and how they relate,
 * and other persons read and change it directly.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Is both the player character and every AI character; the player flag picks rigidbody movement
/// with input over NavMeshAgent movement, and predator and prey together decide PredatorApex, which
/// gates sight, alerts, scaling and louder sounds.
/// </summary>
public class Person : MonoBehaviour
{
    /// <summary>
    /// Serves as more than a patrol period: it is also the alert and panic duration in seconds, the
    /// distance under which SightCheck rescans faster, the witness radius in Ingest, the belly_B
    /// window and the base of the energy decay timer.
    /// </summary>
    const float PATROLDESTINATIONTIMER = 32;
    /// <summary>
    /// Half-angle in degrees of the view cone measured from the head's forward axis; Look also uses
    /// it as the pitch limit and the Ingest witness test uses it to decide who was facing the
    /// eater.
    /// </summary>
    const float SIGHTANGLE = 75;
    /// <summary>
    /// Person gets generic setup in CharacterStart and is always forced to prey there; Ligeska,
    /// Tulpy and Bella each have special branches in capacity, crouch, ingest, effect and sound
    /// code.
    /// </summary>
    public enum PersonName
    {
        Unknown,
        Person,
        Bella,
        Tulpy,
        Satie,
        Ligeska
    }
    public PersonName personName;
    public Sprite image;
    public string summary;
    /// <summary>
    /// Chosen in the Inspector; CharacterStart uses it to switch between a non-kinematic rigidbody
    /// with a NavMeshObstacle and a kinematic body driven by the NavMeshAgent.
    /// </summary>
    public bool player;
    public enum State
    {
        Idle,
        Patrol,
        Chase,
        Trapped,
        Dead
    }
    public State state;
    /// <summary>
    /// predator and prey can both be true; PredatorApex is only predator without prey, and
    /// CharacterStart turns an apex into predator=true, prey=false after scaling it, while the
    /// Person name forces prey=true.
    /// </summary>
    public bool predator;
    /// <summary>
    /// Set by Belly.Digest; afterwards only the bone counts toward belly capacity, PickUp keeps the
    /// body hidden and physics is restored on expulsion.
    /// </summary>
    [HideInInspector] public bool digested;
    /// <summary>
    /// True between PickUp(2) and PickUp(-2); while set, LateUpdate orbits the player camera around
    /// the predator in personData.person and the dead-state auto-end timer does not run.
    /// </summary>
    [HideInInspector] public bool predatorTrappedMe;
    [HideInInspector] public bool grabbed;
    /// <summary>
    /// Seconds between influence attempts in EffectCheck; zero or less turns EffectCheck off, and
    /// EffectCheck zeroes it for a Ligeska that is not PredatorApex.
    /// </summary>
    public float effectTimerSet;
    bool crouchActive;
    /// <summary>
    /// The shared lock: while true the input, sight, AI and animation-extras code return early;
    /// StateChange with a positive forceIdle sets it and Idle or Inputs clear it once idleTimer
    /// reaches zero.
    /// </summary>
    bool controlsDisable;
    /// <summary>
    /// Set by Interact while rubbing the belly; the next Update zeroes movement input, resets the
    /// yaw to the body's and clears it again, so it freezes movement for one frame at a time.
    /// </summary>
    bool movementDisable;
    bool grounded;
    /// <summary>
    /// Set by Panic; while true Patrol only runs the flee movement, Chase gives up, and Alert,
    /// SightCheck and Idle's timer path are skipped.
    /// </summary>
    bool panic;
    /// <summary>
    /// True while Effect type 4 runs; Idle, SightCheck and EffectCheck stay idle and AnimationStart
    /// keeps walking animation going for an idle AI.
    /// </summary>
    bool inEffect;
    public Body body;
    public Audios audios;
    /// <summary>
    /// Slot 0 is the body mesh found on the first child, slot 1 the active uniform mesh; every
    /// blend shape index array below is indexed in the same order, and BlendShapeLerp writes the
    /// same weight to both.
    /// </summary>
    SkinnedMeshRenderer[] meshRenderer = new SkinnedMeshRenderer[2];
    /// <summary>
    /// Slot 0 is the belly's sphere collider, whose radius BlendShapePresets grows with fullness;
    /// CharacterStart grows the array to two when the body mesh carries its own sphere collider.
    /// PickUp enables and disables all entries together.
    /// </summary>
    [HideInInspector] public SphereCollider[] colliderOther = new SphereCollider[1];
    /// <summary>
    /// Slot 0 is on the root (steps, struggles, pointing), slot 1 on the head (eating, burps,
    /// reactions), slot 2 on the belly (gurgles, digestion); BellyCheck and Digestion test slot 2's
    /// isPlaying to avoid overlapping clips.
    /// </summary>
    [HideInInspector] public AudioSource[] audioSource = new AudioSource[3];
    Animator animator;
    NavMeshAgent navMeshAgent;
    NavMeshObstacle navMeshObstacle;
    new Rigidbody rigidbody;
    new CapsuleCollider collider;
    public Item itemInRange;
    /// <summary>
    /// Slot 0 is read as the current patrol path whose pathsLinked are the next candidates and
    /// whose entries are excluded from reselection; Chase, Trapped, force-idle and alert timeouts
    /// clear it.
    /// </summary>
    [HideInInspector] public List<PatrolPath> patrolPathsDestination = new List<PatrolPath>();
    /// <summary>
    /// The single other person this character is tracking, with the relation to them; SightCheck,
    /// Alert, Interact and Ingest read and overwrite it.
    /// </summary>
    [HideInInspector] public PersonOther personData = new PersonOther();
    /// <summary>
    /// Slot 0 holds keys and slot 1 other held items, both placed in the hands by LateUpdate; slot
    /// 2 is never placed in a hand: the AI stores the food item it is walking toward there.
    /// CapacityBodyCheck counts all three.
    /// </summary>
    public Item[] inventory = new Item[3];
    /// <summary>
    /// For the player 0 and 1 select a hand slot and 2 selects eating; Interact's toggle cycles it
    /// and skips values a character cannot use.
    /// </summary>
    [HideInInspector] public int inventorySelection;
    /// <summary>
    /// One relationship record; Prey relations also register on the target's own spottedBy list so
    /// the target knows it is being hunted.
    /// </summary>
    public class PersonOther
    {
        public enum Relation
        {
            Null,
            Predator,
            Prey,
            Influencer,
            Effected,
        }
        public Relation relation;
        public Person person;
        /// <summary>
        /// Seconds of remaining sight: Chase refills it to sightLingerMultiplier whenever a ray
        /// reaches the target and counts it down, so the target's position stays known that long
        /// after it disappears.
        /// </summary>
        public float sight;
        /// <summary>
        /// Grows by frame time in Update while person is set and SetPerson resets it; Chase drops a
        /// non-apex chase after 16 seconds and SightCheck drops an Influencer relation after 240.
        /// </summary>
        public float relationTime;
        /// <summary>
        /// Kept on the hunted person: each predator that sets it as Prey through SetPerson adds one
        /// entry and removes one when it lets go, so the count equals the number of current
        /// hunters; the stored values are not read here.
        /// </summary>
        public List<float> spottedBy = new List<float>();
        public bool PreyFound
        {
            get
            {
                return person != null && relation == Relation.Prey;
            }
        }
        public bool IsSpotted
        {
            get
            {
                return spottedBy.Count > 0;
            }
        }
        public bool IsPredFour
        {
            get
            {
                return person != null && person.personName == PersonName.Ligeska;
            }
        }
        /// <summary>
        /// Releases the previous Prey entry before taking the new one. Example: A targets B, so
        /// B.spottedBy holds one entry; A then targets C, removing B's entry and adding one to C.
        /// Code that assigns person directly, as Alert, Interact and Effect do, skips this
        /// bookkeeping.
        /// </summary>
        public void SetPerson(Person person, Relation relation = Relation.Null)
        {
            // Entries carry no owner, so any one entry is removed; only the count matters to
            // IsSpotted.
            if (this.person != null && this.relation == Relation.Prey && this.person.personData.spottedBy.Count > 0)
            {
                this.person.personData.spottedBy.RemoveAt(0);
            }
            if (person != null)
            {
                // A new target starts with 0.4 seconds of sight whatever its relation.
                sight = 0.4f;
                this.relation = relation;
                if (relation == Relation.Prey)
                {
                    person.personData.spottedBy.Add(60);
                }
            }
            else
            {
                sight = 0;
                this.relation = Relation.Null;
            }
            relationTime = 0;
            this.person = person;
        }
    }
    float eyeBlinkTimer = 8;
    float idleTimer;
    float idlePoseTimer = 16;
    float effectCallTimer;
    float idleChanceTimer;
    float sightTimer;
    float patrolForceScanTimer = PATROLDESTINATIONTIMER;
    float struggleTimer;
    float grabTimer;
    float alertTimer;
    float alertResistTimer;
    float alertReachTimer;
    float lookTimer;
    float interactTimer;
    float panicTimer;
    float patrolScanTimer;
    float footTimer;
    float effectTimer;
    float otherSoundTimer;
    Vector3 groundPlane;
    /// <summary>
    /// Turns a raw axis value into edge-triggered state each frame: pressed is true only on the
    /// first frame above zero, held while above zero, and toggle flips on each new press. Example:
    /// values 1,1,0,1 give pressed true,false,false,true, and toggle ends back where it started
    /// after two flips.
    /// </summary>
    public struct InputsExtra
    {
        public bool pressed, held, toggle;
        public void SetValue(float value)
        {
            if (value > 0)
            {
                if (held)
                {
                    pressed = false;
                }
                else
                {
                    pressed = true;
                    toggle = !toggle;
                }
                held = true;
            }
            else
            {
                pressed = false;
                held = false;
            }
        }
        /// <summary>
        /// Clears all three flags, including toggle; StateChange calls it for the player's
        /// interact, run and toggle so a state switch cannot carry a press or running over.
        /// </summary>
        public void SetFalse()
        {
            pressed = false;
            held = false;
            toggle = false;
        }
        public InputsExtra(bool condition = true)
        {
            pressed = false;
            held = false;
            toggle = false;
        }
    }
    /// <summary>
    /// run.toggle doubles as the running flag for both the player and the AI, which SpeedCheck and
    /// AnimationStart read.
    /// </summary>
    InputsExtra crouch, interact, toggle, menu, run;
    /// <summary>
    /// Slot 0 is the standing collider height and slot 1 the crouching height, 60 percent of
    /// standing unless Tulpy; heightCenter holds the matching collider centres at half of each
    /// height.
    /// </summary>
    float[] height = new float[2];
    Vector3[] heightCenter = new Vector3[2];
    [System.Serializable]
    public class Body
    {
        [System.Serializable]
        public class PredatorData
        {
            public string description;
            public float scale = 0.4f;
            public float capacityMultiplier = 1.8f;
            public float capacityBellyMultiplier = 100;
            public float speedAdd = -0.2f;
            public float speedRunAdd = 0.8f;
        }
        [System.Serializable]
        public class Belly
        {
            /// <summary>
            /// Uses the integer overload of Random.Range, whose upper bound is exclusive, so the
            /// gap between gurgle sounds is a whole number from 2 to 7 seconds.
            /// </summary>
            public float SoundGurgleTimeSet
            {
                get
                {
                    return Random.Range(2, 8);
                }
            }
            public const float DIGESTION_TIME_MINIMUM = 32;
            /// <summary>
            /// Not read in this class; the multipliers and minimum around it feed Process.
            /// </summary>
            public const float DIGESTION_TIME_SPEED = 8;
            public const float DIGEST_PREY_MULTIPLIER = 0.2f;
            public const float DIGEST_ITEM_MULTIPLIER = 0.4f;
            public const float PUSH_TIME = 0.2f;
            public const float RECOVER_TIME = 0.4f;
            public const float ENERGY_TIME = 32;
            public const float HUNGER_NOISE_TIME = 16;
            public const float CHECK_TIME = 32;
            /// <summary>
            /// Hunger seconds: CanEat only allows eating below 16 percent of this (76.8), and
            /// Interact refuses to eat held food at or above it.
            /// </summary>
            public const float FULL_TIME = 480;
            public Transform transform;
            [HideInInspector] public ParticleSystem digestEffect;
            [HideInInspector] public MagicaCloth2.MagicaCloth physics;
            [Tooltip("Max food amount that can be contained")] public int capacity = 20;
            /// <summary>
            /// Share of capacity that fills before capacityBulgeAmount starts rising above zero.
            /// </summary>
            [Tooltip("What percentage of food can be contained before the belly grows"), Range(0.01f, 0.8f)] public float capacityBulgePercentage = 0.04f;
            [HideInInspector] public int capacityCurrent;
            [Tooltip("Percentage of speed lost when belly bulge is at max"), Range(0, 0.9f)] public float speedFullLoss = 0.8f;
            [Tooltip("How big can the belly be until crouch is disabled"), Range(0, 1)] public float capacityBulgeMaxForCrouch = 0.4f;
            /// <summary>
            /// Struggle fraction removed from each struggle's effect on the gurgle timer; 0 gives
            /// prey the full effect and 0.9 cuts it to a tenth.
            /// </summary>
            [Tooltip("How much can the pred's belly tolerate when prey struggles; affects gurgle time"), Range(0, 0.9f)] public float strength;

            [Tooltip("BlendShape Settings")]
            public float bellyRadiusMax = 0.005f;
            [Tooltip("Digest effect settings for when belly is full")] public float digestEffectSpeedMax = 8;
            [Tooltip("Digest effect settings for when belly is full")] public float digestEffectSizeMax = 8;
            [HideInInspector] public int regurgitateChance;
            [HideInInspector] public int problem;
            [HideInInspector] public int foodAmount;
            [HideInInspector] public int preyAmount;
            [HideInInspector] public int struggleActiveCount;
            /// <summary>
            /// -1 means nothing is being processed; otherwise Process(…, true) keeps it at 1 -
            /// digestTimer / digestTimerMax, from 0 right after eating to 1 when the digest timer
            /// runs out.
            /// </summary>
            [HideInInspector] public float process = -1;
            /// <summary>
            /// Seconds until a non-processing belly with contents expels leftovers through
            /// BellyGurgle(2); CheckTimeSet refills it.
            /// </summary>
            [HideInInspector] public float checkTimer = 8;
            /// <summary>
            /// Counts down in BellyCheck while processing; reaching zero starts the final gurgle
            /// and then Digestion.
            /// </summary>
            [HideInInspector] public float digestTimer;
            [HideInInspector] public float digestTimerMax;
            /// <summary>
            /// Counts down faster under struggles and crazy food; reaching zero starts
            /// BellyGurgle(1), the regurgitation attempt.
            /// </summary>
            [HideInInspector] public float gurgleTimer;
            /// <summary>
            /// Builds up while prey struggle and decays otherwise; above 8, 20 and 48 it speeds the
            /// gurgle timer, and BellyGurgle resets it.
            /// </summary>
            [HideInInspector] public float gurgleActiveTimer;
            [HideInInspector] public float reactTimer;
            [HideInInspector] public float soundTimer = 0;
            /// <summary>
            /// Counts down only while nothing is processing; at zero the character becomes hungry,
            /// and Digestion adds to it after each meal.
            /// </summary>
            [HideInInspector] public float hungerTimer = 0;
            [HideInInspector] public float hungerNoiseTimer;
            /// <summary>
            /// Fraction added to speed in SpeedCheck, capped at 0.24 by Digestion and reduced by
            /// 0.04 each energy timer period.
            /// </summary>
            [HideInInspector] public float energyGain;
            [HideInInspector] public float energyTimer = ENERGY_TIME;
            /// <summary>
            /// 0 until capacityCurrent passes the bulge threshold, then rises linearly to 1 at full
            /// capacity; it is the target weight for the Full blend shape.
            /// </summary>
            [HideInInspector] public float capacityBulgeAmount;
            [HideInInspector] public float digestEffectSpeed;
            [HideInInspector] public float digestEffectSize;
            [HideInInspector] public bool ingest;
            [HideInInspector] public bool hungry;
            [HideInInspector] public bool gurgle;
            [HideInInspector] public bool gurgleActive;
            [HideInInspector] public bool problemGreen;
            [HideInInspector] public bool problemCrazy;
            [HideInInspector] public bool digest;
            [HideInInspector] public bool regurgitate;
            /// <summary>
            /// True for a timed window opened by TimerDown(2); while it is false and a Ligeska
            /// already holds over 40 percent of capacity in prey, HasSpaceForPrey and Ingest switch
            /// to their special handling.
            /// </summary>
            [HideInInspector] public bool belly_B;
            [HideInInspector] public bool react;
            /// <summary>
            /// Set by Idle and Interact when the belly is being rubbed; AnimationStart consumes it
            /// each frame, so it must be set again every frame to keep the rub pose.
            /// </summary>
            [HideInInspector] public bool rub;
            [Tooltip("All the gameObjects trapped in this belly")]
            public List<GameObject> contains = new List<GameObject>();

            [HideInInspector]
            public int[][] struggles;
            /// <summary>
            /// True while any ingest, gurgle or digest coroutine runs; used across the class as a
            /// busy lock that blocks new eating, sight, alerts and struggles.
            /// </summary>
            public bool Action
            {
                get
                {
                    return ingest || gurgle || digest;
                }
            }
            public float CapacityPercentage
            {
                get
                {
                    return (float)capacityCurrent / capacity;
                }
            }
            public bool CanEat
            {
                get
                {
                    // Example: a hungerTimer of 70 allows eating, 80 does not, since the limit is
                    // 480 × 0.16 = 76.8.
                    return hungerTimer < FULL_TIME * 0.16f;
                }
            }
            /// <summary>
            /// Compares the prey's whole load (body, carried items and its own belly) with the room
            /// left. Example: capacity 2000, capacityCurrent 150, prey load 110 gives 260 ≤ 2000,
            /// so it fits. A Ligeska past 40 percent prey without belly_B compares only the prey's
            /// load, and a Tulpy already holding prey always fails.
            /// </summary>
            public bool HasSpaceForPrey(Person predator, Person prey)
            {
                int sum = prey.CapacityBodyCheck();
                if (predator.personName == PersonName.Ligeska && preyAmount > capacity * 0.4f && !belly_B)
                {

                }
                else if (predator.personName == PersonName.Tulpy && preyAmount > 0)
                {
                    // One over capacity, so the comparison below always fails.
                    sum = capacity + 1;
                }
                else
                {
                    sum += capacityCurrent;
                }
                return sum <= capacity;
            }
            public bool HasSpaceForItem(Item item)
            {
                return item.capacity + capacityCurrent <= capacity;
            }
            /// <summary>
            /// Recomputes digestTimerMax from the contents, rescales the running timer by the ratio
            /// of new to old maximum, then moves it 20 to 40 percent of the way back to the maximum
            /// depending on how much was just added. Example: max 56 with 30 left, then an item of
            /// 10 into capacity 2000 raises max to 60; the timer becomes 30 × 60/56 ≈ 32.1, then
            /// 32.1 + (60 − 32.1) × 0.2 ≈ 37.7 seconds.
            /// </summary>
            public void Process(int newFoodCapacity, bool update = false)
            {
                if (newFoodCapacity > 0)
                {
                    // Digest time grows with the contents: 20 percent of prey capacity capped at
                    // 64 plus 40 percent of item capacity capped at 32, on top of the 32-second
                    // minimum. Example: one prey of 100 and one item of 10 give 20 + 4 + 32 = 56
                    // seconds.
                    float CalculateProcessAmount()
                    {
                        float preyAmount = 0;
                        float foodAmount = 0;
                        for (int i = 0; i < contains.Count; i++)
                        {
                            if (contains[i].TryGetComponent(out Person person))
                            {
                                preyAmount += person.body.capacity;
                            }
                            else if (contains[i].TryGetComponent(out Item item))
                            {
                                foodAmount += item.capacity;
                            }
                        }
                        preyAmount *= DIGEST_PREY_MULTIPLIER;
                        foodAmount *= DIGEST_ITEM_MULTIPLIER;
                        if (preyAmount > 64)
                        {
                            preyAmount = 64;
                        }
                        if (foodAmount > 32)
                        {
                            foodAmount = 32;
                        }
                        return preyAmount + foodAmount + DIGESTION_TIME_MINIMUM;
                    }
                    // Stays -1 when no maximum was set, as after ProcessingComplete; the ratio
                    // below is then negative, and the running timer is normally zero there, so
                    // multiplying leaves it at zero.
                    float timerSetPrevious = -1;
                    if (digestTimerMax > 0)
                    {
                        timerSetPrevious = digestTimerMax;
                    }
                    digestTimerMax = CalculateProcessAmount();
                    float timerAmount = digestTimerMax / timerSetPrevious;
                    // Clamped so even tiny additions push the timer back at least 20 percent and
                    // large ones at most 40 percent.
                    float newFoodPercentage = Mathf.Clamp((float)newFoodCapacity / capacity, 0.2f, 0.4f);
                    if (timerAmount != -1)
                    {
                        digestTimer *= timerAmount;
                    }
                    digestTimer += (digestTimerMax - digestTimer) * newFoodPercentage;
                    if (digestTimer > digestTimerMax)
                    {
                        digestTimer = digestTimerMax;
                    }
                }
                if (update)
                {
                    // Example: max 56 with 14 seconds left gives (14/56 − 1) × −1 = 0.75.
                    process = (digestTimer / digestTimerMax - 1) * -1;
                }
            }
            /// <summary>
            /// Rebuilds every total from contains and then the bulge. Undigested prey add their
            /// full capacity to both capacityCurrent and preyAmount; digested ones add only their
            /// bone's capacity. Food items count toward problem and set the green and crazy flags
            /// by imageIndex, while books and paper add a share to foodAmount. Every call in this
            /// class passes the owner, whose Vibrate animator flag is cleared when no crazy food
            /// remains.
            /// </summary>
            public void CapacityCheck(Person predator = null)
            {
                capacityCurrent = 0;
                foodAmount = 0;
                preyAmount = 0;
                problem = 0;
                problemGreen = false;
                problemCrazy = false;

                for (int i = 0; i < contains.Count; i++)
                {
                    if (contains[i].TryGetComponent(out Person person))
                    {
                        if (!person.digested)
                        {
                            capacityCurrent += person.body.capacity;
                            preyAmount += person.body.capacity;
                        }
                        else
                        {
                            capacityCurrent += person.body.bone.capacity;
                        }
                    }
                    else if (contains[i].TryGetComponent(out Item item))
                    {
                        if (item.itemtype == Item.ItemType.Food)
                        {
                            foodAmount += item.capacity;
                            // Each food item adds 2; an imageIndex of 3 takes one back, so such
                            // food adds only 1. BellyCheck turns a positive problem into faster
                            // struggle build-up.
                            problem += 2;
                            if (item.imageIndex == 1)
                            {
                                problemGreen = true;
                            }
                            else if (item.imageIndex == 2)
                            {
                                problemCrazy = true;
                            }
                            else if (item.imageIndex == 3)
                            {
                                problem--;
                            }
                        }
                        else if (item.itemtype == Item.ItemType.Book)
                        {
                            foodAmount += Mathf.RoundToInt(item.capacity * 0.4f);
                        }
                        else if (item.itemtype == Item.ItemType.Paper)
                        {
                            foodAmount += 1;
                        }
                        capacityCurrent += item.capacity;
                    }
                }
                // Example: capacity 2000 and bulge share 0.04 give a threshold of 80;
                // capacityCurrent 1040 then gives (1040 − 80) / (2000 − 80) = 0.5.
                float a = capacity * capacityBulgePercentage;
                capacityBulgeAmount = Mathf.Clamp01((capacityCurrent - a) / (capacity - a));

                if (!problemCrazy)
                {
                    predator.animator.SetBool(predator.animator_Vibrate, false);
                }
                // Once nothing digestible is left, such as only bones or other item types, an
                // active process is reset, but not while Digestion itself is running.
                if (foodAmount <= 0 && preyAmount <= 0 && process != -1 && !digest)
                {
                    ProcessingComplete();
                }
            }
            /// <summary>
            /// 64 seconds plus or minus 80 percent, so between 12.8 and 115.2 seconds until the
            /// next regurgitation attempt.
            /// </summary>
            public float GurgleTimeSet()
            {
                float time = 64;
                float timeRange = time * 0.8f;
                time = Random.Range(time - timeRange, time + timeRange);
                return time;
            }
            /// <summary>
            /// Emptier bellies wait longer between leftover checks. Example: 500 of 2000 gives 32 −
            /// 8 = 24, randomised to 4.8–43.2 and then clamped to 8–43.2 seconds.
            /// </summary>
            public float CheckTimeSet()
            {
                float time = CHECK_TIME - CHECK_TIME * ((float)capacityCurrent / capacity);
                float timeRange = time * 0.8f;
                time = Random.Range(time - timeRange, time + timeRange);
                time = Mathf.Clamp(time, 8, 64);
                return time;
            }
            /// <summary>
            /// Rolls whether anything comes back up and picks what. The chance is half the fill
            /// percentage clamped to 16–40, plus 40 percent of itself with green food. Example:
            /// 1000 of 2000 gives 25, green gives 35; a roll of 0–100 at or below it succeeds. It
            /// returns a Person or an Item component, or null.
            /// </summary>
            public Component Regurgitate()
            {
                Component gameObject = null;
                int chance = Random.Range(0, 101);
                regurgitateChance = Mathf.RoundToInt(((float)capacityCurrent / (capacity * 2)) * 100);
                regurgitateChance = Mathf.Clamp(regurgitateChance, 16, 40);
                if (problemGreen)
                {
                    regurgitateChance += Mathf.RoundToInt(regurgitateChance * 0.4f);
                }
                if (regurgitateChance >= chance)
                {
                    int preyAmount = 0, foodAmount = 0;
                    List<Person> listPrey = new List<Person>();
                    List<Item> listFood = new List<Item>();
                    for (int i = 0; i < contains.Count; i++)
                    {
                        if (contains[i].TryGetComponent(out Person person))
                        {
                            if (!person.digested)
                            {
                                preyAmount += person.body.capacity;
                                listPrey.Add(person);
                            }
                        }
                        else if (contains[i].TryGetComponent(out Item item))
                        {
                            foodAmount += item.capacity;
                            // Food with imageIndex 2 never comes back up, though its capacity
                            // still counts toward foodAmount below.
                            if (item.itemtype != Item.ItemType.Food || item.imageIndex != 2)
                            {
                                listFood.Add(item);
                            }
                        }
                    }
                    bool removeFood = false;
                    if (listFood.Count > 0 && listPrey.Count > 0)
                    {
                        // With both kinds present, food is chosen with a percent chance equal to
                        // food capacity over prey capacity plus belly capacity, four times that
                        // with green food. Example: food 40, prey 100, capacity 2000 gives 2
                        // percent, or 8 percent with green.
                        int percentageFood = Mathf.RoundToInt(((float)foodAmount / (preyAmount + capacity)) * 100);
                        if (problemGreen)
                        {
                            percentageFood *= 4;
                        }
                        chance = Random.Range(0, 101);
                        if (percentageFood > chance)
                        {
                            removeFood = true;
                        }
                    }
                    else if (listPrey.Count > 0)
                    {
                        removeFood = false;
                    }
                    else if (listFood.Count > 0)
                    {
                        removeFood = true;
                    }
                    else
                    {
                        return gameObject;
                    }
                    if (!removeFood)
                    {
                        int i = Random.Range(0, listPrey.Count);
                        gameObject = listPrey[i];
                    }
                    else
                    {
                        int i = Random.Range(0, listFood.Count);
                        gameObject = listFood[i];
                    }
                }
                return gameObject;
            }

            /// <summary>
            /// Applies one digestion step to one object. Persons are marked digested and set Dead
            /// after a 1.6-second lock; books and paper leave contains and are deactivated; food
            /// whose first blend shape is still 0 is squashed to 40 percent capacity and mass and
            /// turned into type Null, so a later call leaves it alone. Callers iterating contains
            /// must go backwards because books and paper are removed.
            /// </summary>
            public void Digest(GameObject gameObject)
            {
                if (gameObject.TryGetComponent(out Person person))
                {
                    person.digested = true;
                    person.StateChange(State.Dead, 1.6f);
                }
                else if (gameObject.TryGetComponent(out Item item))
                {
                    if (item.itemtype == Item.ItemType.Book || item.itemtype == Item.ItemType.Paper)
                    {
                        contains.Remove(item.gameObject);
                        item.gameObject.SetActive(false);
                    }
                    else if (item.itemtype == Item.ItemType.Food)
                    {
                        SkinnedMeshRenderer meshRenderer = (SkinnedMeshRenderer)item.meshRenderer;
                        if (meshRenderer.GetBlendShapeWeight(0) == 0)
                        {
                            meshRenderer.SetBlendShapeWeight(0, 100);
                            item.capacity = Mathf.RoundToInt(item.capacity * 0.4f);
                            item.Mass *= 0.4f;
                            item.interactable = false;
                            item.itemtype = Item.ItemType.Null;
                        }
                    }
                }
            }
            /// <summary>
            /// Returns the belly to the not-processing state; contains is left as is, so leftovers
            /// are later expelled by the check timer path in BellyCheck.
            /// </summary>
            public void ProcessingComplete()
            {
                process = -1;
                problem = 0;
                problemCrazy = false;
                problemGreen = false;
                digestTimerMax = 0;
                digestTimer = 0;
                gurgleActiveTimer = 0;
                gurgleActive = false;
            }
        }
        public Transform headTransform;
        public Transform view;
        [Tooltip("Index starting from right to left")]
        public Transform[] handTransform = new Transform[2];
        public Transform[] uniform = new Transform[1];
        public int uniformIndex;
        public MagicaCloth2.MagicaCloth[] physics = new MagicaCloth2.MagicaCloth[0];
        /// <summary>
        /// Revealed when a digested person is expelled; CharacterStart sets its capacity to 16
        /// percent of the body's and scales it by capacity / 100, clamped 0.2–4. Example: an apex
        /// with capacity 180 gets a bone of 29 scaled to 1.8.
        /// </summary>
        [Tooltip("This gameobject should be a child of this gameobject")] public Item bone;
        public PredatorData predatorData;
        /// <summary>
        /// Number of bones, starting at headTransform and walking up its parents, over which
        /// LateUpdate spreads head pitch and yaw.
        /// </summary>
        [HideInInspector] public int headPartsConnected = 2;
        [Tooltip("The amount of space this character takes up")] public int capacity = 100;
        public Belly belly;
        [Tooltip("sound")] public float moveSoundMultiplier = 1;
        /// <summary>
        /// Example in Update: a rate of 0.5 makes a trapped AI struggle every 0.6–1.8 seconds, a
        /// rate of 1 every 0.6 seconds, and a rate of 0 never.
        /// </summary>
        [Tooltip("If eaten, how often to struggle"), Range(0, 1)] public float struggleRate = 0.5f;
        [Tooltip("When person of interest is out of line of sight how long will their location be known")] public float sightLingerMultiplier = 0.4f;
    }
    /// <summary>
    /// Follows the collider, so it shrinks while crouched, multiplied by Scale, the average of the
    /// local scale axes.
    /// </summary>
    public float HeightCurrent
    {
        get
        {
            return collider.height * Scale;
        }
    }
    public float RadiusCurrent
    {
        get
        {
            return collider.radius * Scale;
        }
    }
    float GrabDistance
    {
        get
        {
            // Example: height 1.8 and radius 0.3 at Scale 1 give a reach of 1.95, used for
            // grabbing, interacting and the ingest overlap.
            return HeightCurrent + RadiusCurrent / 2;
        }
    }
    /// <summary>
    /// The three velocity properties are refreshed each frame in AnimationStart from the change in
    /// position, not from the rigidbody or agent.
    /// </summary>
    public Vector3 VelocityVector3
    {
        get;
        private set;
    }
    public float Velocity
    {
        get;
        private set;
    }
    public float VelocityMovement
    {
        get;
        private set;
    }
    public Vector3 HeadPosition
    {
        // Takes the height from the head bone but the horizontal position from the root, so sight
        // rays start above the feet however the head sways.
        get
        {
            return new Vector3(transform.position.x, body.headTransform.position.y, transform.position.z);
        }
    }
    public Vector3 ViewPosition
    {
        get
        {
            return new Vector3(transform.position.x, body.view.position.y, transform.position.z);
        }
    }
    public Vector3 MidPosition
    {
        get
        {
            return new Vector3(transform.position.x, transform.position.y + HeightCurrent * 0.5f, transform.position.z);
        }
    }
    /// <summary>
    /// Last position at which GroundCheck reported ground; updated in AnimationStart.
    /// </summary>
    public Vector3 PositionGroundedLast
    {
        get;
        private set;
    }
    public float Scale
    {
        get;
        private set;
    }
    float EyeBlinkTimerSet
    {
        get
        {
            return Random.Range(0.8f, 8);
        }
    }
    public bool IsCrouchActive
    {
        get
        {
            return crouchActive;
        }
    }
    public bool IsRunning
    {
        get
        {
            return run.toggle;
        }
    }
    public bool HasItem
    {
        get
        {
            // Slot 2 is left out because it holds the AI's food target, not something in hand.
            return inventory[0] != null || inventory[1] != null;
        }
    }
    public bool vibarateActive
    {
        get
        {
            return animator.GetBool(animator_Vibrate);
        }
    }
    public bool PredatorApex
    {
        get
        {
            return predator && !prey;
        }
    }
    /// <summary>
    /// Multiplies the distance argument of every belly, burp and eating sound, so an apex carries
    /// 3.2 times as far.
    /// </summary>
    float SoundPredatorMultiplier
    {
        get
        {
            if (PredatorApex)
            {
                return 3.2f;
            }
            return 1;
        }
    }
    /// <summary>
    /// Animator parameter names are hashed once per instance so the per-frame animator calls pass
    /// integers instead of strings.
    /// </summary>
    readonly int animator_Idle = Animator.StringToHash("Idle");
    readonly int animator_IdleWait = Animator.StringToHash("IdleWait");
    readonly int animator_Speed = Animator.StringToHash("Speed");
    readonly int animator_SpeedMultiplier = Animator.StringToHash("SpeedMultiplier");
    readonly int animator_Crouch = Animator.StringToHash("Crouch");
    readonly int animator_CrouchForce = Animator.StringToHash("CrouchForce");
    readonly int animator_MovementZ = Animator.StringToHash("MovementZ");
    readonly int animator_MovementX = Animator.StringToHash("MovementX");
    readonly int animator_Eat = Animator.StringToHash("Eat");
    readonly int animator_Fullness = Animator.StringToHash("Fullness");
    readonly int animator_BellyAction = Animator.StringToHash("BellyAction");
    readonly int animator_Regurgitate = Animator.StringToHash("Regurgitate");
    readonly int animator_StruggleTop = Animator.StringToHash("StruggleTop");
    readonly int animator_StruggleBottom = Animator.StringToHash("StruggleBottom");
    readonly int animator_Vibrate = Animator.StringToHash("Vibrate");
    readonly int animator_FoundYouAsPred = Animator.StringToHash("FoundYou");
    readonly int animator_Point = Animator.StringToHash("Point");
    readonly int animator_EffectTrigger = Animator.StringToHash("EffectTrigger");
    readonly int animator_Effect = Animator.StringToHash("Effect");
    readonly int animator_Next = Animator.StringToHash("Next");
    readonly int animator_ItemHeld = Animator.StringToHash("ItemHeld");
    public bool prey = true;
    /// <summary>
    /// Integer overload, so 0, 1 or 2 extra forced picks of pathOther patrol paths.
    /// </summary>
    int PathOtherAmountSet
    {
        get
        {
            return Random.Range(0, 3);
        }
    }
    /// <summary>
    /// Remaining forced picks of pathOther paths; Patrol decrements it on each path choice.
    /// </summary>
    int pathOtherCount;
    /// <summary>
    /// Seconds during which Alert is ignored after an alert ends; Update counts it down and clears
    /// the alert timers at zero.
    /// </summary>
    float AlertTimerResistSet
    {
        get
        {
            return Random.Range(2f, 16f);
        }
    }
    public Speed speed = new Speed(true);
    [System.Serializable]
    public struct Speed
    {
        /// <summary>
        /// Applied by SpeedCheck when the player moves backwards at least 0.4 on the forward axis.
        /// </summary>
        public const float BACKMULTIPLIER = 0.8f;
        [Tooltip("The default speed")]
        public float @base;
        public float runMultiplier;
        public float crouchMultiplier;
        public float turnMultiplier;
        /// <summary>
        /// Recomputed every SpeedCheck as base × state multiplier, adjusted by belly fullness,
        /// hunger and energy, and never below 1.
        /// </summary>
        [HideInInspector] public float value;
        public Speed(bool condition = true)
        {
            @base = 3;
            value = @base;
            runMultiplier = 1.8f;
            crouchMultiplier = 0.6f;
            turnMultiplier = 1;
        }
    }

    #region BlendShapes
    /// <summary>
    /// Each array holds the blend shape index on the body mesh and the uniform mesh, -1 where a
    /// mesh lacks that shape; BlendShapeLerpCoroutine ignores a shape entirely when the body entry
    /// is -1.
    /// </summary>
    int[] blendShape_EyesClosed = new int[] { -1, -1 };
    int[] blendShape_Talk = new int[] { -1, -1 };
    int[] blendShape_Pleased = new int[] { -1, -1 };
    int[] blendShape_Unpleased = new int[] { -1, -1 };
    int[] blendShape_Amused = new int[] { -1, -1 };
    int[] blendShape_Suprised = new int[] { -1, -1 };
    int[] blendShape_TongueUp = new int[] { -1, -1 };
    int[] blendShape_TongueOut = new int[] { -1, -1 };
    int[] blendShape_Burp = new int[] { -1, -1 };
    int[] blendShape_MouthOpen = new int[] { -1, -1 };
    int[] blendShape_MouthFull = new int[] { -1, -1 };
    int[] blendShape_Bulge = new int[] { -1, -1 };
    int[] blendShape_BulgeLower = new int[] { -1, -1 };
    int[] blendShape_Full = new int[] { -1, -1 };
    int[] blendShape_Imprint = new int[] { -1, -1 };
    int[] blendShape_StruggleUp = new int[] { -1, -1 };
    int[] blendShape_StruggleDown = new int[] { -1, -1 };
    int[] blendShape_StruggleRight = new int[] { -1, -1 };
    int[] blendShape_StruggleLeft = new int[] { -1, -1 };
    int[] blendShape_StruggleBack = new int[] { -1, -1 };
    int[] blendShape_BumpUp = new int[] { -1, -1 };
    int[] blendShape_BumpDown = new int[] { -1, -1 };
    int[] blendShape_BumpRight = new int[] { -1, -1 };
    int[] blendShape_BumpLeft = new int[] { -1, -1 };
    int[] blendShape_ImprintsDigestion = new int[] { -1, -1 };
    int[] blendShape_ImprintsDigestionMore = new int[] { -1, -1 };
    int[] blendShape_Full_2 = new int[] { -1, -1 };
    int[] blendShape_Good_Fat = new int[] { -1, -1 };
    int[] blendShape_Fat = new int[] { -1, -1 };
    int[] blendShape_ThighsSqueezed = new int[] { -1, -1 };
    int[] blendShape_OtherSqueezed = new int[] { -1, -1 };
    #endregion
    [System.Serializable]
    public class Audios
    {
        public AudioClip[] footsteps;
        public AudioClip[] otherSteps;
        public AudioClip[] preyFound;
        public AudioClip[] bellyHungers;
        public AudioClip[] bellyGurgles;
        public AudioClip[] bellyProcesses;
        public AudioClip[] bellyDigest;
        public AudioClip[] struggles;
        public AudioClip[] eats;
        public AudioClip[] burps;
        public AudioClip[] vomits;
        public AudioClip[] reactions;
        public AudioClip[] point;
    }

    /// <summary>
    /// Each enable runs the full initial setup, including the apex scaling and the scene list
    /// registration.
    /// </summary>
    private void OnEnable()
    {
        CharacterStart(true);
    }
    /// <summary>
    /// With initial true it sizes, caches and registers the character; with or without it, it then
    /// resets the control mode for player or AI and returns to Idle.
    /// </summary>
    public void CharacterStart(bool initial = false)
    {
        if (initial)
        {
            if (PredatorApex)
            {
                // Example: local scale 1 with predatorData.scale 0.4 becomes 1.4 on each axis;
                // capacity 100 × 1.8 = 180, belly 20 × 100 = 2000, base speed 3 − 0.2 = 2.8 and
                // run multiplier 1.8 + 0.8 = 2.6.
                transform.localScale = new Vector3(transform.localScale.x + body.predatorData.scale, transform.localScale.y + body.predatorData.scale, transform.localScale.z + body.predatorData.scale);
                body.capacity = Mathf.RoundToInt(body.capacity * body.predatorData.capacityMultiplier);
                body.belly.capacity = Mathf.RoundToInt(body.belly.capacity * body.predatorData.capacityBellyMultiplier);
                speed.@base += body.predatorData.speedAdd;
                speed.runMultiplier += body.predatorData.speedRunAdd;
                predator = true;
                prey = false;
            }
            // Scale must be set after the apex growth above because HeightCurrent, RadiusCurrent
            // and the mass below depend on it.
            Scale = (transform.localScale.x + transform.localScale.y + transform.localScale.z) / 3;
            inventorySelection = 0;
            collider = GetComponent<CapsuleCollider>();
            rigidbody = GetComponent<Rigidbody>();
            animator = GetComponent<Animator>();
            meshRenderer[0] = transform.GetChild(0).GetComponent<SkinnedMeshRenderer>();
            audioSource[0] = GetComponent<AudioSource>();
            audioSource[1] = body.headTransform.GetComponent<AudioSource>();
            navMeshAgent = GetComponent<NavMeshAgent>();
            navMeshObstacle = GetComponent<NavMeshObstacle>();
            // A sphere collider on the body mesh is kept as a second collider so PickUp can toggle
            // it with the belly one.
            if (meshRenderer[0].transform.TryGetComponent<SphereCollider>(out var sphereCollider))
            {
                colliderOther = new SphereCollider[2];
                colliderOther[1] = sphereCollider;
            }
            if (body.belly.transform)
            {
                audioSource[2] = body.belly.transform.GetComponent<AudioSource>();
                colliderOther[0] = body.belly.transform.GetComponent<SphereCollider>();
                body.belly.physics = body.belly.transform.GetComponent<MagicaCloth2.MagicaCloth>();
                body.belly.physics.enabled = false;
                body.belly.digestEffect = body.belly.transform.GetComponentInChildren<ParticleSystem>();
                // The particle system's start size and speed become the empty-belly values; a
                // maximum left at 0 in the Inspector falls back to them, so the effect stays
                // constant.
                body.belly.digestEffectSize = body.belly.digestEffect.main.startSize.constant;
                body.belly.digestEffectSpeed = body.belly.digestEffect.main.startSpeed.constant;
                if (body.belly.digestEffectSizeMax == 0)
                {
                    body.belly.digestEffectSizeMax = body.belly.digestEffectSize;
                }
                if (body.belly.digestEffectSpeedMax == 0)
                {
                    body.belly.digestEffectSpeedMax = body.belly.digestEffectSpeed;
                }
                // The player starts 512 seconds from hunger and AI characters somewhere in
                // 272–752; in hard mode an apex starts hungry after 8 seconds.
                body.belly.hungerTimer = 512;
                if (!player)
                {
                    body.belly.hungerTimer += Random.Range(-240, 241);
                }
                if (GameManager.hard && PredatorApex)
                {
                    body.belly.hungerTimer = 8;
                }
            }
            // The generic Person uses the uniform mesh only to add an "F" blend shape when
            // uniformIndex is non-zero, sets the object name accordingly and is always made prey.
            if (this.personName == PersonName.Person)
            {
                if (body.uniform[0] != null)
                {
                    meshRenderer[1] = body.uniform[0].GetComponent<SkinnedMeshRenderer>();
                }
                if (body.uniformIndex != 0)
                {
                    for (int i = 0; i < meshRenderer.Length; i++)
                    {
                        if (meshRenderer[i] != null)
                        {
                            meshRenderer[i].SetBlendShapeWeight(meshRenderer[i].sharedMesh.GetBlendShapeIndex("F"), 100);
                        }
                    }
                    this.name = "Gal";
                }
                else
                {
                    this.name = "Guy";
                }
                predator = false;
                prey = true;
            }
            else
            {
                if (body.uniform.Length > 0)
                {
                    // An out-of-range index falls back to 0; only the chosen uniform stays active
                    // and its mesh becomes meshRenderer slot 1.
                    if (body.uniformIndex >= body.uniform.Length)
                    {
                        body.uniformIndex = 0;
                    }
                    meshRenderer[1] = body.uniform[body.uniformIndex].GetComponent<SkinnedMeshRenderer>();
                    for (int i = 0; i < body.uniform.Length; i++)
                    {
                        bool set = i == body.uniformIndex ? true : false;
                        body.uniform[i].gameObject.SetActive(set);
                    }
                    // Uniform 0 sets the body's Thighs_Squeezed shape to full if the mesh has it.
                    if (body.uniformIndex == 0)
                    {
                        int index = meshRenderer[0].sharedMesh.GetBlendShapeIndex("Thighs_Squeezed");
                        if (index != -1)
                        {
                            meshRenderer[0].SetBlendShapeWeight(index, 100);
                        }
                    }
                }
            }

            // Done once per initial call, so heavier scaled characters push harder in physics.
            rigidbody.mass *= Scale;
            height[0] = collider.height;
            height[1] = collider.height * 0.6f;
            heightCenter[0] = new Vector3(collider.center.x, collider.height * 0.5f, collider.center.z);
            heightCenter[1] = new Vector3(collider.center.x, height[1] * 0.5f, collider.center.z);
            // Tulpy crouches to a fixed 0.48 instead of 60 percent of standing height.
            if (personName == PersonName.Tulpy)
            {
                height[1] = 0.48f;
                heightCenter[1] = new Vector3(heightCenter[1].x, height[1] * 0.5f, heightCenter[1].z);
            }
            // Agent and obstacle take the standing collider size; Crouch later changes only the
            // obstacle's height and centre.
            navMeshAgent.height = collider.height;
            navMeshAgent.radius = collider.radius;
            navMeshObstacle.shape = NavMeshObstacleShape.Capsule;
            navMeshObstacle.height = navMeshAgent.height;
            navMeshObstacle.radius = navMeshAgent.radius;
            navMeshObstacle.center = collider.center;
            if (body.bone != null)
            {
                body.bone.capacity = Mathf.RoundToInt(body.capacity * 0.16f);
                float scale = body.capacity / 100.0f;
                scale = Mathf.Clamp(scale, 0.2f, 4);
                body.bone.transform.localScale = new Vector3(scale, scale, scale);
            }
            // Resets the head bone count used by LateUpdate on every initial setup.
            body.headPartsConnected = 2;
            idleChanceTimer = IdleChanceTimerSet;
            GetBlendShapes();
            GetBlendShapes(1);

            // Low quality turns off every cloth simulation on the body; the belly's own cloth is
            // enabled only during Digestion when quality is above 0.
            if (GameManager.quality < 1)
            {
                for (int i = 0; i < body.physics.Length; i++)
                {
                    body.physics[i].enabled = false;
                }
            }

            // A character that is both prey and predator is registered only as prey, so apex sight
            // scans include it.
            if (prey)
            {
                tag = "Prey";
                GameManager.instance.sceneData.preys.Add(this);
            }
            else if (predator)
            {
                tag = "Predator";
                GameManager.instance.sceneData.predators.Add(this);
            }
        }
        // Without the initial setup there is no collider cached, so a non-initial call on an unset
        // character does nothing.
        if (collider == null)
        {
            return;
        }

        // The short idle gives every character a start delay; Inputs and Idle count it down under
        // controlsDisable.
        idleTimer = 1;
        if (player)
        {
            navMeshAgent.enabled = false;
            navMeshObstacle.enabled = true;
            rigidbody.isKinematic = false;
            rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
            rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
            // Seeds the accumulated yaw from the current facing so the player does not snap to
            // zero.
            inputRotate.x = transform.eulerAngles.y;
            GameManager.instance.personUserInterface = this;
        }
        else
        {
            navMeshAgent.enabled = true;
            navMeshObstacle.enabled = false;
            rigidbody.interpolation = RigidbodyInterpolation.None;
            rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
            rigidbody.isKinematic = true;
            // AI characters wait 4–8 seconds before acting, an apex 32 more, and ignore alerts for
            // another 32 beyond that.
            idleTimer += Random.Range(3f, 7f);
            if (PredatorApex)
            {
                idleTimer += PATROLDESTINATIONTIMER;
            }
            alertResistTimer = idleTimer + PATROLDESTINATIONTIMER;
        }
        StateChange();
        GameManager.instance.InventoryUpdateUI(this);
        GameManager.instance.ChangeUI(this);
    }
    /// <summary>
    /// Player-only input reading; it fills inputMove, inputRotate and the InputsExtra edges that
    /// Update, SpeedCheck, Crouch and Interact read afterwards.
    /// </summary>
    void Inputs()
    {
        #region Inputs
        // The menu edge is read before the lock check so pausing works even while controls are
        // locked.
        menu.SetValue(Input.GetAxisRaw("Menu"));
        if (menu.pressed)
        {
            GameManager.instance.Pause();
        }
        // On the first locked frame StateChange clears movement and presses; the timer then runs
        // down and controls unlock once it reaches zero.
        if (idleTimer > 0 || controlsDisable)
        {
            idleTimer -= Time.deltaTime;
            if (!controlsDisable)
            {
                controlsDisable = true;
                StateChange();
            }
            if (idleTimer <= 0)
            {
                controlsDisable = false;
            }
        }
        // Returning here leaves the previous frame's axes and edges untouched, which StateChange
        // has already cleared when the lock began.
        if (GameManager.instance.pause || controlsDisable)
        {
            return;
        }
        // Keyboard axes and the on-screen joystick are added, then normalized, so any non-zero
        // input has length 1 and diagonals are no faster.
        inputMove.x = Input.GetAxis("MoveX") + GameManager.joystick[0].Horizontal;
        inputMove.y = Input.GetAxis("MoveZ") + GameManager.joystick[0].Vertical;
        inputMove = inputMove.normalized;

        // Yaw and pitch accumulate in degrees scaled by sensitivity and frame time; Update clamps
        // pitch and turns yaw into the body rotation.
        inputRotate.x += (Input.GetAxis("Mouse X") + GameManager.joystick[1].Horizontal) * GameManager.sensitivityLook * Time.deltaTime;
        inputRotate.y += (-Input.GetAxis("Mouse Y") + GameManager.joystick[1].Vertical) * GameManager.sensitivityLook * Time.deltaTime;

        if (inputRotate.x > 360)
        {
            inputRotate.x -= 360;
        }
        else if (inputRotate.x < -360)
        {
            inputRotate.x -= -360;
        }
        // Touch buttons arrive through inputActions, slot 0 crouch, 1 run and 2 interact, and are
        // added to the key axes.
        crouch.SetValue(Input.GetAxisRaw("Crouch") + GameManager.instance.inputActions[0]);
        interact.SetValue(Input.GetAxisRaw("Interact") + GameManager.instance.inputActions[2]);
        toggle.SetValue(Input.GetAxisRaw("Toggle"));
        run.SetValue(Input.GetAxisRaw("Run") + GameManager.instance.inputActions[1]);
        // Running needs forward input of at least 0.4; slowing or turning away cancels the toggle.
        if (run.toggle && inputMove.y < 0.4f)
        {
            run.toggle = false;
        }
        GameManager.instance.TouchButtonExtrasUI(this, -1);
        #endregion
    }
    /// <summary>
    /// Toggle crouch with two guards: a belly bulged to capacityBulgeMaxForCrouch cancels the
    /// toggle outright, and entering the crouch needs the Full weight under 40. Standing back up
    /// waits until a sphere cast upward (layer mask 9) finds nothing within the standing height.
    /// </summary>
    void Crouch()
    {
        if (crouch.toggle)
        {
            if (body.belly.transform != null && meshRenderer[0].GetBlendShapeWeight(blendShape_Full[0]) * 0.01f >= body.belly.capacityBulgeMaxForCrouch)
            {
                crouch.toggle = false;
            }
            else if (!crouchActive && (body.belly.transform == null || meshRenderer[0].GetBlendShapeWeight(blendShape_Full[0]) < 40))
            {
                // Only the collider and obstacle change; the camera and animator follow through
                // crouchActive.
                collider.height = height[1];
                collider.center = heightCenter[1];
                navMeshObstacle.height = collider.height;
                navMeshObstacle.center = collider.center;
                crouchActive = true;
            }
        }
        else
        {
            if (crouchActive && !Physics.SphereCast(transform.position + Vector3.up * RadiusCurrent, RadiusCurrent, Vector3.up, out RaycastHit hit, height[0] - RadiusCurrent, 9))
            {
                crouchActive = false;
                collider.height = height[0];
                collider.center = heightCenter[0];
                navMeshObstacle.height = collider.height;
                navMeshObstacle.center = collider.center;
            }
        }
    }
    /// <summary>
    /// Switches state and cleans up around it. forceIdle above 0 locks the character for that many
    /// seconds and stops the agent, below 0 releases the lock at once, and 0 leaves the lock as it
    /// is. An apex dying tells the scene data to recheck predators.
    /// </summary>
    void StateChange(State state = State.Idle, float forceIdle = 0)
    {
        inputRotate.y = 0;
        inputRotateLerpAI = Vector2.zero;
        inputMove = Vector2.zero;
        movement = Vector3.zero;
        this.state = state;
        if (forceIdle > 0)
        {
            controlsDisable = true;
            idleTimer = forceIdle;
            if (navMeshAgent.enabled)
            {
                patrolPathsDestination.Clear();
                navMeshAgent.isStopped = true;
                navMeshAgent.speed = 0;
            }
        }
        else if (forceIdle < 0)
        {
            controlsDisable = false;
            idleTimer = 0;
        }
        if (PredatorApex && this.state == State.Dead)
        {
            GameManager.instance.sceneData.CheckPredatorStatus();
        }
        if (body.belly.transform)
        {
            body.belly.rub = false;
        }
        // The player loses pending interact, run and toggle edges; while trapped, yaw becomes an
        // orbit angle around the predator, so it starts at 0.
        if (player)
        {
            interact.SetFalse();
            run.SetFalse();
            toggle.SetFalse();
            if (this.state == State.Trapped)
            {
                inputRotate.x = 0;
            }
            GameManager.instance.ChangeUI(this);
        }
        else
        {
            inputRotate.x = 0;
            // Leaving an alert for any state other than Patrol ends it and starts a resistance
            // period; Patrol's own reach handling sets alertTimer to exactly 0.1 so this branch
            // fires.
            if (alertTimer >= 0.1f && state != State.Patrol)
            {
                alertTimer = -1;
                alertResistTimer = AlertTimerResistSet;
            }
            if (this.state == State.Idle)
            {
                navMeshAgent.enabled = true;
                navMeshAgent.isStopped = true;
                positionTargetLast = Vector3.zero;
            }
            else if (this.state == State.Patrol)
            {
                navMeshAgent.enabled = true;
                navMeshAgent.isStopped = false;
                // An empty path list gets a starting path from PatrolPath.FindClosest, and the
                // force timer at 0 makes Patrol pick the next destination on its first frame.
                if (patrolPathsDestination.Count == 0)
                {
                    PatrolPath.FindClosest(this);
                    patrolForceScanTimer = 0;
                }
                idleTimer = 0;
            }
            else if (this.state == State.Chase)
            {
                navMeshAgent.enabled = true;
                navMeshAgent.isStopped = false;
                patrolPathsDestination.Clear();
                positionTargetLast = Vector3.zero;
                idleTimer = 0;
            }
            else if (this.state == State.Trapped)
            {
                navMeshAgent.enabled = false;
                patrolPathsDestination.Clear();
                positionTargetLast = Vector3.zero;
            }
            else if (this.state == State.Dead)
            {
                navMeshAgent.enabled = false;
            }
            // Clears any destination left from the previous state once the agent is enabled.
            if (navMeshAgent.enabled)
            {
                navMeshAgent.ResetPath();
            }
        }
    }
    /// <summary>
    /// While idleTimer runs, and not panicking, or while locked, the AI stands still and may look,
    /// rub its belly or eat a held item; a found prey starts a chase at once. When the lock lapses
    /// it is released, and when neither applies it switches to Patrol.
    /// </summary>
    void Idle()
    {
        if ((idleTimer > 0 && !panic) || controlsDisable)
        {
            idleTimer -= Time.deltaTime;
            if (!controlsDisable && !inEffect)
            {
                if (personData.PreyFound)
                {
                    StateChange(State.Chase);
                    return;
                }
                SightCheck();
                if (body.belly.transform != null)
                {
                    if (inventory[1] != null && body.belly.hungerTimer < 64)
                    {
                        // Eats food carried in hand slot 1 when hunger is under 64 seconds away.
                        IngestCoroutine(true);
                    }
                    else if (body.belly.process != -1 && body.belly.capacityBulgeAmount > 0.32f && body.belly.gurgleActive && !body.belly.problemCrazy)
                    {
                        // Any head turn is reset through StateChange so the rub plays facing
                        // forward.
                        if (inputRotate != Vector2.zero)
                        {
                            StateChange();
                        }
                        body.belly.rub = true;
                    }
                    else
                    {
                        body.belly.rub = false;
                    }
                }
                // Head movement waits while the belly action animation plays.
                if (animator.GetFloat(animator_BellyAction) == 0)
                {
                    Look();
                }
            }
            else if (idleTimer <= 0)
            {
                controlsDisable = false;
                idleTimer = 0;
            }
        }
        else
        {
            controlsDisable = false;
            StateChange(State.Patrol);
        }
    }
    /// <summary>
    /// Three patrol modes in priority: following an alert toward positionTargetLast, prey wandering
    /// between stored positions, and predators walking the patrol path graph. Panicking overrides
    /// all three with the flee movement.
    /// </summary>
    void Patrol()
    {
        // Flee movement toward the point Panic chose. Reaching it zeroes panicTimer; once
        // panicTimer runs out the panic ends and a 4-second idle is set, which next frame turns
        // Patrol into Idle.
        void AlteredMovement()
        {
            if (navMeshAgent.destination != positionDestination)
            {
                navMeshAgent.SetDestination(positionDestination);
            }
            if (Vector3.Distance(transform.position, positionDestination) < RadiusCurrent)
            {
                panicTimer = 0;
                panic = false;
                idleTimer = 4;
            }
            if (panicTimer > 0)
            {
                panicTimer -= Time.deltaTime;
                panic = true;
                return;
            }
            panic = false;
            idleTimer = 4;
        }
        if (personData.PreyFound)
        {
            StateChange(State.Chase);
            return;
        }
        // An idle chance that set idleTimer, or a lock, sends Patrol back to Idle.
        if (idleTimer > 0 || controlsDisable)
        {
            StateChange();
            return;
        }
        // SpeedCheck runs first so the speed adjustments later in this method apply on top of it.
        SpeedCheck();
        SightCheck();
        if (panic)
        {
            AlteredMovement();
            return;
        }
        if (alertTimer > 0 && positionTargetLast != Vector3.zero)
        {
            // While going for a food item, the target follows the item in case something moves it.
            if (inventory[2] != null)
            {
                positionTargetLast = inventory[2].transform.position;
            }
            else if (Vector3.Distance(transform.position, positionTargetLast) < 4)
            {
                // Within 4 units the reach timer builds, so an unreachable point ends the alert
                // after 5 seconds.
                alertReachTimer += Time.deltaTime;
            }
            else
            {
                alertReachTimer = 0;
            }
            navMeshAgent.SetDestination(positionTargetLast);
            Look(1);
            if (Vector3.Distance(transform.position, positionTargetLast) < RadiusCurrent || alertReachTimer >= 5 || (inventory[2] != null && !inventory[2].interactable))
            {
                if (inventory[2] != null)
                {
                    if (inventory[2].interactable)
                    {
                        // The item goes into hand slot 1 and grabbing is blocked for 3 seconds, so
                        // Idle's hungry check eats it instead of grabbing someone.
                        inventory[2].Pickup(this, 1);
                        inventory[1] = inventory[2];
                        StartCoroutine(TimerDown(1, 3));
                    }
                    inventory[2] = null;
                }
                // Exactly 0.1 makes the StateChange below end the alert and start resistance.
                alertTimer = 0.1f;
                alertReachTimer = 0;
                positionTargetLast = Vector3.zero;
                idleTimer = 1;
                StateChange();
            }
        }
        else if (prey)
        {
            Look();
            if (Vector3.Distance(transform.position, positionDestination) < RadiusCurrent * 2 || patrolScanTimer <= 0)
            {
                // A new random stored position is chosen on arrival within two radii or after 90
                // seconds.
                positionDestination = GameManager.instance.sceneData.positionsStored[Random.Range(0, GameManager.instance.sceneData.positionsStored.Count)];
                patrolScanTimer = 90;
            }
            // Prey walk at 80 percent of the speed SpeedCheck just set.
            navMeshAgent.speed *= 0.8f;
            if (navMeshAgent.destination != positionDestination)
            {
                navMeshAgent.SetDestination(positionDestination);
            }
            if (idleChanceTimer > 0)
            {
                idleChanceTimer -= Time.deltaTime;
            }
            else
            {
                // When the idle-chance timer runs out there is a 1-in-2 chance to idle for 1–9
                // whole seconds; the timer refills at 30 percent of 8–32, so 2.4–9.6 seconds.
                bool hasIdle = Random.Range(0, 2) == 0;
                idleChanceTimer = IdleChanceTimerSet * 0.3f;
                if (hasIdle)
                {
                    idleTimer = Random.Range(1, 10);
                }
            }
            if (patrolScanTimer > 0)
            {
                patrolScanTimer -= Time.deltaTime;
                return;
            }
        }
        //Predator Patrol
        else
        {
            // A new destination is chosen on arrival or when the 32-second force timer lapses;
            // otherwise arrival is checked every 0.1 seconds of the scan timer.
            if (patrolScanTimer <= 0 || patrolForceScanTimer <= 0)
            {
                patrolScanTimer = 0.1f;
                if (Vector3.Distance(transform.position, positionDestination) < RadiusCurrent || patrolForceScanTimer <= 0)
                {
                    bool pathOther = false;
                    if (pathOtherCount == 0)
                    {
                        // With no forced picks left there is a 1-in-4 chance of heading for a
                        // pathOther path.
                        int chanceToMove = Random.Range(0, 4);
                        pathOther = chanceToMove <= 0;
                    }
                    List<PatrolPath> patrolPaths = new List<PatrolPath>();
                    List<PatrolPath> patrolPathsOther = new List<PatrolPath>();
                    for (int i = 0; i < patrolPathsDestination[0].pathsLinked.Length; i++)
                    {
                        PatrolPath path = patrolPathsDestination[0].pathsLinked[i];
                        // Candidates are the current path's links outside locked rooms and not
                        // already in the path list, split into pathOther and ordinary paths.
                        if (!GameManager.instance.sceneData.roomsLocked[path.room].locked && !patrolPathsDestination.Contains(path))
                        {
                            if (!path.pathOther)
                            {
                                patrolPaths.Add(path);
                            }
                            else
                            {
                                patrolPathsOther.Add(path);
                            }
                        }
                    }
                    int index = -1;
                    // Forced picks use pathOther paths while any are linked; a lucky roll starts a
                    // new run of 0–2 forced picks. Without a matching candidate it falls back to
                    // ordinary paths.
                    if (pathOtherCount > 0)
                    {
                        pathOther = true;
                        if (patrolPathsOther.Count > 0)
                        {
                            index = Random.Range(0, patrolPathsOther.Count);
                        }
                        --pathOtherCount;
                    }
                    else if (pathOther)
                    {
                        if (patrolPathsOther.Count > 0)
                        {
                            index = Random.Range(0, patrolPathsOther.Count);
                            pathOtherCount = PathOtherAmountSet;
                        }
                        else
                        {
                            pathOther = false;
                        }
                    }
                    if (!pathOther && patrolPaths.Count > 0)
                    {
                        index = Random.Range(0, patrolPaths.Count);
                    }

                    PatrolPath patrolPath;
                    if (index != -1)
                    {
                        if (!pathOther)
                        {
                            patrolPath = patrolPaths[index];
                        }
                        else
                        {
                            patrolPath = patrolPathsOther[index];
                        }
                    }
                    else
                    {
                        // A dead end with no candidate sends the predator to a random path already
                        // in its list.
                        index = Random.Range(0, patrolPathsDestination.Count);
                        patrolPath = patrolPathsDestination[index];
                    }

                    // PatrolPath supplies a random point on the chosen path, and InsertCheck is
                    // given the path with index 0, the slot read above as the current path.
                    positionDestination = PatrolPath.PathPositionRandom(patrolPath);
                    PatrolPath.InsertCheck(0, patrolPath, this);
                    navMeshAgent.SetDestination(positionDestination);
                    patrolForceScanTimer = PATROLDESTINATIONTIMER;
                }
            }
            else
            {
                patrolScanTimer -= Time.deltaTime;
                patrolForceScanTimer -= Time.deltaTime;
                if (navMeshAgent.destination != positionDestination)
                {
                    navMeshAgent.SetDestination(positionDestination);
                }
                Look();

                if (idleChanceTimer > 0)
                {
                    idleChanceTimer -= Time.deltaTime;
                }
                else
                {
                    // Predators idle less often than prey: a 1-in-5 chance per 8–32-second period,
                    // for 1–16 whole seconds.
                    bool hasIdle = Random.Range(0, 5) == 0;
                    idleChanceTimer = IdleChanceTimerSet;
                    if (hasIdle)
                    {
                        idleTimer = Random.Range(1, 17);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Integer overload, so 8–32 whole seconds.
    /// </summary>
    float IdleChanceTimerSet
    {
        get
        {
            return Random.Range(8, 33);
        }
    }
    /// <summary>
    /// Follows a Prey target while it stays in sight, grabs it within reach, and otherwise goes to
    /// its last known position until that is reached or the alert lapses. Non-apex chasers give up
    /// after 16 seconds of relation time.
    /// </summary>
    void Chase()
    {
        void StopChase()
        {
            // Dropping the target through SetPerson also removes this chaser from the prey's
            // spottedBy count.
            alertTimer = 0; personData.SetPerson(null); idleTimer = Random.Range(1f, 3f); positionTargetLast = Vector3.zero;
        }
        if (idleTimer > 0 || controlsDisable)
        {
            StateChange();
            return;
        }
        if (!personData.PreyFound || panic)
        {
            StateChange(State.Patrol);
            return;
        }
        SpeedCheck();
        Look(1);
        SightCheck();
        if (!PredatorApex)
        {
            if (personData.relationTime > 16)
            {
                StopChase();
                return;
            }
        }
        Vector3 direction = personData.person.HeadPosition - HeadPosition;
        // A ray on layer mask 73 that first meets the target itself refills the sight memory;
        // walls or others in between let it run out.
        if (Physics.Raycast(HeadPosition, direction, out RaycastHit hit, 100, 73))
        {
            if (hit.transform.gameObject == personData.person.gameObject)
            {
                personData.sight = body.sightLingerMultiplier;
            }
        }
        if (personData.sight > 0)
        {
            personData.sight -= Time.deltaTime;
            navMeshAgent.SetDestination(personData.person.transform.position);
            alertTimer = 0;
            // grabTimer must be exactly 0, so a failed or recent grab waits out its 1-second
            // cooldown.
            if (Vector3.Distance(personData.person.transform.position, transform.position) < GrabDistance && grabTimer == 0)
            {
                IngestCoroutine();
            }
            else if (personData.sight <= 0 || !personData.person.IsActiveInPlay)
            {
                personData.sight = 0;
                positionTargetLast = personData.person.transform.position;
                alertTimer = 16;
            }
        }
        else if (positionTargetLast != Vector3.zero)
        {
            navMeshAgent.SetDestination(positionTargetLast);
            if (Vector3.Distance(transform.position, positionTargetLast) < 1 || alertTimer <= 0)
            {
                StopChase();
            }
        }
    }

    /// <summary>
    /// Reacts to a heard person, apex AI only. Close, recently unseen prey are targeted directly; a
    /// chase that lost sight gets a quarter of the sight memory back; otherwise a free alert starts
    /// a 32-second Patrol toward the sound, and an alert on the same person updates the location.
    /// alertTimer at -1 after a timeout accepts neither.
    /// </summary>
    public void Alert(Person personHeard, Transform soundLocation = null)
    {
        if (player || !PredatorApex || !IsActiveInPlay || body.belly.Action || controlsDisable || alertResistTimer > 0 || panic || animator.GetBool(animator_Vibrate))
        {
            return;
        }
        else if (!personHeard.player)
        {
            if (personHeard.player || !body.belly.hungry)
            {
                return;
            }
        }
        if (!body.belly.HasSpaceForPrey(this, personHeard))
        {
            return;
        }
        // Within 4 units, with the next sight scan under 4 seconds away, the heard prey becomes
        // the target at once.
        if (personData.person == null && personHeard.prey && Vector3.Distance(personHeard.transform.position, transform.position) <= 4 && sightTimer < 4)
        {
            personData.SetPerson(personHeard, PersonOther.Relation.Prey);
            return;
        }
        else if (state == State.Chase)
        {
            if (personData.person != null && personData.sight <= 0)
            {
                personData.sight = body.sightLingerMultiplier / 4;
                return;
            }
        }
        if (alertTimer == 0)
        {
            // StateChange runs before alertTimer is set, so its alert-ending check cannot cancel
            // the new alert.
            StateChange(State.Patrol);
            alertTimer = PATROLDESTINATIONTIMER;
            // Assigned directly, without SetPerson, so the heard person gets no spottedBy entry
            // yet.
            personData.person = personHeard;
            positionTargetLast = soundLocation.position;
        }
        else if (personData.person == personHeard)
        {
            positionTargetLast = soundLocation.position;
        }
    }
    /// <summary>
    /// Sets speed.value and the agent's speed, acceleration and turn rate for this frame, and
    /// decays the meal energy. A standing AI, a lock or an effect call stops movement; otherwise
    /// the state or input picks a multiplier and belly fullness, hunger and energy adjust the
    /// result.
    /// </summary>
    void SpeedCheck()
    {
        if ((!player && state == State.Idle) || controlsDisable || effectCallTimer > 0)
        {
            speed.value = 0;
            navMeshAgent.speed = 0;
            //slow turn towards player
            if (effectCallTimer > 0 && personData.IsPredFour)
            {
                // During an effect call a Ligeska keeps turning toward its target at 180 degrees
                // per second.
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(personData.person.transform.position - transform.position, Vector3.up), 180 * Time.deltaTime);
            }
        }
        else
        {
            speed.value = speed.@base;
            float speedMultiplier = 1;
            float extraSpeedBase = 0;
            if (!player)
            {
                // AI runs when chasing as a non-prey, when panicking, or in hard mode while
                // alerted; the extra 8 is added to the acceleration factor below for sharper
                // turns.
                if ((state == State.Chase && !prey) || (panic || GameManager.hard && alertTimer > 0))
                {
                    run.toggle = true;
                    // inputMove on the AI only drives the animator; 2 selects the run blend.
                    inputMove.y = 2;
                    speedMultiplier = speed.runMultiplier;
                    extraSpeedBase = 8;
                }
                else if (state == State.Patrol)
                {
                    inputMove.y = 1;
                    run.toggle = false;
                }
                else if (state == State.Chase && prey)
                {
                    inputMove.y = 1;
                    run.toggle = false;
                    speedMultiplier = 1.2f;
                }
                else
                {
                    inputMove.y = 0;
                    run.toggle = false;
                }
            }
            else
            {
                if (crouchActive)
                {
                    speedMultiplier = speed.crouchMultiplier;
                }
                else if (run.toggle && inputMove.y >= 0.4f)
                {
                    speedMultiplier = speed.runMultiplier;
                }
                if (inputMove.y <= -0.4f)
                {
                    speedMultiplier *= Speed.BACKMULTIPLIER;
                }
            }
            speed.value *= speedMultiplier;
            if (body.belly.transform)
            {
                float fullLoss = meshRenderer[0].GetBlendShapeWeight(blendShape_Full[0]) * 0.01f * body.belly.speedFullLoss;
                float hungerLoss = 0;
                if (body.belly.hungry)
                {
                    if (prey)
                    {
                        // Hunger slows prey by 16 percent but speeds predators up by the same
                        // amount.
                        hungerLoss = 0.16f;
                    }
                    else if (predator)
                    {
                        hungerLoss = -0.16f;
                    }
                }
                // Example: base 3 with run 1.8 is 5.4; Full at 50 percent with speedFullLoss 0.8
                // costs 0.4, a hungry predator gains 0.16 and energy adds 0.1, so the total is
                // −0.14; the animator speed becomes 0.93 and the walk speed 5.4 − 0.756 = 4.644.
                float totalSpeedChange = body.belly.energyGain - (fullLoss + hungerLoss);
                animator.SetFloat(animator_SpeedMultiplier, Mathf.Clamp((totalSpeedChange * 0.5f) + 1, 0.75f, 1.5f));
                totalSpeedChange = Mathf.Clamp(totalSpeedChange, -0.8f, 0.8f);
                totalSpeedChange *= speed.value;
                speed.value += totalSpeedChange;
            }

            // Never below 1, so a full belly still moves.
            if (speed.value < 1)
            {
                speed.value = 1;
            }
            navMeshAgent.speed = speed.value;
            navMeshAgent.acceleration = speed.value;
            // Example: speed 3 with turnMultiplier 1 and no run bonus gives acceleration 6 and
            // angular speed 540 degrees per second.
            navMeshAgent.acceleration += navMeshAgent.acceleration * (speed.turnMultiplier + extraSpeedBase);
            navMeshAgent.angularSpeed = navMeshAgent.acceleration * 90;
        }
        // Runs even while standing: every 32–44.8 seconds energy drops by 0.04 until 0.
        if (body.belly.energyGain > 0)
        {
            if (body.belly.energyTimer > 0)
            {
                body.belly.energyTimer -= Time.deltaTime;
            }
            else
            {
                float timer = PATROLDESTINATIONTIMER;
                float rangeMax = timer * 0.4f;
                body.belly.energyTimer = Random.Range(timer, timer + rangeMax);
                body.belly.energyGain -= 0.04f;
                if (body.belly.energyGain < 0)
                {
                    body.belly.energyGain = 0;
                }
            }
        }
    }
    Vector2 inputMove;
    /// <summary>
    /// x is yaw and y pitch; for the player x is an absolute heading, for the AI a head offset
    /// relative to the body, eased toward inputRotateLerpAI by Look.
    /// </summary>
    Vector2 inputRotate;
    Vector2 inputRotateLerpAI;
    Vector3 movement;
    Vector3 positionPrevious;
    Vector3 positionDestination;
    /// <summary>
    /// Vector3.zero means no target, so the code treats a real target at the world origin as none.
    /// </summary>
    Vector3 positionTargetLast;
    /// <summary>
    /// A sphere cast on layer mask 137 from the body's middle, slightly narrower than the collider,
    /// reaching just past the feet; on ground the planned movement is flattened onto the surface
    /// normal so slopes are followed.
    /// </summary>
    void GroundCheck()
    {
        float radius = RadiusCurrent * 0.99f;
        grounded = Physics.SphereCast(MidPosition, radius, Vector3.down, out RaycastHit hit, HeightCurrent * 0.51f - RadiusCurrent, 137);
        if (grounded)
        {
            groundPlane = hit.normal;
            movement = Vector3.ProjectOnPlane(movement, groundPlane);
        }
        else
        {
            groundPlane = Vector3.up;
        }
    }
    /// <summary>
    /// After 16 seconds of continuous idling the IdleWait animation triggers once and the wait
    /// restarts.
    /// </summary>
    void IdleLongCheck()
    {
        idlePoseTimer -= Time.deltaTime;
        if (idlePoseTimer <= 0)
        {
            idlePoseTimer = 16;
            animator.SetTrigger(animator_IdleWait);
        }
    }
    /// <summary>
    /// Throttled target search. An apex scans all registered prey within 96 units that are in view,
    /// unblocked and fit in its belly, and takes the nearest. Other characters handle hungry food
    /// and prey searches and the Influencer follow-up. Each path sets sightTimer for the next scan.
    /// </summary>
    void SightCheck()
    {
        if (body.belly.Action || controlsDisable || panic || animator.GetBool(animator_Vibrate) || inEffect)
        {
            return;
        }
        if (sightTimer > 0)
        {
            sightTimer -= Time.deltaTime;
            return;
        }
        if (PredatorApex)
        {
            List<Person> list = new List<Person>();
            float sightMultiplier = 2.4f;
            for (int i = 0; i < GameManager.instance.sceneData.preys.Count; i++)
            {
                Person person = GameManager.instance.sceneData.preys[i];
                if (person.gameObject == gameObject || !person.IsActiveInPlay)
                {
                    continue;
                }
                else if (!(person.player || body.belly.hungry || GameManager.hard))
                {
                    continue;
                }
                Vector3 direction = person.HeadPosition - HeadPosition;
                float distance = direction.magnitude;
                if (distance > 96)
                {
                    continue;
                }
                // Any candidate under 32 units makes the next scan come after 0.8 seconds instead
                // of 2.4.
                if (distance < PATROLDESTINATIONTIMER)
                {
                    sightMultiplier = 0.8f;
                }
                if (!Physics.Raycast(HeadPosition, direction, distance, 9))
                {
                    // Outside the view cone only the current target stays visible, so turning away
                    // does not drop it.
                    if (Vector3.Angle(body.headTransform.forward, direction) <= SIGHTANGLE || (personData.PreyFound && personData.person.gameObject == person.gameObject))
                    {
                        if (body.belly.HasSpaceForPrey(this, person))
                        {
                            list.Add(person);
                        }
                    }
                }
            }
            if (list.Count > 1)
            {
                // One pass moves each new closest entry to the front; removing it at i and
                // inserting at 0 shifts only earlier entries, so the loop still ends with the
                // nearest person first.
                float first = (list[0].HeadPosition - HeadPosition).magnitude;
                for (int i = 1; i < list.Count; i++)
                {
                    float second = (list[i].HeadPosition - HeadPosition).magnitude;
                    if (second < first)
                    {
                        first = second;
                        Person second_2 = list[i];
                        list.RemoveAt(i);
                        list.Insert(0, second_2);
                    }
                }
            }
            if (list.Count > 0)
            {
                if (personData.person != list[0] || personData.relation != PersonOther.Relation.Prey)
                {
                    personData.SetPerson(list[0], PersonOther.Relation.Prey);
                    alertTimer = 0;
                    positionTargetLast = Vector3.zero;
                    // In hard mode spotted AI prey start Effect 88 and panic for as long as they
                    // are spotted.
                    if (GameManager.hard && !personData.person.player && !personData.person.panic)
                    {
                        personData.person.EffectCoroutine(88, this);
                    }
                    // The found-you reaction plays only on a fresh sighting outside a chase.
                    if (state != State.Chase)
                    {
                        EffectCoroutine(0);
                    }
                }
            }
            sightTimer = sightMultiplier;
            return;
        }
        if (state != State.Chase && alertTimer == 0)
        {
            float timeSet = Random.Range(2.8f, 3.6f);
            // Characters that are both predator and prey look for food only when nearly hungry and
            // not processing; after hunger has run out a 1-in-8 roll also lets them look for prey,
            // with a larger collider buffer.
            if (predator && prey && body.belly.hungerTimer < 56 && body.belly.process == -1)
            {
                const float RADIUS = 16;
                int capacity = 8;
                Item itemToEat = null;
                Person preyToEat = null;
                bool lookForPrey = false;
                if (body.belly.hungerTimer <= 0 && Random.Range(0, 8) == 0)
                {
                    lookForPrey = true;
                    capacity += 4;
                }
                Collider[] colliders = new Collider[capacity];
                int hits = Physics.OverlapSphereNonAlloc(transform.position, RADIUS, colliders, 192);
                for (int i = 0; i < hits; i++)
                {
                    if (colliders[i].gameObject == gameObject)
                    {
                        continue;
                    }
                    Vector3 directionNoHeight = colliders[i].transform.position - HeadPosition;
                    float magnitude = directionNoHeight.magnitude;
                    if (Vector3.Angle(body.headTransform.forward, directionNoHeight) > SIGHTANGLE)
                    {
                        continue;
                    }
                    // The ray on layer mask 201 checks what is actually first in line, so the
                    // object hit can differ from the collider being examined.
                    if (Physics.Raycast(HeadPosition, directionNoHeight, out RaycastHit hit, magnitude, 201))
                    {
                        if (itemToEat == null && hit.transform.CompareTag("Item"))
                        {
                            itemToEat = hit.transform.GetComponent<Item>();
                            if (itemToEat.itemtype != Item.ItemType.Food || !itemToEat.interactable || !body.belly.HasSpaceForItem(itemToEat))
                            {
                                itemToEat = null;
                                continue;
                            }
                        }
                        else if (lookForPrey && hit.transform.CompareTag("Prey"))
                        {
                            if (preyToEat == null)
                            {
                                preyToEat = hit.transform.GetComponent<Person>();
                                if (!preyToEat.IsActiveInPlay || !body.belly.HasSpaceForPrey(this, preyToEat))
                                {
                                    preyToEat = null;
                                    continue;
                                }
                                // The first valid prey becomes the target at once and the next
                                // scan waits 16 seconds.
                                personData.SetPerson(preyToEat, PersonOther.Relation.Prey);
                                sightTimer = RADIUS;
                                return;
                            }
                        }
                    }
                }
                if (itemToEat != null)
                {
                    // Food is stored in slot 2 and approached through the alert path of Patrol for
                    // up to 16 seconds.
                    inventory[2] = itemToEat;
                    positionTargetLast = itemToEat.transform.position;
                    alertTimer = RADIUS;
                }
            }

            // An influenced character spends up to 240 seconds looking for a visible player that
            // fits in the influencer's belly; on finding one it alerts the influencer, points and
            // plays the point sound.
            if (personData.person != null && personData.relation == PersonOther.Relation.Influencer)
            {
                if (personData.relationTime >= 240)
                {
                    personData.SetPerson(null, PersonOther.Relation.Null);
                }
                else
                {
                    Person playerTemp = null;

                    for (int i = 0; i < GameManager.instance.sceneData.preys.Count; i++)
                    {
                        Person person = GameManager.instance.sceneData.preys[i];
                        if (person.player && person.gameObject != gameObject && person.IsActiveInPlay && personData.person.body.belly.HasSpaceForPrey(personData.person, person))
                        {
                            Vector3 direction = person.HeadPosition - HeadPosition;
                            float distance = direction.magnitude;
                            if (Physics.Raycast(HeadPosition, direction, distance, 9))
                            {
                                continue;
                            }
                            if (Vector3.Angle(body.headTransform.forward, direction) <= SIGHTANGLE)
                            {
                                playerTemp = person;
                                break;
                            }
                        }
                    }
                    if (playerTemp != null)
                    {
                        personData.person.Alert(playerTemp, playerTemp.transform);
                        EffectCoroutine(-4, playerTemp);
                        GameManager.AudioManager(audios.point[0], audioSource[0], 1, 8, this);
                    }
                }
            }
            sightTimer = timeSet;
        }
    }
    /// <summary>
    /// Type 0 makes random idle glances; type 1 aims the head at the tracked person or last known
    /// position. Both ease inputRotate toward the target, type 1 five times faster.
    /// </summary>
    void Look(byte type = 0)
    {
        float selfTimer = 2;
        if (type == 0)
        {
            if (lookTimer > 0)
            {
                lookTimer -= Time.deltaTime;
                // A new random glance target, up to 75 degrees sideways and 30 down, is picked
                // once the head has nearly reached the old one.
                if (Mathf.Abs(Mathf.Abs(inputRotate.x - inputRotateLerpAI.x) - Mathf.Abs(inputRotate.y - inputRotateLerpAI.y)) < 4)
                {
                    inputRotateLerpAI.x = Random.Range(-75, 76);
                    inputRotateLerpAI.y = Random.Range(0, 31);
                }
            }
            else if (lookTimer < -3)
            {
                lookTimer += Time.deltaTime;
                inputRotateLerpAI = Vector2.zero;
            }
            else
            {
                lookTimer = Random.Range(3f, 15f);
                if (Random.Range(0, 3) <= 0)
                {
                    lookTimer *= -0.6f;
                }
            }
        }
        else if (type == 1)
        {
            Vector3 target = positionTargetLast;
            if (personData.person != null && personData.sight > 0)
            {
                target = personData.person.body.view.position;
            }
            else if (positionTargetLast == Vector3.zero)
            {
                return;
            }
            selfTimer = 10;
            Vector2 angle = Vector2.zero;
            // Yaw comes from the horizontal offset against the body's forward; pitch compares the
            // view's forward with a vector of the same horizontal length raised by the height
            // difference.
            Vector3 moveSideways = new Vector3(target.x - body.view.position.x, 0, target.z - body.view.position.z);
            Vector3 viewMove = (moveSideways.magnitude * body.view.forward) + ((target.y - body.view.position.y) * Vector3.up);
            angle.x = Vector3.SignedAngle(transform.forward, moveSideways, Vector3.up);
            angle.y = Vector3.SignedAngle(body.view.forward, viewMove, body.view.right);
            Clamp(ref angle.x, 135);
            Clamp(ref angle.y, SIGHTANGLE);
            inputRotateLerpAI = angle;
            if (personData.person == null && positionTargetLast == Vector3.zero)
            {
                inputRotateLerpAI = Vector2.zero;
            }
        }
        inputRotate = Vector2.Lerp(inputRotate, inputRotateLerpAI, Time.deltaTime * selfTimer);
    }
    /// <summary>
    /// Out-of-range angles become 0 rather than the limit. Example: 140 with a limit of 135 gives
    /// 0, so the head looks forward instead of straining.
    /// </summary>
    static void Clamp(ref float angle, float angleMax)
    {
        if (angle > angleMax || angle < -angleMax)
        {
            angle = 0;
        }
    }
    /// <summary>
    /// Player interaction each frame: finds an item or person in reach, shows the matching prompt
    /// and, on a press, picks up, opens, takes, eats or rubs. It also cycles inventorySelection and
    /// starts the interact cooldown.
    /// </summary>
    void Interact()
    {
        // Returns the hand slot holding food that fits, checking slot 1 before slot 0, or -1.
        int HasFood()
        {
            int holding = -1;
            for (int i = 1; i >= 0; i--)
            {
                if (inventory[i] != null && inventory[i].itemtype == Item.ItemType.Food && body.belly.HasSpaceForItem(inventory[i]))
                {
                    holding = i;
                    break;
                }
            }
            return holding;
        }
        if (GameManager.textPointer != 0)
        {
            GameManager.instance.InformationTextUpdateUI(this, 0, false);
        }
        bool interacted = false;
        if (interactTimer <= 0)
        {
            if (!controlsDisable || body.belly.rub)
            {
                float radius = 1;
                // A radius-1 sphere cast on layer mask 128 starts just behind the view so items
                // right at the face are caught; a thin ray on mask 8 is the fallback.
                bool hitFound = Physics.SphereCast(body.view.position + -body.view.forward * (radius * 1.01f), radius, body.view.forward, out RaycastHit hit1, GrabDistance, 128);
                if (!hitFound)
                {
                    hitFound = Physics.Raycast(body.view.position, body.view.forward, out hit1, GrabDistance, 8);
                }
                if (hitFound)
                {
                    Vector3 AngleDistance = hit1.point - body.view.position;
                    // A second ray on layer mask 393 confirms that the item is the first thing in
                    // line, so items behind walls are ignored.
                    if (Physics.Raycast(body.view.position, AngleDistance, out RaycastHit hit2, AngleDistance.magnitude * 1.01f, 393))
                    {
                        hitFound = hit2.transform.gameObject == hit1.transform.gameObject;
                        if (hitFound)
                        {
                            if (itemInRange == null || itemInRange.gameObject != hit1.transform.gameObject)
                            {
                                itemInRange = hit1.transform.GetComponent<Item>();
                            }
                        }
                    }
                }
                if (!hitFound)
                {
                    if (itemInRange != null)
                    {
                        itemInRange = null;
                    }
                    // With no item, a ray on layer mask 329 picks up a person in reach; this
                    // writes personData.person directly.
                    if (Physics.Raycast(body.view.position, body.view.forward, out RaycastHit hit, GrabDistance, 329))
                    {
                        if (personData.person == null || personData.person.gameObject != hit.transform.gameObject)
                        {
                            personData.person = hit.transform.GetComponent<Person>();
                        }
                    }
                    else if (personData.person != null)
                    {
                        personData.person = null;
                    }
                }
                if (itemInRange != null && itemInRange.interactable)
                {
                    GameManager.instance.InformationTextUpdateUI(this, 1, false);
                    if (interact.pressed)
                    {
                        if (itemInRange.CompareTag("Item"))
                        {
                            // Keys go to slot 0 and everything else to slot 1; Pickup(this) is
                            // called on the current occupant first.
                            int holding = -1;
                            if (itemInRange.itemtype == Item.ItemType.Key)
                            {
                                holding = 0;
                            }
                            else
                            {
                                holding = 1;
                            }
                            if (inventory[holding] != null)
                            {
                                inventory[holding].Pickup(this);
                            }
                            interacted = true;
                            itemInRange.Pickup(this, 1);
                        }
                        else if (itemInRange.CompareTag("Door"))
                        {
                            bool addActive = false;
                            if (inventory[inventorySelection] != null)
                            {
                                if (itemInRange.itemIndex == inventory[inventorySelection].itemIndex)
                                {
                                    addActive = true;
                                }
                            }
                            interacted = true;
                            // addActive is true when the selected item's itemIndex matches the
                            // door's.
                            itemInRange.OpenDoorCoroutine(inventory[inventorySelection], false, this, addActive);
                        }
                    }
                }
                else if (personData.person != null)
                {
                    if (interact.pressed)
                    {
                        switch (inventorySelection)
                        {
                            case 0:
                            case 1:
                                // Slots 0 and 1 take that slot's item from a non-player character.
                                if (!personData.person.player)
                                {
                                    if (personData.person.inventory[inventorySelection] != null)
                                    {
                                        interacted = true;
                                        personData.person.inventory[inventorySelection].Pickup(this, 1);
                                    }
                                }
                                break;
                            case 2:
                                // Slot 2 eats the person when predatory, not being hunted, not
                                // full and when they fit.
                                if (predator && !personData.IsSpotted && body.belly.CanEat)
                                {
                                    if (body.belly.HasSpaceForPrey(this, personData.person))
                                    {
                                        interacted = true;
                                        IngestCoroutine();
                                    }
                                }
                                break;
                        }
                    }
                }
                else if (!personData.IsSpotted)
                {
                    if (interact.pressed && inventorySelection != 2)
                    {
                        if (inventory[inventorySelection] != null)
                        {
                            interacted = true;
                            inventory[inventorySelection].Pickup(this);
                        }
                    }
                    else
                    {
                        if (body.belly.transform != null && inventorySelection == 2)
                        {
                            // Eating held food needs a fitting food item, fewer than two objects
                            // already inside and hunger under 480 seconds.
                            int holding = HasFood();
                            if (holding != -1 && body.belly.contains.Count < 2 && body.belly.hungerTimer < Body.Belly.FULL_TIME)
                            {
                                GameManager.instance.InformationTextUpdateUI(this, 2, false);
                                if (interact.pressed)
                                {
                                    // Ingest eats from slot 1, so food in slot 0 is moved there
                                    // first.
                                    if (holding == 0)
                                    {
                                        inventory[1] = inventory[0];
                                        inventory[0] = null;
                                    }
                                    interacted = true;
                                    IngestCoroutine(true);
                                }
                            }
                            else if (interact.held)
                            {
                                // Holding interact while processing, without crazy food or another
                                // belly action, drops items and rubs; movementDisable freezes the
                                // body for the frame.
                                if (body.belly.process != -1 && !body.belly.problemCrazy && !body.belly.Action)
                                {
                                    GameManager.instance.InformationTextUpdateUI(this, 3, false);
                                    if (interact.held)
                                    {
                                        DropItems();
                                        body.belly.rub = true;
                                        movementDisable = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        if (toggle.pressed && !body.belly.rub)
        {
            inventorySelection++;
            // Example: a predator cycles 0, 1, 2 and back to 0; a non-predator cycles 0, 1; Tulpy
            // skips 1 and goes 0, 2.
            if ((!predator && inventorySelection >= inventory.Length - 1) || inventorySelection >= inventory.Length)
            {
                inventorySelection = 0;
            }
            else if (personName == PersonName.Tulpy)
            {
                if (inventorySelection == 1)
                {
                    inventorySelection += 1;
                }
            }
            GameManager.instance.InventoryUpdateUI(this);
        }
        if (interacted)
        {
            // Any interaction starts a 0.2-second cooldown so one press cannot act twice.
            StartCoroutine(TimerDown(3, -1));
        }
    }
    public bool IsActiveInPlay
    {
        get
        {
            return state != State.Trapped && state != State.Dead;
        }
    }
    /// <summary>
    /// Runs after animation so the head rotation and held items override the animator's pose this
    /// frame; then positions the player camera.
    /// </summary>
    private void LateUpdate()
    {
        if (IsActiveInPlay)
        {
            float playerLookCapSet = 1;
            if (player)
            {
                playerLookCapSet = 0;
            }
            // Pitch and yaw are split evenly over the head bones. Example: 30 degrees over 2 bones
            // turns each by 15. The player's yaw is zeroed here because it rotates the whole body
            // instead.
            float rotate = inputRotate.y / body.headPartsConnected;
            float rotateExtra = inputRotate.x / body.headPartsConnected;
            Transform body_headForward = body.headTransform.transform;
            for (int i = 0; i < body.headPartsConnected; i++)
            {
                if (i > 0)
                {
                    body_headForward = body_headForward.parent;
                }
                body_headForward.eulerAngles = new Vector3(
                        body_headForward.eulerAngles.x + rotate,
                        body_headForward.eulerAngles.y + (rotateExtra * playerLookCapSet),
                        body_headForward.eulerAngles.z
                        );
            }

            BellyCheck();

            // Only hand slots 0 and 1 follow the hands; slot 2 is a target, not carried.
            for (int i = 0; i < inventory.Length - 1; i++)
            {
                if (inventory[i] != null)
                {
                    inventory[i].transform.position = body.handTransform[i].position;
                    inventory[i].transform.rotation = body.handTransform[i].rotation;
                }
            }
        }
        if (player)
        {
            if (predatorTrappedMe)
            {
                // Trapped player view: the camera sits in front of the predator at 0.8 of its
                // height, at least 0.4, orbits by the player's yaw and looks at the predator's
                // middle.
                float cameraDistance = personData.person.HeightCurrent * 0.8f;
                if (cameraDistance < 0.4f)
                {
                    cameraDistance = 0.4f;
                }
                Vector3 predatorPosition = personData.person.MidPosition;
                GameManager.instance.sceneData.camera.transform.position = predatorPosition + personData.person.transform.forward * cameraDistance;
                GameManager.instance.sceneData.camera.transform.rotation = Quaternion.LookRotation(predatorPosition - GameManager.instance.sceneData.camera.transform.position);
                GameManager.instance.sceneData.camera.transform.RotateAround(predatorPosition, Vector3.up, inputRotate.x);
                Vector3 direction = GameManager.instance.sceneData.camera.transform.position - predatorPosition;
                // A wall on layer mask 329 pulls the camera in; if that leaves it inside the
                // predator's radius plus the belly collider radius × 100 plus 0.4, the view
                // switches to above the head at 45 degrees.
                if (Physics.Raycast(predatorPosition, direction, out RaycastHit hit, cameraDistance, 329))
                {
                    cameraDistance = (predatorPosition - hit.point).magnitude * 0.99f;
                    float predatorVoreNipple = personData.person.colliderOther[0] != null ? personData.person.colliderOther[0].radius * 100 : 0;
                    if (cameraDistance < personData.person.RadiusCurrent + (predatorVoreNipple + 0.4f))
                    {
                        cameraDistance = -personData.person.RadiusCurrent;
                        predatorPosition = new Vector3(personData.person.transform.position.x, personData.person.transform.position.y + personData.person.HeightCurrent + 0.4f, personData.person.transform.position.z);
                        GameManager.instance.sceneData.camera.transform.rotation = Quaternion.Euler(45, personData.person.transform.eulerAngles.y, 0);
                        GameManager.instance.sceneData.camera.transform.position = predatorPosition + personData.person.transform.forward * cameraDistance;
                        return;
                    }
                    GameManager.instance.sceneData.camera.transform.position = hit.point - direction * 0.2f;
                }
            }
            else
            {
                if (state == State.Dead)
                {
                    // Dead view looks straight down from one unit above the bone, scaled by it,
                    // stopping under any ceiling found on layer mask 73.
                    float distanceUp = 1 * body.bone.transform.localScale.x;
                    Vector3 camera = body.bone.transform.position;
                    Vector3 camera_distance = new Vector3(camera.x, camera.y + distanceUp, camera.z);
                    //look to see if anything is above
                    if (Physics.Raycast(camera, camera_distance - camera, out RaycastHit hit, distanceUp, 73))
                    {
                        camera_distance = hit.point;
                    }
                    GameManager.instance.sceneData.camera.transform.position = camera_distance;
                    GameManager.instance.sceneData.camera.transform.rotation = Quaternion.LookRotation(Vector3.down);
                }
                else
                {
                    GameManager.instance.sceneData.camera.transform.position = body.view.position;
                    GameManager.instance.sceneData.camera.transform.rotation = body.view.rotation;
                }
            }
        }
    }
    /// <summary>
    /// Per-frame driver: the player path reads input and moves the rigidbody or struggles; the AI
    /// path dispatches on State and runs the alert timers. Both then tick footsteps, relation time,
    /// effects and animation.
    /// </summary>
    private void Update()
    {
        if (player)
        {
            Inputs();
            if (state == State.Dead)
            {
                if (controlsDisable)
                {
                    return;
                }
                // After the death lock ends, a menu or interact press or 4 seconds of waiting ends
                // the game; the wait only runs when not inside a predator.
                if (GameManager.instance.gameAutoEnd >= 4 || menu.pressed || interact.pressed)
                {
                    GameManager.instance.GameStatus(0, false);
                    return;
                }
                if (!predatorTrappedMe)
                {
                    GameManager.instance.gameAutoEnd += Time.deltaTime;
                }
                return;
            }
            else if (state == State.Trapped)
            {
                // Trapped players can only look 45 degrees either way around the predator.
                inputRotate.x = Mathf.Clamp(inputRotate.x, -360 / 8, 360 / 8);
                bool displayTextInformation = true;
                if (struggleTimer > 0)
                {
                    struggleTimer -= Time.deltaTime;
                }
                else if (interact.held || inputMove != Vector2.zero)
                {
                    int direction = -1;
                    struggleTimer = 0.6f;
                    personData.person.StruggleCoroutine(this, direction);
                }
                else if (!controlsDisable && !personData.person.body.belly.Action && !personData.person.vibarateActive)
                {
                    displayTextInformation = false;
                }
                GameManager.instance.InformationTextUpdateUI(this, -2, displayTextInformation);
                GameManager.instance.StomachUpdateUI(this, true);
            }
            else
            {
                SpeedCheck();

                if (movementDisable)
                {
                    inputMove = Vector2.zero;
                    inputRotate.y = 0;
                    inputRotate.x = transform.eulerAngles.y;
                    movementDisable = false;
                }

                // Movement is built from the current facing before the rotation below is applied.
                movement = (transform.forward * inputMove.y + transform.right * inputMove.x) * speed.value;

                Quaternion rotation = Quaternion.Euler(0, inputRotate.x, 0);
                rigidbody.MoveRotation(transform.rotation = rotation);

                inputRotate.y = Mathf.Clamp(inputRotate.y, -75, 45);

                GroundCheck();

                if (grounded)
                {
                    // On ground velocity is replaced outright by the planned movement, so the
                    // rigidbody keeps no momentum; in the air an extra downward acceleration
                    // scaled by mass adds to gravity.
                    rigidbody.linearVelocity = new Vector3(rigidbody.linearVelocity.x, 0, rigidbody.linearVelocity.z);
                    rigidbody.linearVelocity = movement;
                }
                else
                {
                    rigidbody.AddForce(new Vector3(0, rigidbody.mass * Physics.gravity.y * 0.1f, 0), ForceMode.Acceleration);
                }
                Crouch();
                Interact();
            }
        }
        else if (!GameManager.instance.pause)
        {
            if (state == State.Dead)
            {
                return;
            }
            else if (state == State.Trapped)
            {
                if (struggleTimer > 0)
                {
                    struggleTimer -= Time.deltaTime;
                }
                else if (body.struggleRate != 0)
                {
                    // Trapped AI struggles at struggleRate-based intervals; see that field's
                    // example.
                    personData.person.StruggleCoroutine(this);
                    float setTime = 0.6f;
                    float rangeMax = setTime * 4;
                    rangeMax -= rangeMax * body.struggleRate;
                    struggleTimer = Random.Range(setTime, setTime + rangeMax);
                }
            }
            else if (state == State.Chase)
            {
                Chase();
            }
            else if (state == State.Idle)
            {
                Idle();
            }
            else if (state == State.Patrol)
            {
                Patrol();
            }
            // Resistance counts down first; when it ends, any alert leftovers are cleared.
            if (alertResistTimer > 0)
            {
                alertResistTimer -= Time.deltaTime;
                if (alertResistTimer <= 0)
                {
                    alertResistTimer = 0;
                    alertTimer = 0;
                    alertReachTimer = 0;
                }
            }
            else if (alertTimer > 0)
            {
                // When an alert runs out, resistance starts, alertTimer goes to −1 so Alert is
                // blocked until resistance clears it, and a non-prey target is dropped.
                alertTimer -= Time.deltaTime;
                if (alertTimer <= 0)
                {
                    alertResistTimer = AlertTimerResistSet;
                    alertTimer = -1;
                    if (!personData.PreyFound)
                    {
                        personData.person = null;
                    }
                    patrolPathsDestination.Clear();
                    StateChange();
                }
            }
        }
        if (footTimer > 0)
        {
            footTimer -= Time.deltaTime;
            if (footTimer < 0)
            {
                footTimer = 0;
            }
        }
        if (personData.person != null)
        {
            personData.relationTime += Time.deltaTime;
        }

        EffectCheck();

        if (animator.enabled)
        {
            Additionals();
            AnimationStart();
        }
    }
    /// <summary>
    /// intValue 1 grabs this character: trapped with a 5-second lock, colliders off, kinematic. 2
    /// swallows it: 1 plus belly recompute, Predator relation, animator and children hidden,
    /// 8-second lock. −1 releases it. −2 expels it in front of the predator and calls −1.
    /// </summary>
    public void PickUp(Person predator, int intValue = 1)
    {
        if (intValue == 1)
        {
            if (!digested)
            {
                StateChange(State.Trapped, 5);
            }
            collider.enabled = false;
            for (int i = 0; i < colliderOther.Length; i++)
            {
                if (colliderOther[i] != null)
                {
                    colliderOther[i].enabled = false;
                }
            }
            navMeshObstacle.enabled = false;
            rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
            rigidbody.isKinematic = true;
            if (predator)
            {
                // A grabbed character is turned to the predator's yaw negated.
                transform.eulerAngles = new Vector3(transform.eulerAngles.x, -predator.transform.eulerAngles.y, transform.eulerAngles.z);
            }
        }
        else if (intValue == 2)
        {
            PickUp(predator, 1);
            if (body.belly.transform != null)
            {
                body.belly.CapacityCheck(this);
                BlendShapeLerpCoroutine(blendShape_Full, 0.1f, body.belly.capacityBulgeAmount);
            }
            if (predator)
            {
                personData.SetPerson(predator, PersonOther.Relation.Predator);
            }
            animator.enabled = false;
            predatorTrappedMe = true;
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
            // Locks a swallowed character; Update skips AI handling for the Trapped state
            // regardless.
            controlsDisable = true;
            idleTimer = 8;
        }
        else if (intValue == -1)
        {
            if (!digested)
            {
                if (player)
                {
                    navMeshObstacle.enabled = true;
                }
                // Only undigested characters regain colliders, the Idle state and a 0.8-second
                // lock; digested ones stay in their last state.
                collider.enabled = true;
                for (int i = 0; i < colliderOther.Length; i++)
                {
                    if (colliderOther[i] != null)
                    {
                        colliderOther[i].enabled = true;
                    }
                }
                personData.SetPerson(null);
                StateChange(State.Idle, 0.8f);
            }
            // The player and digested remains become physical again; AI characters stay kinematic
            // for the agent.
            if (player || digested)
            {
                rigidbody.isKinematic = false;
                rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
            }
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, predator.transform.eulerAngles.y, transform.eulerAngles.z);
        }
        else if (intValue == -2)
        {
            predatorTrappedMe = false;
            float force = 3;
            if (!digested)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    // Children tagged Bone stay hidden for a living character; digested remains
                    // instead reactivate the bone and up to three of its parents below the root.
                    if (!transform.GetChild(i).CompareTag("Bone"))
                    {
                        transform.GetChild(i).gameObject.SetActive(true);
                    }
                }
                force = 4;
                animator.enabled = true;
                animator.SetTrigger(animator_CrouchForce);
                if (!player)
                {
                    controlsDisable = false;
                    Panic(predator);
                }
            }
            else
            {
                GameObject indexCheck = body.bone.gameObject;
                for (int i = 4; i > 0; i--)
                {
                    if (indexCheck == gameObject)
                    {
                        break;
                    }
                    indexCheck.SetActive(true);
                    indexCheck = indexCheck.transform.parent.gameObject;
                }
            }

            float distanceApart = RadiusCurrent * 1;
            // Example: own radius 0.3, predator radius 0.5 and belly collider radius 0.005 × 100 =
            // 0.5 give a drop point 1.3 in front of the head.
            distanceApart = distanceApart + predator.RadiusCurrent + predator.colliderOther[0].radius * 100;
            Vector3 radius = new Vector3(predator.body.headTransform.forward.x, 0, predator.body.headTransform.forward.z).normalized * distanceApart;
            Vector3 position = predator.HeadPosition + radius;
            Vector3 move = predator.body.headTransform.forward * force;
            // A wall on layer mask 265 in front moves the drop point behind the predator with a
            // gentle backward push instead.
            if (Physics.Raycast(predator.HeadPosition, radius, distanceApart, 265))
            {
                position = predator.MidPosition + -predator.transform.forward * distanceApart;
                move = -predator.transform.forward;
            }
            transform.position = position;
            if (player)
            {
                inputRotate.x = predator.transform.eulerAngles.y;
            }
            PickUp(predator, -1);
            if (digested)
            {
                rigidbody.useGravity = true;
            }
            // An instant velocity push: 4 forward for living characters, 3 for remains, or 1
            // backward when blocked.
            rigidbody.AddForce(move, ForceMode.VelocityChange);
        }
        GameManager.instance.ChangeUI(this);
        GameManager.instance.InventoryUpdateUI(this);
    }
    /// <summary>
    /// Calls Pickup(this) on both hand items; slot 2 is not touched.
    /// </summary>
    public void DropItems()
    {
        for (int i = 0; i < 2; i++)
        {
            if (inventory[i] != null)
            {
                inventory[i].Pickup(this);
            }
        }
    }
    /// <summary>
    /// One coroutine for three timers: type 1 counts grabTimer down from timer, type 2 keeps
    /// belly_B true for timer seconds, type 3 counts the interact cooldown down, using 0.2 when
    /// timer is 0 or less.
    /// </summary>
    IEnumerator TimerDown(byte timerType, float timer)
    {
        if (timerType == 1)
        {
            grabTimer = timer;
            while (grabTimer > 0)
            {
                grabTimer -= Time.deltaTime;
                if (grabTimer < 0)
                {
                    grabTimer = 0;
                }
                yield return null;
            }
        }
        else if (timerType == 2)
        {
            body.belly.belly_B = true;
            while (timer > 0)
            {
                timer -= Time.deltaTime;
                yield return null;
            }
            body.belly.belly_B = false;
        }
        else if (timerType == 3)
        {
            if (timer <= 0)
            {
                interactTimer = 0.2f;
            }
            else
            {
                interactTimer = timer;
            }
            while (interactTimer > 0)
            {
                interactTimer -= Time.deltaTime;
                if (interactTimer < 0)
                {
                    interactTimer = 0;
                }
                yield return null;
            }
        }
        yield return null;
    }
    /// <summary>
    /// Total space this character takes when eaten. Example: body 100, a key of 5, food of 10 and a
    /// belly holding 40 give 155.
    /// </summary>
    public int CapacityBodyCheck()
    {
        int extraWeight = body.capacity;
        for (int i = 0; i < inventory.Length; i++)
        {
            if (inventory[i] == null)
            {
                continue;
            }
            extraWeight += inventory[i].capacity;
        }
        if (body.belly != null)
        {
            extraWeight += body.belly.capacityCurrent;
        }
        return extraWeight;
    }
    /// <summary>
    /// Flees for up to 32 seconds toward the stored position the scene data picks for this
    /// predator; ignored while locked or during a belly action.
    /// </summary>
    void Panic(Person predator)
    {
        if (controlsDisable || body.belly.Action)
        {
            return;
        }
        panicTimer = PATROLDESTINATIONTIMER;
        panic = true;
        positionDestination = GameManager.instance.sceneData.PositionStoreFurthest(predator);
    }
    /// <summary>
    /// Ligeska-only influence: every effectTimerSet to 2.4 times that many seconds, outside a chase
    /// and while the player is still active, the first visible uninfluenced non-player non-apex
    /// within 12 units becomes mutually Effected and Influencer and both run Effect 4.
    /// </summary>
    public void EffectCheck()
    {
        if (effectTimerSet <= 0 || controlsDisable || body.belly.Action || inEffect)
        {
            return;
        }
        effectTimer -= Time.deltaTime;
        if (effectTimer < 0)
        {
            if (personName == PersonName.Ligeska)
            {
                if (!PredatorApex)
                {
                    effectTimerSet = 0;
                    return;
                }
                effectTimer = Random.Range(effectTimerSet, effectTimerSet * 2.4f);
                if (state == State.Chase || (GameManager.instance.personUserInterface != null && !GameManager.instance.personUserInterface.IsActiveInPlay))
                {
                    return;
                }
                Collider[] colliders = new Collider[4];
                // Layer mask 64 with a 4-collider buffer, so only the first few people in range
                // are considered.
                int hits = Physics.OverlapSphereNonAlloc(HeadPosition, 12, colliders, 64);
                for (int i = 0; i < hits; i++)
                {
                    if (colliders[i].gameObject == gameObject)
                    {
                        continue;
                    }
                    Person person = colliders[i].GetComponent<Person>();
                    if (!person.IsActiveInPlay || person.player || person.personData.relation == PersonOther.Relation.Influencer || person.PredatorApex)
                    {
                        continue;
                    }
                    Vector3 direction = person.HeadPosition - HeadPosition;
                    float distance = direction.magnitude;
                    if (Physics.Raycast(HeadPosition, direction, distance, 265))
                    {
                        continue;
                    }
                    if (Vector3.Angle(body.headTransform.forward, direction) <= SIGHTANGLE)
                    {
                        personData.SetPerson(person, PersonOther.Relation.Effected);
                        EffectCoroutine(4, personData.person);
                        personData.person.personData.SetPerson(this, PersonOther.Relation.Influencer);
                        personData.person.EffectCoroutine(4, this);
                        animator.SetTrigger(animator_EffectTrigger);
                        animator.SetBool(animator_Effect, true);
                        break;
                    }
                }
            }
        }
    }
    public void EffectCoroutine(int effectType, Person person = null)
    {
        StartCoroutine(Effect(effectType, person));
    }
    /// <summary>
    /// Timed reactions: 0 stops for 0.8 seconds, turning and smiling at a newly found target; 4
    /// holds both parties for 4.8 seconds, the non-Ligeska walking up to within 2.4 units; −4 turns
    /// to point at a person; 88 keeps the character panicking while spotted.
    /// </summary>
    public IEnumerator Effect(int effectType, Person person)
    {
        if (effectType == 0)
        {
            effectCallTimer = 0.8f;
            animator.SetTrigger(animator_FoundYouAsPred);
            // The mouth shapes open over 0.08 seconds, hold 0.4 and close over 0.2.
            BlendShapeLerpCoroutine(blendShape_Pleased, 0.08f, 0.4f, 0.4f, 0.2f, 0);
            BlendShapeLerpCoroutine(blendShape_Talk, 0.08f, 0.4f, 0.4f, 0.2f, 0);
            GameManager.AudioManager(audios.preyFound[0], audioSource[1], 0.16f, 24, this);
            navMeshAgent.velocity = new Vector3(0, navMeshAgent.velocity.y, 0);
            while (effectCallTimer > 0)
            {
                effectCallTimer -= Time.deltaTime;
                if (effectCallTimer < 0)
                {
                    effectCallTimer = 0;
                }
                if (personData.person != null)
                {
                    transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(personData.person.transform.position - transform.position, Vector3.up), 80 * Time.deltaTime);
                }
                Look(1);
                yield return null;
            }
        }
        else if (effectType == 4)
        {
            StateChange();
            inEffect = true;
            float idleTimeTemp = 4.8f;
            // The 4.8 seconds are added to any idle already running so Idle keeps the character
            // still throughout.
            if (idleTimer > 0)
            {
                idleTimer += idleTimeTemp;
            }
            else
            {
                idleTimer = idleTimeTemp;
            }
            while (idleTimeTemp > 0 && personData.person != null && person.IsActiveInPlay)
            {
                idleTimeTemp -= Time.deltaTime;
                if (state == State.Chase && controlsDisable)
                {
                    break;
                }
                if (personName != PersonName.Ligeska && Vector3.Distance(transform.position, personData.person.transform.position) > 2.4f)
                {
                    navMeshAgent.isStopped = false;
                    navMeshAgent.speed = speed.@base;
                    inputMove.y = 1;
                    run.toggle = false;
                    navMeshAgent.SetDestination(personData.person.transform.position);
                }
                else
                {
                    inputMove.y = 0;
                    run.toggle = false;
                    navMeshAgent.isStopped = true;
                    navMeshAgent.velocity = new Vector3(0, navMeshAgent.velocity.y, 0);
                    transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(personData.person.transform.position - transform.position, Vector3.up), 80 * Time.deltaTime);
                }
                // Keeping sight positive makes Look(1) track the partner rather than a last
                // position.
                personData.sight = 0.2f;
                Look(1);
                yield return null;
            }
            // Only the influencer's Effected relation ends here; the other side keeps Influencer
            // until SightCheck drops it after 240 seconds.
            if (personData.relation == PersonOther.Relation.Effected)
            {
                personData.SetPerson(null);
            }
            inEffect = false;
            animator.SetBool(animator_Effect, false);
        }
        else if (effectType == -4)
        {
            effectCallTimer = 0.8f;
            animator.SetTrigger(animator_Point);
            Person personTemp = personData.person;
            // The pointed-at person is tracked only for the point; the old target returns unless
            // something replaced it meanwhile.
            personData.person = person;
            while (effectCallTimer > 0)
            {
                effectCallTimer -= Time.deltaTime;
                if (effectCallTimer < 0)
                {
                    effectCallTimer = 0;
                }
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(person.transform.position - transform.position, Vector3.up), 80 * 2 * Time.deltaTime);
                Look(1);
                yield return null;
            }
            if (personData.person == person)
            {
                personData.person = personTemp;
            }
            // The next sight scan waits 4 more seconds after pointing.
            sightTimer += 4;
        }
        else if (effectType == 88)
        {
            if (!panic)
            {
                // Panic is restarted each time it ends, for as long as anyone still hunts this
                // character.
                while (personData.IsSpotted)
                {
                    if (!panic)
                    {
                        Panic(person);
                    }
                    yield return null;
                }
            }
        }
        yield return null;
    }
    /// <summary>
    /// Idle extras for unlocked characters: blinking every 0.8–8 seconds, and for a Ligeska a
    /// tongue flick with a sound every 3–12 seconds.
    /// </summary>
    void Additionals()
    {
        if (controlsDisable)
        {
            return;
        }
        if (IsActiveInPlay && blendShape_EyesClosed[0] != -1)
        {
            eyeBlinkTimer -= Time.deltaTime;
            if (eyeBlinkTimer <= 0)
            {
                eyeBlinkTimer = EyeBlinkTimerSet;
                // A blink closes over 0.05 seconds and opens over 0.05.
                BlendShapeLerpCoroutine(blendShape_EyesClosed, 0.05f, 1, 0, 0.05f, 0);
            }
        }
        if (personName == PersonName.Ligeska)
        {
            otherSoundTimer -= Time.deltaTime;
            if (otherSoundTimer <= 0)
            {
                otherSoundTimer = Random.Range(3f, 12f);
                BlendShapeLerpCoroutine(blendShape_TongueOut, 0.2f, 1, 0, 0.2f, 0);
                GameManager.AudioManager(audios.otherSteps[Random.Range(0, audios.otherSteps.Length)], audioSource[0], 0.08f, 16 * SoundPredatorMultiplier, this);
            }
        }
    }
    /// <summary>
    /// Looks up every named blend shape on one mesh, leaving -1 where it is missing. The struggles
    /// table stores references to the same arrays, so the uniform entries filled by the later call
    /// for index 1 are used too.
    /// </summary>
    void GetBlendShapes(int index = 0)
    {
        if (index > meshRenderer.Length || meshRenderer[index] == null)
        {
            return;
        }
        blendShape_EyesClosed[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Eyes_Closed");
        blendShape_Talk[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Talk");
        blendShape_Amused[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Amused");
        blendShape_Pleased[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Pleased");
        blendShape_Unpleased[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Unpleased");
        blendShape_MouthOpen[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Mouth_Open");
        blendShape_Burp[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Burp");
        blendShape_MouthFull[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Mouth_Full");
        blendShape_TongueOut[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Tongue_Out");
        blendShape_TongueUp[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Tongue_Up");
        blendShape_Bulge[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Bulge");
        blendShape_BulgeLower[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Bulge_Lower");
        blendShape_Full[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Full");
        blendShape_Imprint[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Imprint");
        blendShape_StruggleUp[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Struggle_Up");
        blendShape_StruggleDown[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Struggle_Down");
        blendShape_StruggleRight[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Struggle_Right");
        blendShape_StruggleLeft[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Struggle_Left");
        blendShape_StruggleBack[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Struggle_Back");
        blendShape_BumpUp[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Bump_Up");
        blendShape_BumpDown[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Bump_Down");
        blendShape_BumpRight[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Bump_Right");
        blendShape_BumpLeft[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Bump_Left");
        blendShape_ImprintsDigestion[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Imprints_Digestion");
        blendShape_ImprintsDigestionMore[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Imprints_Digestion+");
        blendShape_Full_2[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Full_Lower");
        blendShape_Good_Fat[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Good_Fat");
        blendShape_Fat[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Fat");
        blendShape_OtherSqueezed[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Other_Squeezed");
        blendShape_ThighsSqueezed[index] = meshRenderer[index].sharedMesh.GetBlendShapeIndex("Thighs_Squeezed");
        if (body.belly.transform && index == 0)
        {
            body.belly.struggles = new int[10][];
            body.belly.struggles[0] = blendShape_BumpUp;
            body.belly.struggles[1] = blendShape_StruggleUp;
            body.belly.struggles[2] = blendShape_Imprint;
            body.belly.struggles[3] = blendShape_BumpDown;
            body.belly.struggles[4] = blendShape_StruggleDown;
            body.belly.struggles[5] = blendShape_StruggleBack;
            body.belly.struggles[6] = blendShape_BumpRight;
            body.belly.struggles[7] = blendShape_StruggleRight;
            body.belly.struggles[8] = blendShape_BumpLeft;
            body.belly.struggles[9] = blendShape_StruggleLeft;
        }
    }
    /// <summary>
    /// Animation event for steps, at most one per 0.2 seconds. Example with moveSoundMultiplier 1:
    /// a walk plays at volume 0.02 over 16; an apex walk at 0.08 over 32; an apex run at 0.32 over
    /// 64, capped at 80.
    /// </summary>
    public void NewEventMove(int moveType)
    {
        if (footTimer > 0)
        {
            return;
        }
        footTimer = 0.2f;
        float volumeSet = 0.01f * (body.moveSoundMultiplier * 2);
        float distance = 16 * body.moveSoundMultiplier;
        AudioClip clip = null;
        // Type 2 uses the otherSteps clips instead of footsteps.
        if (moveType != 2)
        {
            clip = audios.footsteps[Random.Range(0, audios.footsteps.Length)];
        }
        //Run
        if (moveType == 1)
        {
            distance *= 2;
            volumeSet *= 4;
        }
        //Crouch
        else if (moveType == -1)
        {
            distance *= 0.25f;
            volumeSet *= 0.25f;
        }
        //Holding Feet
        else if (moveType == 2)
        {
            distance *= 1.6f;
            volumeSet *= 4;
            clip = audios.otherSteps[Random.Range(0, audios.otherSteps.Length)];
        }
        if (prey && !player)
        {
            volumeSet *= 0.25f;
        }
        else if (PredatorApex)
        {
            distance *= 2;
            volumeSet *= 4;
            if (moveType < 2)
            {
                // Apex steps play lower in pitch, restored to 1 right after.
                audioSource[0].pitch = 0.84f;
            }
            if (distance > 80)
            {
                distance = 80;
            }
        }
        GameManager.AudioManager(clip, audioSource[0], volumeSet, distance, this);
        if (PredatorApex && audioSource[0].pitch != 1)
        {
            audioSource[0].pitch = 1;
        }
    }
    /// <summary>
    /// Animation event: 0 ends the current idle, −2 marks the moment BellyGurgle waits for to expel
    /// a regurgitated object, 3 advances the animator.
    /// </summary>
    public void NewEventNext(int intValue)
    {
        if (intValue == 0)
        {
            idleTimer = 0;
        }
        else if (intValue == -2)
        {
            if (body.belly.transform == null)
            {
                return;
            }
            body.belly.regurgitate = true;
        }
        else if (intValue == 3)
        {
            animator.SetTrigger(animator_Next);
        }
    }
    /// <summary>
    /// Feeds the animator from measured motion and input, and keeps PositionGroundedLast; for belly
    /// owners it also sets fullness, the belly action pose and the digest particle size and speed.
    /// </summary>
    void AnimationStart()
    {
        //animator movement
        VelocityVector3 = (transform.position - positionPrevious) / Time.deltaTime;
        Velocity = VelocityVector3.magnitude;
        VelocityMovement = new Vector3(VelocityVector3.x, 0, VelocityVector3.z).magnitude;
        positionPrevious = transform.position;

        if (grounded)
        {
            PositionGroundedLast = transform.position;
        }
        float animator_Speed_Value = VelocityMovement;
        float damp;
        if (player)
        {
            // The player animates from input, ignoring tiny values below 0.1.
            animator_Speed_Value = inputMove.magnitude;
            animator_Speed_Value = animator_Speed_Value > 0.1f ? animator_Speed_Value : 0;
            float animator_ItemBack = 0;
            // Selecting a filled slot 0 gives ItemHeld 1, slot 1 gives −1, otherwise 0.
            if (inventory[inventorySelection] != null)
            {
                if (inventorySelection == 0)
                {
                    animator_ItemBack = 1;
                }
                else if (inventorySelection == 1)
                {
                    animator_ItemBack = -1;
                }
            }
            animator.SetFloat(animator_ItemHeld, animator_ItemBack, 0.1f, Time.deltaTime);
        }
        else if (state == State.Idle && !inEffect)
        {
            animator_Speed_Value = 0;
        }
        animator.SetBool(animator_Idle, animator_Speed_Value == 0);
        if (animator.GetBool(animator_Idle) && !controlsDisable && animator.GetFloat(animator_BellyAction) == 0)
        {
            IdleLongCheck();
        }
        animator.SetFloat(animator_Speed, animator_Speed_Value, 0, Time.deltaTime);
        float movementZ = inputMove.y;
        // Damping applies only while moving, so stopping snaps the blend to 0.
        if (inputMove.y == 0)
        {
            damp = 0;
        }
        else
        {
            damp = 0.1f;
        }
        if (run.toggle)
        {
            movementZ = 2;
        }
        animator.SetFloat(animator_MovementZ, movementZ, damp, Time.deltaTime);
        if (inputMove.x == 0)
        {
            damp = 0;
        }
        else
        {
            damp = 0.1f;
        }
        animator.SetFloat(animator_MovementX, inputMove.x, damp, Time.deltaTime);

        animator.SetBool(animator_Crouch, crouchActive);
        if (body.belly.transform)
        {
            animator.SetFloat(animator_Fullness, (meshRenderer[0].GetBlendShapeWeight(blendShape_Full[0]) * 0.01f));
            float animator_BellyActionSet = 0;
            // While gurgling under a lock, reactTimer climbs and the react pose (2) shows once it
            // tops 1 second; afterwards it decays from 1, keeping the pose up to a second longer.
            // Rub (1) only shows when no reaction is active.
            if (body.belly.gurgle && controlsDisable)
            {
                body.belly.reactTimer += Time.deltaTime;
                if (body.belly.reactTimer > 1f)
                {
                    body.belly.reactTimer = 1f;
                    animator_BellyActionSet = 2f;
                }
            }
            else if (body.belly.reactTimer > 0)
            {
                body.belly.reactTimer -= Time.deltaTime;
                animator_BellyActionSet = 2f;
                if (body.belly.reactTimer < 0)
                {
                    body.belly.reactTimer = 0;
                }
            }
            else if (body.belly.rub == true)
            {
                animator_BellyActionSet = 1f;
                body.belly.rub = false;
            }
            animator.SetFloat(animator_BellyAction, animator_BellyActionSet);
            if (body.belly.digestEffect && body.belly.digest)
            {
                float fullWeight = meshRenderer[0].GetBlendShapeWeight(blendShape_Full[0]) * 0.01f;
                var main = body.belly.digestEffect.main;
                // The particles grow and speed up linearly with the Full weight, from the empty
                // values to the maximums.
                main.startSize = Mathf.Lerp(body.belly.digestEffectSize, body.belly.digestEffectSizeMax, fullWeight);
                main.startSpeed = Mathf.Lerp(body.belly.digestEffectSpeed, body.belly.digestEffectSpeedMax, fullWeight);
            }
        }
    }

    /// <summary>
    /// Values are 0–1 and scaled to blend shape weight 0–100; shapes missing from the body mesh are
    /// skipped entirely.
    /// </summary>
    void BlendShapeLerpCoroutine(int[] index, float timeLerp, float value = 1, float timeWait = 0, float timeLerp2 = 0, float value2 = 0)
    {
        if (index[0] == -1)
        {
            return;
        }
        StartCoroutine(BlendShapeLerp(index, timeLerp, value, timeWait, timeLerp2, value2));
    }
    /// <summary>
    /// Lerps linearly from the body mesh's current weight to value over timeLerp, waits timeWait,
    /// then, when timeLerp2 is positive, lerps to value2 and waits timeWait again. The same weight
    /// goes to both meshes, and a phase with time 0 changes nothing.
    /// </summary>
    IEnumerator BlendShapeLerp(int[] index, float timeLerp, float value, float timeWait, float timeLerp2, float value2)
    {
        byte repeat = 0;
        while (repeat < 2)
        {
            if (repeat == 1)
            {
                timeLerp = timeLerp2;
                value = value2;
            }
            float time = 0;
            bool complete = false;
            if (timeLerp > 0)
            {
                float valueCurrent = meshRenderer[0].GetBlendShapeWeight(index[0]);
                while (!complete)
                {
                    time += Time.deltaTime;
                    if (time >= timeLerp)
                    {
                        time = timeLerp;
                        complete = true;
                    }
                    float[] lerpSet = new float[2];
                    // Example: timeLerp 0.2 at time 0.05 weights the start by 0.75 and the target
                    // by 0.25.
                    lerpSet[0] = (timeLerp - time) / timeLerp;
                    lerpSet[1] = time / timeLerp;
                    float lerp = valueCurrent * lerpSet[0] + (value * 100) * lerpSet[1];
                    for (int i = 0; i < meshRenderer.Length; i++)
                    {
                        if (meshRenderer[i] == null || index[i] == -1)
                        {
                            continue;
                        }
                        meshRenderer[i].SetBlendShapeWeight(index[i], lerp);
                    }
                    yield return null;
                }
            }
            if (timeWait > 0)
            {
                yield return new WaitForSeconds(timeWait);
            }
            if (timeLerp2 > 0)
            {
                repeat++;
            }
            else
            {
                repeat = 2;
            }
        }
        yield return null;
    }
    void BlendShapePresetsCoroutine(int condition, float time = 0, float amount = 0, int value = 0)
    {
        StartCoroutine(BlendShapePresets(condition, time, amount, value));
    }
    /// <summary>
    /// Staged belly and face shapes: condition 2 animates swallowing from the mouth down to the
    /// belly, −2 reverses it for regurgitation or burps. value is the number of gulp sounds still
    /// to play.
    /// </summary>
    IEnumerator BlendShapePresets(int condition, float time, float amount, int value)
    {
        // The bulge shapes move twice the change in fullness, at most 1, and the time is split
        // into two stages, three with a lower bulge. Example: target 0.5 from 0.3 with time 3 and
        // a lower bulge gives bulge 0.4 and 1 second per stage.
        void SetBulge(out float bulgeAmount, out float timeLerpTemp)
        {
            bulgeAmount = amount - (meshRenderer[0].GetBlendShapeWeight(blendShape_Full[0]) * 0.01f);
            bulgeAmount *= 2;
            if (bulgeAmount > 1)
            {
                bulgeAmount = 1;
            }
            else if (bulgeAmount < 0)
            {
                bulgeAmount = -bulgeAmount;
            }
            int lerpTimes = 2;
            if (blendShape_BulgeLower[0] != -1)
            {
                lerpTimes += 1;
            }
            timeLerpTemp = time * (1.0f / lerpTimes);
        }
        void SoundLerp()
        {
            // Gulp sounds count down value; the last clip of the eats list is kept for the final
            // gulp. Example: 3 gulps with a lower bulge play random, random, random (value raised
            // back by one), then the last clip.
            if (value != 0)
            {
                AudioClip clip = null;
                if (value > 1)
                {
                    clip = audios.eats[Random.Range(0, audios.eats.Length - 1)];
                }
                else
                {
                    clip = audios.eats[audios.eats.Length - 1];
                }
                GameManager.AudioManager(clip, audioSource[1], 0.2f, 8 * SoundPredatorMultiplier, this);
                value--;
            }
        }
        // Example: bellyRadiusMax 0.005 at amount 0.5 gives radius 0.0025 with its centre raised
        // 0.002; amount 0 gives a tiny radius and no offset.
        void ColliderLerp(float amountSet)
        {
            if (colliderOther == null)
            {
                return;
            }
            float distance = body.belly.bellyRadiusMax * amountSet * 0.8f;
            if (amountSet == 0)
            {
                amountSet = 0.0001f;
                distance = 0;
            }
            colliderOther[0].radius = body.belly.bellyRadiusMax * amountSet;
            colliderOther[0].center = new Vector3(colliderOther[0].center.x, distance, colliderOther[0].center.z);
        }
        if (condition == 2)
        {
            SetBulge(out float bulgeAmount, out float timeLerpTemp);
            SoundLerp();
            BlendShapeLerpCoroutine(blendShape_MouthOpen, timeLerpTemp, bulgeAmount, 0, timeLerpTemp, 0);
            // Each stage starts after 40 percent of the previous one, so the wave overlaps down
            // the body.
            yield return new WaitForSeconds(timeLerpTemp * 0.4f);
            SoundLerp();
            BlendShapeLerpCoroutine(blendShape_Bulge, timeLerpTemp, bulgeAmount, 0, timeLerpTemp, 0);
            yield return new WaitForSeconds(timeLerpTemp * 0.4f);
            if (blendShape_BulgeLower[0] != -1)
            {
                value++;
                SoundLerp();
                BlendShapeLerpCoroutine(blendShape_BulgeLower, timeLerpTemp, bulgeAmount, 0, timeLerpTemp, 0);
                yield return new WaitForSeconds(timeLerpTemp * 0.4f);
            }
            SoundLerp();
            BlendShapeLerpCoroutine(blendShape_Full, timeLerpTemp, amount, 0, 0, 0);
            BlendShapeLerpCoroutine(blendShape_Pleased, 0.4f, 1, 1.6f, 0.8f, 0);
            ColliderLerp(amount);
        }
        else if (condition == -2)
        {
            SetBulge(out float bulgeAmount, out float timeLerpTemp);
            // amount −1 is a burp only: no belly change, a full mouth shape over the whole time.
            if (amount == -1)
            {
                timeLerpTemp = time;
                bulgeAmount = 1;
            }
            else
            {
                ColliderLerp(amount);
                BlendShapeLerpCoroutine(blendShape_Full, timeLerpTemp, amount, 0, 0, 0);
                yield return new WaitForSeconds(timeLerpTemp * 0.4f);
                if (blendShape_BulgeLower[0] != -1)
                {
                    BlendShapeLerpCoroutine(blendShape_BulgeLower, timeLerpTemp, bulgeAmount, 0, timeLerpTemp, 0);
                    yield return new WaitForSeconds(timeLerpTemp * 0.4f);
                }
                BlendShapeLerpCoroutine(blendShape_Bulge, timeLerpTemp, bulgeAmount, 0, timeLerpTemp, 0);
                yield return new WaitForSeconds(timeLerpTemp * 0.4f);
            }
            BlendShapeLerpCoroutine(blendShape_MouthFull, timeLerpTemp, bulgeAmount, 0, timeLerpTemp * 2 + 0.4f, 0);
            BlendShapeLerpCoroutine(blendShape_Burp, timeLerpTemp, 1, timeLerpTemp + 1, 1, 0);
        }
        yield return null;
    }
    /// <summary>
    /// Starts an ingest. It returns when the belly is busy or grabbing is cooling down and starts
    /// the 1-second cooldown, so a failed attempt also waits. For a person it picks a random
    /// reachable target in front and records it as Prey.
    /// </summary>
    void IngestCoroutine(bool item = false)
    {
        if (body.belly.Action || grabTimer > 0)
        {
            return;
        }
        StartCoroutine(TimerDown(1, 1));
        if (item)
        {
            if (inventory[1] == null)
            {
                return;
            }
        }
        else
        {
            // The buffer holds as many colliders as there are registered people.
            Collider[] colliders = new Collider[GameManager.instance.sceneData.preys.Count + GameManager.instance.sceneData.predators.Count];
            List<Person> people = new List<Person>();
            int hits = Physics.OverlapSphereNonAlloc(MidPosition, GrabDistance, colliders, 64);
            for (int i = 0; i < hits; i++)
            {
                if (colliders[i].gameObject == gameObject)
                {
                    continue;
                }
                Person person = colliders[i].GetComponent<Person>();
                if (person.PredatorApex)
                {
                    // Apex characters can only be grabbed when the grabber is not being hunted and
                    // the apex is neither resisting alerts nor locked; a non-apex grabber then
                    // still fails 3 times in 4.
                    if (personData.IsSpotted || person.alertResistTimer > 0.8f || person.controlsDisable || (!PredatorApex && Random.Range(0, 4) > 0))
                    {
                        continue;
                    }
                }
                if (!body.belly.HasSpaceForPrey(this, person))
                {
                    continue;
                }
                Vector3 direction = person.MidPosition - MidPosition;
                float distance = direction.magnitude;
                // Targets must be within 90 degrees of facing and be the first thing a ray on
                // layer mask 73 meets.
                if (Vector3.Angle(direction, transform.forward) > 90)
                {
                    continue;
                }
                if (Physics.Raycast(MidPosition, direction, out RaycastHit hit, distance, 73))
                {
                    if (hit.transform.gameObject != person.gameObject)
                    {
                        continue;
                    }
                    people.Add(person);
                }
            }
            if (people.Count == 0)
            {
                return;
            }
            int i1 = Random.Range(0, people.Count);
            // An AI Bella takes a target's held food instead of eating the target: its key-slot
            // item goes straight into the belly and the food gets Pickup(this, 1) before the item
            // path of Ingest runs.
            if (personName == PersonName.Bella && !player)
            {
                if (people[i1].inventory[1] != null && people[i1].inventory[1].itemtype == Item.ItemType.Food)
                {
                    Item food = people[i1].inventory[1];
                    if (people[i1].inventory[0] != null)
                    {
                        Item item2 = people[i1].inventory[0];
                        body.belly.contains.Add(item2.gameObject);
                        people[i1].inventory[0] = null;
                        item2.Pickup(this, 2);
                    }
                    food.Pickup(this, 1);
                    personData.SetPerson(null);
                    item = true;
                    sightTimer = 8;
                    alertResistTimer = sightTimer;
                }
                else if (personData.person == null || personData.person.gameObject != people[i1].gameObject)
                {
                    if (personData.person != null)
                    {
                        personData.SetPerson(null);
                    }
                    personData.SetPerson(people[i1], PersonOther.Relation.Prey);
                }
            }
            else if (personData.person == null || personData.person.gameObject != people[i1].gameObject)
            {
                if (personData.person != null)
                {
                    personData.SetPerson(null);
                }
                personData.SetPerson(people[i1], PersonOther.Relation.Prey);
            }
        }
        StartCoroutine(Ingest(item));
    }
    /// <summary>
    /// Performs the swallow. A person brings along its carried items and its own belly contents and
    /// makes nearby onlookers panic; an item comes from hand slot 1. The belly is then recomputed,
    /// processing starts or extends, and the swallow shapes play while the eater is locked for 4 or
    /// 1.6 seconds.
    /// </summary>
    IEnumerator Ingest(bool item)
    {
        body.belly.ingest = true;
        animator.SetTrigger(animator_Eat);
        int gulps = 2;
        int capacityTemp = 0;
        float idleTime = 1.6f;
        if (!item)
        {
            idleTime = 4;
            gulps = 3;
            if (personName == PersonName.Ligeska)
            {
                // A Ligeska already over 40 percent prey without belly_B first digests everything
                // in 0.1 seconds, shows the lower fullness shape and opens a 32-second belly_B
                // window before swallowing.
                if (body.belly.preyAmount > body.belly.capacity * 0.4f && !body.belly.belly_B)
                {
                    Person personTemp = personData.person;
                    DigestionCoroutine(0.1f);
                    float amount = Mathf.Clamp01((meshRenderer[0].GetBlendShapeWeight(blendShape_Full[0]) * 0.01f) * 2);
                    BlendShapeLerpCoroutine(blendShape_Full_2, 1.6f, amount, 24, 8);
                    StartCoroutine(TimerDown(2, PATROLDESTINATIONTIMER));
                    while (body.belly.digest)
                    {
                        yield return null;
                    }
                    // Digestion clears a Prey relation, so the target is restored to finish this
                    // swallow.
                    if (personData.person == null)
                    {
                        personData.person = personTemp;
                    }
                }
            }
            // The eater drops its own hand items before swallowing.
            DropItems();
            body.belly.contains.Add(personData.person.gameObject);
            capacityTemp += personData.person.body.capacity;
            if (personData.person.body.belly.transform != null)
            {
                // Everything the swallowed person had eaten moves into this belly, counted in
                // capacityTemp for Process.
                for (int i = 0; i < personData.person.body.belly.contains.Count; i++)
                {
                    if (personData.person.body.belly.contains[i].TryGetComponent<Person>(out Person person))
                    {
                        capacityTemp += person.body.capacity;
                        person.PickUp(this, 2);
                    }
                    else if (personData.person.body.belly.contains[i].TryGetComponent<Item>(out Item item2))
                    {
                        capacityTemp += item2.capacity;
                        item2.Pickup(this, 2);
                    }
                    body.belly.contains.Add(personData.person.body.belly.contains[i]);
                }
                personData.person.body.belly.contains.Clear();
                personData.person.body.belly.CapacityCheck(personData.person);
            }
            // The target's hand items, slots 0 and 1, are swallowed with it.
            for (int i = 0; i < personData.person.inventory.Length - 1; i++)
            {
                if (personData.person.inventory[i] == null)
                {
                    continue;
                }
                body.belly.contains.Add(personData.person.inventory[i].gameObject);
                capacityTemp += personData.person.inventory[i].capacity;
                personData.person.inventory[i].Pickup(this, 2);
                personData.person.inventory[i] = null;
            }
            personData.person.PickUp(this, 2);

            Collider[] colliders = new Collider[GameManager.instance.sceneData.preys.Count + GameManager.instance.sceneData.predators.Count];
            // Onlookers within 32 units panic when facing the eater within the view angle or
            // closer than 8, with nothing on layer mask 9 between; apex onlookers never panic.
            int hits = Physics.OverlapSphereNonAlloc(MidPosition, PATROLDESTINATIONTIMER, colliders, 64);
            for (int i = 0; i < hits; i++)
            {
                if (colliders[i].gameObject == gameObject || colliders[i].gameObject == personData.person.gameObject)
                {
                    continue;
                }
                Person person = colliders[i].GetComponent<Person>();
                if (!person.PredatorApex)
                {
                    if (!PredatorApex)
                    {
                        // A non-apex eater only scares non-predators and skips trapped, dead,
                        // locked or already panicking ones.
                        if (predator && person.predator)
                        {
                            continue;
                        }
                        else if (person.state == State.Trapped || person.state == State.Dead || person.controlsDisable || person.panic)
                        {
                            continue;
                        }
                    }
                    Vector3 direction = person.HeadPosition - MidPosition;
                    if (Vector3.Angle(person.body.headTransform.forward, -direction) < SIGHTANGLE || direction.magnitude < 8)
                    {
                        if (!Physics.Raycast(MidPosition, direction, direction.magnitude, 9))
                        {
                            person.Panic(this);
                        }
                    }
                }
            }
            personData.SetPerson(null);
        }
        else
        {
            if (inventory[1] == null)
            {
                yield return null;
                yield break;
            }
            body.belly.contains.Add(inventory[1].gameObject);
            capacityTemp += inventory[1].capacity;
            inventory[1].Pickup(this, 2);
            inventory[1] = null;
        }
        StateChange(State.Idle, idleTime);

        body.belly.CapacityCheck(this);

        // Process extends an ongoing digestion; on a first meal it leaves process at −1, so the
        // timer is then set straight to its full length and a gurgle timer starts.
        body.belly.Process(capacityTemp);
        if (body.belly.process == -1)
        {
            body.belly.process = 0;
            body.belly.digestTimer = body.belly.digestTimerMax;
            body.belly.gurgleTimer = body.belly.GurgleTimeSet();
        }

        body.belly.checkTimer = body.belly.CheckTimeSet();
        // Eating while hungry ends hunger for 8 seconds until Digestion adds the meal's time.
        if (body.belly.hungry)
        {
            body.belly.hungerTimer = 8;
            body.belly.hungry = false;
        }
        // Swallow shapes span 3 seconds with one gulp sound per stage.
        BlendShapePresetsCoroutine(2, 3, body.belly.capacityBulgeAmount, gulps);
        BlendShapeLerpCoroutine(blendShape_Amused, 0.8f, 1, 5, 5, 0);
        GameManager.instance.InventoryUpdateUI(this);
        // The rest of the animation waits until only 0.4 seconds of the lock remain.
        while (idleTimer > 0.4f)
        {
            yield return null;
        }
        animator.SetTrigger(animator_Next);
        BlendShapeLerpCoroutine(blendShape_TongueUp, 0.4f, 1, 0, 0.4f, 0);
        yield return new WaitForSeconds(0.4f);
        body.belly.ingest = false;
        yield return null;
    }



    /// <summary>
    /// Runs the belly each LateUpdate: pins contents to the belly, counts the digest and gurgle
    /// timers while processing, expels leftovers on the check timer otherwise, and runs hunger.
    /// Nothing advances while a belly action runs or the owner is trapped.
    /// </summary>
    void BellyCheck()
    {
        // Every contained object is moved to the particle effect's position each frame, and the
        // stomach UI is refreshed.
        void Racking()
        {
            for (int i = 0; i < body.belly.contains.Count; i++)
            {
                body.belly.contains[i].transform.position = body.belly.digestEffect.transform.position;
            }
            GameManager.instance.StomachUpdateUI(this, false);
        }
        if (body.belly.transform == null)
        {
            return;
        }
        Racking();
        if (body.belly.Action || state == State.Trapped)
        {
            return;
        }
        if (body.belly.process != -1)
        {
            if (body.belly.digestTimer > 0)
            {
                body.belly.digestTimer -= Time.deltaTime;
                // Above 1 second left, gurgle sounds play every 2–7 seconds and the gurgle timer
                // runs.
                if (body.belly.digestTimer > 1)
                {
                    body.belly.soundTimer -= Time.deltaTime;
                    if (body.belly.soundTimer <= 0)
                    {
                        body.belly.soundTimer = body.belly.SoundGurgleTimeSet;
                        GameManager.AudioManager(audios.bellyGurgles[Random.Range(0, audios.bellyGurgles.Length)], audioSource[2], 0.1f, 8 * SoundPredatorMultiplier, this);
                    }
                    if (body.belly.gurgleTimer > 0)
                    {
                        float timerDownTemp = 0.4f;
                        float timerDownTempBalance = timerDownTemp;
                        // Crazy food after the first 20 percent of digestion, or an ongoing
                        // vibrate, adds 2–4 to the countdown rate from fullness × 8 and sets
                        // Vibrate. Example: 1000 of 2000 gives 4.
                        if ((body.belly.problemCrazy && body.belly.digestTimer / body.belly.digestTimerMax < 0.8f) || animator.GetBool(animator_Vibrate))
                        {
                            float rangedProblem = (float)body.belly.capacityCurrent / body.belly.capacity * 8;
                            if (rangedProblem < 2)
                            {
                                rangedProblem = 2;
                            }
                            else if (rangedProblem > 4)
                            {
                                rangedProblem = 4;
                            }
                            timerDownTemp += rangedProblem;
                            animator.SetBool(animator_Vibrate, true);
                        }
                        if (body.belly.gurgleActiveTimer > 0 && !animator.GetBool(animator_Vibrate))
                        {
                            body.belly.gurgleActive = true;
                            if (body.belly.rub)
                            {
                                body.belly.gurgleActiveTimer -= Time.deltaTime * 0.4f;
                            }
                            // Active struggles build the timer at 1 to 2.2 times real time,
                            // problem adding 0.4 each; otherwise it decays at real time, and
                            // rubbing drains it a further 0.4.
                            if (body.belly.struggleActiveCount > 0)
                            {
                                float timer = 1;
                                if (body.belly.problem > 0)
                                {
                                    timer += body.belly.problem * 0.4f;
                                    if (timer > 2.2f)
                                    {
                                        timer = 2.2f;
                                    }
                                }
                                body.belly.gurgleActiveTimer += Time.deltaTime * timer;
                            }
                            else
                            {
                                body.belly.gurgleActiveTimer -= Time.deltaTime;
                                if (body.belly.gurgleActiveTimer < 0)
                                {
                                    body.belly.gurgleActiveTimer = 0;
                                }
                            }
                            // The bonuses stack. Example: 50 adds 1.6 and 0.8 to the base 0.4, a
                            // rate of 2.8; 25 gives 1.2, or 0.96 while rubbing.
                            if (body.belly.gurgleActiveTimer > 48)
                            {
                                timerDownTemp += 1.6f;
                                if (body.belly.gurgleActiveTimer > 64)
                                {
                                    body.belly.gurgleActiveTimer = 64;
                                }
                            }
                            if (body.belly.gurgleActiveTimer > 20)
                            {
                                timerDownTemp += 0.8f;
                            }
                            else if (body.belly.gurgleActiveTimer > 8)
                            {
                                timerDownTemp += 0.4f;
                            }
                        }
                        else
                        {
                            body.belly.gurgleActive = false;
                        }
                        if (body.belly.rub)
                        {
                            timerDownTemp *= 0.8f;
                        }
                        // Rubbing can never slow the countdown below the base 0.4.
                        if (timerDownTemp < timerDownTempBalance)
                        {
                            timerDownTemp = timerDownTempBalance;
                        }
                        body.belly.gurgleTimer -= Time.deltaTime * timerDownTemp;
                    }
                    else
                    {
                        // A lapsed gurgle timer is refilled and a regurgitation attempt starts;
                        // its busy flag stops this branch repeating.
                        body.belly.gurgleTimer = body.belly.GurgleTimeSet();
                        BellyGurgleCoroutine(1);
                    }
                }
            }
            else
            {
                // A finished digest timer starts the final gurgle, which then calls Digestion.
                BellyGurgleCoroutine();
            }
            body.belly.Process(0, true);
            if (!audioSource[2].isPlaying)
            {
                // Processing sounds grow louder and carry further as process approaches 1.
                GameManager.AudioManager(audios.bellyProcesses[Random.Range(0, audios.bellyProcesses.Length)], audioSource[2], body.belly.process * 0.16f, body.belly.process * 8, this);
            }
        }
        else if (body.belly.contains.Count > 0)
        {
            if (body.belly.checkTimer > 0)
            {
                body.belly.checkTimer -= Time.deltaTime;
            }
            else
            {
                body.belly.checkTimer = body.belly.CheckTimeSet();
                // With nothing processing, leftovers are expelled on the check timer.
                BellyGurgleCoroutine(2);
            }
        }
        if (body.belly.hungerTimer > 0)
        {
            if (body.belly.process == -1)
            {
                // Hunger only counts down while the belly is not processing.
                body.belly.hungerTimer -= Time.deltaTime;
                body.belly.hungry = false;
            }
        }
        else
        {
            if (!body.belly.hungry)
            {
                body.belly.hungerTimer = 0;
                body.belly.hungerNoiseTimer = 0;
                body.belly.hungry = true;
            }
            if (body.belly.hungerNoiseTimer > 0)
            {
                body.belly.hungerNoiseTimer -= Time.deltaTime;
            }
            else
            {
                float timer = Body.Belly.HUNGER_NOISE_TIME;
                float rangeMax = timer * 0.8f;
                // Hungry characters rumble every 3.2–28.8 seconds.
                body.belly.hungerNoiseTimer = Random.Range(timer - rangeMax, timer + rangeMax);
                GameManager.AudioManager(audios.bellyHungers[Random.Range(0, audios.bellyHungers.Length)], audioSource[2], 0.2f, 16 * SoundPredatorMultiplier, this);
            }
        }
    }
    /// <summary>
    /// Ignored near the end of digestion, once the gurgle timer has run out, during belly actions,
    /// with no visible bulge, or while vibrating.
    /// </summary>
    public void StruggleCoroutine(Person prey, int direction = -1)
    {
        if (body.belly.digestTimer <= 0.8f || body.belly.gurgleTimer <= 0 || body.belly.Action || body.belly.capacityBulgeAmount == 0 || animator.GetBool(animator_Vibrate))
        {
            return;
        }
        StartCoroutine(Struggle(prey, direction));
    }
    /// <summary>
    /// One struggle: picks a bulge shape by direction, plays it and shortens the gurgle timer by an
    /// amount scaled by prey size, belly strength and randomness. It counts as active for 0.6
    /// seconds.
    /// </summary>
    IEnumerator Struggle(Person prey, int direction)
    {
        body.belly.struggleActiveCount++;
        if (body.belly.gurgleActiveTimer == 0)
        {
            body.belly.gurgleActiveTimer = 0.8f;
        }
        // Example: prey 100 in belly 2000 gives 0.0625, raised to 0.2; a player makes it 0.28,
        // randomised to 0.056–0.504 seconds off the gurgle timer.
        float timerDownTemp = prey.body.capacity / (body.belly.capacity * 0.8f);
        if (timerDownTemp < 0.2f)
        {
            timerDownTemp = 0.2f;
        }
        timerDownTemp -= body.belly.strength * timerDownTemp;
        if (prey.player)
        {
            timerDownTemp *= 1.4f;
        }
        //struggle/gurgle speed with randomness
        float rangeMax = timerDownTemp * 0.8f;
        timerDownTemp = Random.Range(timerDownTemp - rangeMax, timerDownTemp + rangeMax);
        if (direction == -1)
        {
            direction = Random.Range(0, 4);
        }
        int smallChance = Random.Range(0, 101);
        int struggleIndex = 0;
        // Direction 0 maps to the up group, 1 down, 3 right, 2 left.
        if (direction == 0)
        {
            struggleIndex = 0;
        }
        else if (direction == 1)
        {
            struggleIndex = 3;
        }
        else if (direction == 3)
        {
            struggleIndex = 6;
        }
        else if (direction == 2)
        {
            struggleIndex = 8;
        }

        // Prey larger than a quarter of the belly, in integer division, sometimes struggle harder:
        // 91–98 of 0–100 moves to the next shape with 1.6 times the effect, and 99–100 picks the
        // imprint or a whole-body animation (10 top, 11 bottom) and may drop the eater's items.
        // Example: a belly of 2000 needs prey over 500.
        if (smallChance > 90 && prey.body.capacity > body.belly.capacity / 4)
        {
            if (smallChance > 90 && smallChance <= 98)
            {
                struggleIndex++;
                if (direction == 1)
                {
                    struggleIndex += Random.Range(0, 2);
                }
                timerDownTemp *= 1.6f;
            }
            else if (smallChance > 98 && smallChance <= 100)
            {
                if (direction == 0)
                {
                    struggleIndex = Random.Range(0, 2) == 0 ? struggleIndex + 2 : 10;
                }
                else if (direction == 1)
                {
                    struggleIndex = 11;
                }
                else
                {
                    struggleIndex++;
                }
                if (Random.Range(0, 2) == 0)
                {
                    DropItems();
                }
            }
        }
        // Missing shapes are skipped by walking forward through the table, wrapping at the end,
        // for up to nine steps.
        if (struggleIndex <= 9)
        {
            int i = 9;
            while (body.belly.struggles[struggleIndex][0] == -1 && i > 0)
            {
                i--;
                struggleIndex++;
                if (struggleIndex > 9)
                {
                    struggleIndex = 0;
                }
            }
        }
        // Bulge strength follows fullness × 1.6, kept within 0.16–1.
        float amountTemp = (meshRenderer[0].GetBlendShapeWeight(blendShape_Full[0]) * 0.01f) * 1.6f;
        if (amountTemp < 0.16f)
        {
            amountTemp = 0.16f;
        }
        else if (amountTemp > 1)
        {
            amountTemp = 1;
        }
        // A shape still moving from an earlier struggle is not restarted; it pushes in 0.2 seconds
        // and recovers in 0.4.
        if (struggleIndex <= 9 && meshRenderer[0].GetBlendShapeWeight(body.belly.struggles[struggleIndex][0]) == 0)
        {
            BlendShapeLerpCoroutine(body.belly.struggles[struggleIndex], Body.Belly.PUSH_TIME, amountTemp, 0, Body.Belly.RECOVER_TIME, 0);
            if (personName == PersonName.Tulpy)
            {
                animator.SetTrigger(animator_StruggleTop);
            }
        }
        else if (struggleIndex == 10)
        {
            animator.SetTrigger(animator_StruggleTop);
        }
        else if (struggleIndex == 11)
        {
            animator.SetTrigger(animator_StruggleBottom);
        }

        smallChance = Random.Range(0, 81);
        // Roughly 1 in 81 struggles draws a spoken reaction when the face is at rest.
        if (smallChance == 0 && meshRenderer[0].GetBlendShapeWeight(blendShape_Unpleased[0]) == 0 && meshRenderer[0].GetBlendShapeWeight(blendShape_Talk[0]) == 0)
        {
            BlendShapeLerpCoroutine(blendShape_Unpleased, 0.1f, 1, 1.2f, 0.4f, 0);
            BlendShapeLerpCoroutine(blendShape_Talk, 0.1f, 0.4f, 0, 0.4f, 0);
            GameManager.AudioManager(audios.reactions[Random.Range(0, audios.reactions.Length)], audioSource[1], 1, 24, this);
        }
        if (struggleIndex == 2 || Random.Range(0, 16) == 0)
        {
            AudioClip clip = prey.audios.struggles[Random.Range(0, prey.audios.struggles.Length)];
            GameManager.AudioManager(clip, prey.audioSource[0], 0.16f, 8, this);
        }
        if (body.belly.gurgleTimer > 0)
        {
            body.belly.gurgleTimer -= timerDownTemp;
            if (body.belly.gurgleTimer <= 0)
            {
                body.belly.gurgleTimer = 0;
            }
        }
        yield return new WaitForSeconds(0.6f);
        body.belly.struggleActiveCount--;
        yield return null;
    }
    public void BellyGurgleCoroutine(int intValue = 0)
    {
        StartCoroutine(BellyGurgle(intValue));
    }
    /// <summary>
    /// Sets the gurgle flag and wobbles the Full shape for 1.6–2.4 seconds with gurgle sounds. Then
    /// 0 starts Digestion, 1 tries to regurgitate, and 2 expels leftovers.
    /// </summary>
    IEnumerator BellyGurgle(int intValue)
    {
        void SoundBurp()
        {
            GameManager.AudioManager(audios.burps[Random.Range(0, audios.burps.Length)], audioSource[1], 1, 40 * SoundPredatorMultiplier, this);
        }
        body.belly.gurgle = true;
        float timer = 0;
        float timeSet = Random.Range(1.6f, 2.4f);
        float timer2 = 0;
        float lerpTime = 0.05f;
        float timerBellySound = 0;
        float fullness = meshRenderer[0].GetBlendShapeWeight(blendShape_Full[0]) * 0.01f;
        // The Full shape swings 0.04 around its current weight, 0.16 for a Ligeska, twice per
        // 0.05-second period.
        float fullnessLerp = fullness > 0.04f ? fullness - 0.04f : fullness + 0.04f;
        if (personName == PersonName.Ligeska)
        {
            fullnessLerp = fullness > 0.16f ? fullness - 0.16f : fullness + 0.16f;
        }
        bool complete = false;
        // A regurgitation attempt lasts half again as long and locks the character for its
        // duration plus 1 second.
        if (intValue == 1)
        {
            DropItems();
            timeSet *= 1.5f;
            BlendShapeLerpCoroutine(blendShape_Unpleased, 1, 1, timeSet, 3, 0);
            StateChange(State.Idle, timeSet + 1);
        }
        while (!complete)
        {
            timer += Time.deltaTime;
            timer2 += Time.deltaTime;
            timerBellySound -= Time.deltaTime;
            if (timerBellySound <= 0)
            {
                AudioClip clipTemp = audios.bellyGurgles[Random.Range(0, audios.bellyGurgles.Length)];
                timerBellySound = Random.Range(clipTemp.length * 0.8f, clipTemp.length + 0.4f);
                GameManager.AudioManager(clipTemp, audioSource[2], 0.4f, 16 * SoundPredatorMultiplier, this);
            }
            if (timer2 >= lerpTime)
            {
                timer2 = 0;
                BlendShapeLerpCoroutine(blendShape_Full, lerpTime * 0.5f, fullnessLerp, 0, lerpTime * 0.5f, fullness);
            }
            if (timer >= timeSet)
            {
                complete = true;
            }
            yield return null;
        }
        if (intValue == 0)
        {
            DigestionCoroutine();
        }
        else
        {
            if (intValue == 1)
            {
                Component escapedFromBelly = body.belly.Regurgitate();
                if (escapedFromBelly != null)
                {
                    animator.SetTrigger(animator_Regurgitate);
                    // A successful roll locks for 16 seconds; the expulsion waits up to 10 seconds
                    // for the animation event flag from NewEventNext.
                    StateChange(State.Idle, PATROLDESTINATIONTIMER * 0.5f);
                    BlendShapeLerpCoroutine(blendShape_EyesClosed, 3, 1, 7, 5, 0);
                    BlendShapeLerpCoroutine(blendShape_Unpleased, 1, 1, 8, 3, 0);
                    body.belly.regurgitate = false;
                    int capacityTemp = 0;
                    float timeAnimation = 10;
                    while (timeAnimation > 0)
                    {
                        timeAnimation -= Time.deltaTime;
                        if (body.belly.regurgitate)
                        {
                            body.belly.regurgitate = false;
                            GameManager.AudioManager(audios.vomits[Random.Range(0, audios.vomits.Length)], audioSource[1], 1, 24 * SoundPredatorMultiplier, this);
                            body.belly.contains.Remove(escapedFromBelly.gameObject);
                            // The object leaves contains and the belly shrinks before it reappears
                            // 0.16 seconds later outside.
                            body.belly.CapacityCheck(this);
                            BlendShapePresetsCoroutine(-2, 0.16f, body.belly.capacityBulgeAmount);
                            yield return new WaitForSeconds(0.16f);
                            if (escapedFromBelly is Person)
                            {
                                Person person = (Person)escapedFromBelly;
                                person.PickUp(this, -2);
                                capacityTemp = person.body.capacity;
                            }
                            else if (escapedFromBelly is Item)
                            {
                                Item item = (Item)escapedFromBelly;
                                item.Pickup(this, -2);
                                capacityTemp = item.capacity;
                            }
                            break;
                        }
                        yield return null;
                    }
                    if (body.belly.process != -1)
                    {
                        // Process recomputes the digest time from what remains, passing the
                        // expelled capacity as the share for moving the timer.
                        body.belly.Process(capacityTemp, true);
                    }
                    body.belly.gurgleActiveTimer = 0;
                    // Waits until 4 seconds of the lock remain before advancing the animation.
                    yield return new WaitForSeconds(idleTimer - 4);
                    animator.SetTrigger(animator_Next);
                    body.belly.reactTimer = 0;
                }
                else
                {
                    // A failed roll is just a burp and cuts the struggle build-up to 40 percent.
                    BlendShapePresetsCoroutine(-2, 0.08f, -1);
                    SoundBurp();
                    body.belly.gurgleActiveTimer *= 0.4f;
                }
            }
            else if (intValue == 2)
            {
                // Only digested persons and non-person objects may be expelled; there is a 1-in-4
                // chance of a second one 0.15 seconds later.
                List<int> allowableSet = new List<int>();
                for (int i = 0; i < body.belly.contains.Count; i++)
                {
                    if (body.belly.contains[i].TryGetComponent<Person>(out Person person))
                    {
                        if (person.digested)
                        {
                            allowableSet.Add(i);
                        }
                    }
                    else
                    {
                        allowableSet.Add(i);
                    }
                }
                int index = Random.Range(0, allowableSet.Count);
                index = allowableSet[index];
                GameObject[] itemTempGameobject = new GameObject[2];
                itemTempGameobject[0] = body.belly.contains[index];
                allowableSet.Remove(index);
                if (allowableSet.Count > 0 && Random.Range(0, 4) == 0)
                {
                    index = Random.Range(0, allowableSet.Count);
                    index = allowableSet[index];
                    itemTempGameobject[1] = body.belly.contains[index];
                }
                for (int i = 0; i < itemTempGameobject.Length; i++)
                {
                    if (itemTempGameobject[i] == null)
                    {
                        break;
                    }
                    if (i > 0)
                    {
                        yield return new WaitForSeconds(0.15f);
                    }
                    if (itemTempGameobject[i].TryGetComponent<Person>(out Person person))
                    {
                        person.PickUp(this, -2);
                    }
                    else if (itemTempGameobject[i].TryGetComponent<Item>(out Item item))
                    {
                        item.Pickup(this, -2);
                    }
                    body.belly.contains.Remove(itemTempGameobject[i]);
                }
                body.belly.CapacityCheck(this);
                BlendShapePresetsCoroutine(-2, 0.04f, body.belly.capacityBulgeAmount, 0);
                SoundBurp();
            }
        }

        body.belly.gurgleActiveTimer = 0;

        body.belly.gurgle = false;
        yield return null;
    }
    public void DigestionCoroutine(float time = -1)
    {
        StartCoroutine(Digestion(time));
    }
    /// <summary>
    /// Digests the whole contents: every object gets Belly.Digest, the Full shape eases down to the
    /// new bulge, fat shapes grow and hunger and energy are rewarded. It stops early if the eater
    /// becomes trapped or dead.
    /// </summary>
    IEnumerator Digestion(float time)
    {
        body.belly.digest = true;
        body.belly.digestEffect.Play();
        if (GameManager.quality > 0)
        {
            body.belly.physics.enabled = true;
        }
        body.belly.CapacityCheck(this);
        body.belly.gurgleActive = false;
        BlendShapeLerpCoroutine(blendShape_Pleased, 0.2f, 1, 0.4f, 0.4f, 0);
        float gainsFromPrey = body.belly.preyAmount;
        float gainsFromFood = body.belly.foodAmount;
        if (personName == PersonName.Tulpy)
        {
            gainsFromFood /= 4;
            gainsFromPrey /= 4;
        }
        // Example: an apex with body 180 and 100 prey plus 20 food gets (5 + 100) / 180 × 0.6 ≈
        // 0.35 for Good_Fat and (20 + 25) / 180 × 0.4 = 0.1 for Fat.
        float gainsBody = ((gainsFromFood / 4) + gainsFromPrey) / body.capacity * 0.6f;
        float gainsBody2 = (gainsFromFood + (gainsFromPrey / 4)) / body.capacity * 0.4f;
        if (gainsBody > 40)
        {
            gainsBody = 40;
        }
        if (gainsBody2 > 16)
        {
            gainsBody2 = 16;
        }
        if (personData.relation == PersonOther.Relation.Prey)
        {
            personData.SetPerson(null);
        }
        // 8 to 16 seconds by fill measured before digesting. Example: 1000 of 2000 gives 12
        // seconds; a positive time argument overrides it.
        float timerMax = (8 * ((float)body.belly.capacityCurrent / body.belly.capacity)) + 8;
        // Backwards, because Digest removes books and paper from contains.
        for (int i = body.belly.contains.Count - 1; i >= 0; i--)
        {
            body.belly.Digest(body.belly.contains[i]);
        }
        body.belly.CapacityCheck(this);

        if (time > 0)
        {
            timerMax = time;
        }
        float bellyFullAmount = meshRenderer[0].GetBlendShapeWeight(blendShape_Full[0]);
        BlendShapeLerpCoroutine(blendShape_Full, timerMax, body.belly.capacityBulgeAmount);
        BlendShapeLerpCoroutine(blendShape_Amused, 1, 1, timerMax + 5, 1);
        float timer = timerMax;
        float timerSound = 0;
        bool set1 = false, set2 = false;
        while (timer > 0 && state != State.Trapped && state != State.Dead)
        {
            // At 80 percent of the time, bellies at least 30 percent full with prey over 0.3 of
            // belly capacity show digestion imprints, stronger over 60 and 0.6. Example: one prey
            // of 100 in a belly of 2000 is 0.05, so none.
            if (!set1 && timer <= timerMax * 0.8f)
            {
                set1 = true;
                float preyPercentage = gainsFromPrey / body.belly.capacity;
                if (bellyFullAmount >= 30 && preyPercentage > 0.3f)
                {
                    BlendShapeLerpCoroutine(blendShape_ImprintsDigestion, timer * 0.4f, 1, 0, timer * 0.4f);
                    if (bellyFullAmount >= 60 && preyPercentage > 0.6f)
                    {
                        BlendShapeLerpCoroutine(blendShape_ImprintsDigestionMore, timer * 0.4f, 1, 0, timer * 0.4f);
                    }
                }
            }
            else if (!set2 && timer <= timerMax * 0.5f)
            {
                // At half time the fat shapes start growing toward their current weight plus the
                // gains over the remaining half.
                set2 = true;
                BlendShapeLerpCoroutine(blendShape_Good_Fat, timerMax * 0.5f, ((meshRenderer[0].GetBlendShapeWeight(blendShape_Good_Fat[0]) * 0.01f) + gainsBody));
                BlendShapeLerpCoroutine(blendShape_Fat, timerMax * 0.5f, ((meshRenderer[0].GetBlendShapeWeight(blendShape_Fat[0]) * 0.01f) + gainsBody2));
            }

            if (!audioSource[2].isPlaying)
            {
                float percentage = timer / timerMax;
                GameManager.AudioManager(audios.bellyDigest[Random.Range(0, audios.bellyDigest.Length)], audioSource[2], 0.16f * percentage, 8 * SoundPredatorMultiplier * percentage, this);
            }
            timerSound -= Time.deltaTime;
            timer -= Time.deltaTime;
            yield return null;
        }
        audioSource[2].Stop();
        if (!PredatorApex || GameManager.hard)
        {
            // Example: 100 prey into body 100 gives 0.5, capped to 0.24 extra speed.
            body.belly.energyGain += ((gainsFromFood / 2) + gainsFromPrey) / body.capacity * 0.5f;
            if (body.belly.energyGain > 0.24f)
            {
                body.belly.energyGain = 0.24f;
            }
        }
        float preyAmountTemp = 8;
        float foodAmountTemp = 8;
        if (!PredatorApex)
        {
            foodAmountTemp = 24;
        }
        else if (gainsFromPrey != 0)
        {
            body.belly.hungerTimer += 64;
        }
        // Example: an apex with body 180 digesting 100 prey and no food gets 64 + 800 / 180 × 100
        // ≈ 508 seconds until hungry again.
        body.belly.hungerTimer += ((gainsFromFood * foodAmountTemp) + (gainsFromPrey * preyAmountTemp)) / body.capacity * 100;
        body.belly.ProcessingComplete();
        body.belly.physics.enabled = false;
        body.belly.digestEffect.Stop();
        body.belly.digest = false;
        yield return null;
    }
}
