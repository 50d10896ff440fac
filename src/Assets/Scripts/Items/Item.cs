/*
 * Represents a world object that can be carried, thrown, eaten, used as a key or opened as a door.
 * Awake caches the components, fills in the display name, measures the collider for drop spacing
 * and randomly turns food into apple variants. Pickup moves the item between the world and a
 * Person's inventory slot, and uses `holder` to track who has it. SoundImpact later reads `holder`
 * to credit the noise to that person. Doors open through OpenDoorCoroutine, which starts the
 * rotation and handle coroutines and also opens any linked door.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Item : MonoBehaviour
{
    /// <summary>
    /// Members after an explicit value continue from it, so Classroom2 is 102, Classroom7 is 202,
    /// StorageRoom is 107 and Library is 206; Null is 0.
    /// </summary>
    public enum ItemIndex
    {
        Null,
        Classroom1 = 101, Classroom2, Classroom3, Classroom4, Classroom5,
        Classroom6 = 201, Classroom7, Classroom8,
        SecurityRoom = 106, StorageRoom,
        PrincipleOffice = 204, NurseOffice, Library,
        Kitchen = 99, PowerRoom = 98, JanitorRoom = 97,
        Entrance = 1, Restroom1 = 109, Restroom2 = 209, RestroomB = 91, TheatreRoom = 108
    }
    public enum ItemType
    {
        Null,
        Key, Food, Door, Bone, Book, Paper
    }
    public ItemType itemtype;
    public ItemIndex itemIndex;
    [HideInInspector] public ItemIndex inroomIndex;
    [Tooltip("Manually name gameobjects that should share the same name")]
    public new string name;
    [Tooltip("Can the item be picked up")]
    public bool interactable = true;
    [Tooltip("If eaten, how much space does this take up")]
    public int capacity;
    [Tooltip("For doors: negative or positive rotation")]
    public bool negativeRotation;
    [Tooltip("How far can this item be heard if dropped")]
    public float loudness = 32;
    /// <summary>
    /// Awake picks an entry through imageIndex for food variants, so the array needs at least four
    /// sprites on food items.
    /// </summary>
    public Sprite[] image = new Sprite[1];
    public Audios audio = new Audios();
    /// <summary>
    /// OpenDoor opens this door in the same call, so paired doors swing together.
    /// </summary>
    public Item itemLinked;
    /// <summary>
    /// Typed as Component because food items hold a SkinnedMeshRenderer and all other items hold a
    /// MeshRenderer.
    /// </summary>
    [HideInInspector] public Component meshRenderer;
    Collider collider;
    Rigidbody rigidbody;
    AudioSource audioSource;
    [HideInInspector] public Person holder;
    
    [HideInInspector] public int imageIndex;
    /// <summary>
    /// Set only for Food, Key, Bone and Book items with a sphere or box collider, and left at 0
    /// otherwise; Pickup adds it to the drop distance.
    /// </summary>
    [HideInInspector] public float sideLongest;
    public float Mass {
        get
        {
            return rigidbody.mass;
        }
        set
        {
            rigidbody.mass = value;
        }
    }
    void Awake()
    {
        if (itemtype != ItemType.Food)
        {
            meshRenderer = GetComponent<MeshRenderer>();
        }
        else
        {
            meshRenderer = GetComponent<SkinnedMeshRenderer>();
        }
        collider = GetComponent<Collider>();
        if (TryGetComponent(out Rigidbody rig))
        {
            rigidbody = rig;
        }
        if (TryGetComponent(out AudioSource sauce))
        {
            audioSource = sauce;
        }
        
        // Bones take the root object's name, which gives every bone under one skeleton the same
        // name.
        if (name == "")
        {
            if (itemtype == ItemType.Bone)
            {
                name = transform.root.name;
            }
            else
            {
                name = transform.name;
            }
        }
        if (itemtype == ItemType.Food || itemtype == ItemType.Key || itemtype == ItemType.Bone || itemtype == ItemType.Book)
        {
            if (collider is SphereCollider sphere)
            {
                // Uses the diameter with a small margin, e.g. radius 0.1 gives 0.201. The box
                // branch uses world-space bounds and so includes scale.
                sideLongest = sphere.radius * 2.01f;
            }
            else if (collider is BoxCollider box)
            {
                sideLongest = box.bounds.size.x;
                if (box.bounds.size.y > sideLongest)
                {
                    sideLongest = box.bounds.size.y;
                }
                if (box.bounds.size.z > sideLongest)
                {
                    sideLongest = box.bounds.size.z;
                }
            }
            if (itemtype == ItemType.Food)
            {
                // Integer range 0 to 100 inclusive: 72–79 makes a small apple (8 in 101), 80–96 a
                // green one (17), 97–100 a crazy one (4), and anything else keeps the default.
                int chance = Random.Range(0, 101);
                if (chance >= 72 && chance < 80)
                {
                    imageIndex = 3;
                    name = "Small Apple";
                    gameObject.name = "Apple (Small)";
                    // Mathf.RoundToInt rounds halves to even, so capacity 5 becomes 2 and capacity
                    // 3 becomes 2.
                    capacity = Mathf.RoundToInt(capacity / 2f);
                    transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
                }
                else if (chance >= 80 && chance < 97)
                {
                    imageIndex = 1;
                    name = "Green Apple";
                    gameObject.name = "Apple (Green)";
                    ColorChange(new Color(0.20f, 0.80f, 0.20f));
                }
                else if (chance >= 97)
                {
                    imageIndex = 2;
                    name = "Crazy Apple";
                    gameObject.name = "Apple (Crazy)";
                    ColorChange(new Color(0.4f, 0, 0.65f));
                    StartCoroutine(AppleCrazyFX());
                }
            }
        }
    }
    /// <summary>
    /// intValue selects the action: 1 holds the item, 2 holds it but empties the slot and hides it,
    /// -1 drops it in front of the person, and -2 drops it visibly and pushes it forward. Modes 2
    /// and -2 reuse 1 and -1 through a recursive call with repeat set.
    /// </summary>
    public void Pickup(Person person, int intValue = -1, bool repeat = false)
    {
        MeshRenderer modelRenderer = null;
        SkinnedMeshRenderer skinnedModelRend = null;
        if (meshRenderer is MeshRenderer meshRend)
        {
            modelRenderer = meshRend;
        }
        else if (meshRenderer is SkinnedMeshRenderer skinRend)
        {
            skinnedModelRend = skinRend;
        }
        int i = 0;
        // Keys go in slot 0, and so does every item held by Tulpy. Everything else goes in slot 1.
        if (itemtype != ItemType.Key && person.personName != Person.PersonName.Tulpy)
        {
            i = 1;
        }
        Vector3 insertDir = person.transform.forward;
        if (intValue == 1)
        {
            rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
            rigidbody.isKinematic = true;
            collider.enabled = false;
            interactable = false;

            // Takes the item away from a previous holder, and that person's UI refreshes, before
            // the new person takes it.
            if (holder != null && holder.inventory[i] == this)
            {
                holder.inventory[i] = null;
                GameManager.instance.InventoryUpdateUI(holder);
            }
            if (person.inventory[i] != null)
            {
                // The item already in the slot is dropped first; its own drop clears the slot and
                // refreshes the UI.
                person.inventory[i].Pickup(person, -1);
            }
            person.inventory[i] = this;
            holder = person;
        }
        else if (intValue == 2)
        {
            Pickup(person, 1, true);
            person.inventory[i] = null;

            if (modelRenderer != null)
            {
                modelRenderer.enabled = false;
            }
            else if (skinnedModelRend != null)
            {
                skinnedModelRend.enabled = false;
            }
        }
        else if (intValue == -1)
        {
            collider.enabled = true;
            rigidbody.isKinematic = false;
            rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
            // A repeat drop leaves the slot alone, because mode 2 already cleared it and the slot
            // may now hold another item.
            if (repeat == false)
            {
                person.inventory[i] = null;
            }
            // Bones and Null items stay unpickable after being dropped.
            switch (itemtype)
            {
                case ItemType.Null:
                    break;
                case ItemType.Bone:
                    break;
                default:
                    interactable = true;
                    break;
            }
            bool overridePosition = false;
            // The drop distance is the item's size plus the person's radius, plus either 100 times
            // the other collider's radius or 1%. For example, 0.2 + 0.3 with no other collider
            // gives 0.505.
            float pointDetect = sideLongest + person.RadiusCurrent;
            if (person.colliderOther[0] != null)
            {
                pointDetect += (person.colliderOther[0].radius * 100);
            }
            else
            {
                pointDetect += (pointDetect * .01f);
            }
            Vector3 startPoint = person.HeadPosition;
            // A normal drop starts at hand height along the body's forward direction. A repeat
            // drop, or a person with no hand, starts at the head and faces the head's direction.
            if (!repeat && person.body.handTransform[i] != null)
            {
                startPoint = new Vector3(person.transform.position.x,
                person.body.handTransform[i].position.y, person.transform.position.z);
            }
            else
            {
                overridePosition = true;
                insertDir = person.body.headTransform.forward;
            }
            // If something on the masked layers blocks that distance, a normal drop is placed just
            // above the person's head, half a radius forward. A head-based drop goes behind the
            // person's middle instead.
            if (Physics.Raycast(startPoint, insertDir, pointDetect, 265))
            {
                if (!overridePosition)
                {
                    startPoint = new Vector3(person.transform.position.x,
                    person.transform.position.y + person.HeightCurrent + sideLongest, person.transform.position.z);
                    pointDetect = person.RadiusCurrent * .5f;
                }
                else
                {
                    startPoint = person.MidPosition;
                    insertDir = -person.transform.forward;
                }
            }
            transform.position = startPoint + (insertDir * (pointDetect));
        }
        else if (intValue == -2)
        {
            Pickup(person, -1, true);
            if (modelRenderer != null)
            {
                modelRenderer.enabled = true;
            }
            else if (skinnedModelRend != null)
            {
                skinnedModelRend.enabled = true;
            }
            // VelocityChange ignores mass, so 4/mass gives lighter items more speed, clamped to
            // 0.1–4. Mass 2 gives 2, mass 0.5 is capped at 4 and mass 50 is raised to 0.1.
            // insertDir is this call's body forward direction.
            float force = (4 / rigidbody.mass);
            if (force > 4)
            {
                force = 4;
            }
            else if (force < .1f)
            {
                force = 0.1f;
            }
            rigidbody.AddForce(insertDir * force, ForceMode.VelocityChange);
        }
        // Runs for every mode, including the nested calls, so the UI may refresh more than once.
        GameManager.instance.InventoryUpdateUI(person);
    }
    /// <summary>
    /// A colour sets _Color and turns the blend on. Passing null only sets the blend to 0, which
    /// removes any tint. Renderer.material gives this renderer its own material instance.
    /// </summary>
    public void ColorChange(Color? color = null)
    {
        float colorBlend = 0;
        if (meshRenderer is SkinnedMeshRenderer skinnedRend)
        {
            if (color != null)
            {
                colorBlend = 1;
                skinnedRend.material.SetColor("_Color", (Color)color);

            }
            skinnedRend.material.SetFloat("_Color_Blend", colorBlend);
        }
        else if (meshRenderer is MeshRenderer meshRend)
        {
            if (color != null)
            {
                colorBlend = 1;
                meshRend.material.SetColor("_Color", (Color)color);

            }
            meshRend.material.SetFloat("_Color_Blend", colorBlend);
        }
    }
    public void CheckDoorLocked()
    {
        // Skipped on hard difficulty and for non-keys. A key is looked up in roomsLocked by its
        // own itemIndex and tinted while that room is locked.
        if (GameManager.hard || itemtype != ItemType.Key)
        {
            return;
        }
        if (GameManager.instance.sceneData.roomsLocked[itemIndex].locked)
        {
            ColorChange(new Color(0.4f, 0, 0.65f));
        }
        else
        {
            ColorChange();
        }
    }
    public void SoundImpact(Person person = null)
    {
        // The first impact after being released credits the noise to the last holder and then
        // clears the link.
        if (holder != null)
        {
            person = holder;
            holder = null;
        }
        // Volume scales with loudness over 64, so the default 32 plays at 0.5; loudness also goes
        // through as the hearing range. The impacts array must hold at least one clip.
        float valuePercentage = loudness / 64;
        GameManager.AudioManager(audio.impacts[Random.Range(0, audio.impacts.Length)], audioSource, valuePercentage, loudness, person);
    }
    public void SetForce(Vector3 direction, float amount)
    {
        // VelocityChange makes amount a speed change regardless of mass.
        rigidbody.AddForce(direction * amount, ForceMode.VelocityChange);
    }
    public void OpenDoorCoroutine(Item item = null, bool instant = false, Person person = null, bool open = true)
    {
        // A door that is opening or already open is no longer interactable, so further calls
        // return here.
        if (!interactable)
        {
            return;
        }
        if (!open)
        {
            // The locked-door rattle plays only while GameManager's soundDoorTimer is 0.
            // DoorTimerSound is started alongside it, so that timer gates repeated rattles.
            if (GameManager.instance.soundDoorTimer == 0)
            {
                GameManager.AudioManager(GameManager.instance.audioExtras.doorSounds[2], audioSource, .6f, 40, person);
                StartCoroutine(GameManager.instance.DoorTimerSound(1));
                StartCoroutine(OpenDoorHandleFX(0));
            }
        }
        else
        {
            StartCoroutine(OpenDoor(item, instant, person));
        }
    }
    IEnumerator OpenDoor(Item item, bool instant, Person person)
    {
        // Cleared before opening the linked door, so a door that links back sees this one as not
        // interactable and does not recurse.
        interactable = false;
        float timer = 0;
        bool complete = false;
        int sign = 1;
        if (negativeRotation)
        {
            sign = -1;
        }
        Vector3 eulerAngles = transform.eulerAngles;
        if (itemLinked != null && itemLinked.interactable)
        {
            itemLinked.OpenDoorCoroutine(null, instant, person);
        }
        if (!instant)
        {
            GameManager.AudioManager(GameManager.instance.audioExtras.doorSounds[0], audioSource, .4f, 24, person);
            GameManager.instance.sceneData.DoorUnlocked(item);
            StartCoroutine(OpenDoorHandleFX(1));
            yield return new WaitForSeconds(.4f);
            GameManager.AudioManager(GameManager.instance.audioExtras.doorSounds[1], audioSource, .8f, 64, person);
        }
        else
        {
            // An instant open skips the sounds, the unlock and the handle turn, and finishes the
            // swing in one frame.
            timer = 1;
        }
        while (!complete)
        {
            timer += Time.deltaTime;
            if (timer >= 1)
            {
                timer = 1;
                complete = true;
            }
            // Turns the door about z from its starting angle by up to 85° over one second; timer
            // 0.5 gives 42.5°, negated when negativeRotation is set.
            transform.eulerAngles = new Vector3(eulerAngles.x, eulerAngles.y, eulerAngles.z + (85 * (timer * sign)));
            yield return null;
        }
        yield return null;
    }
    IEnumerator OpenDoorHandleFX(int type)
    {
        // Needs the handle to be the second child of the first child.
        Transform handle = transform.GetChild(0).GetChild(1);
        Vector3 eulerAngles = handle.localEulerAngles;
        float time = 0;
        float timeSet = 0.2f;
        float angleMax = 32;
        int loops = 1;
        int value = 1;
        // Type 1 swings the handle once to 32° over 0.2 s and back. Type 0 rattles it twice to 4°
        // over 0.08 s each way.
        if (type == 0)
        {
            loops = 2;
            timeSet = 0.08f;
            angleMax = 4;
        }
        while (loops > 0)
        {
            // time climbs to timeSet, then runs back down to 0, which ends one loop.
            time += Time.deltaTime * value;
            if (time <= 0)
            {
                loops -= 1;
                time = 0;
                value = 1;
            }
            else if (time >= timeSet)
            {
                time = timeSet;
                value = -1;
            }
            float angle = Mathf.Lerp(0, angleMax, time / timeSet);
            handle.transform.localEulerAngles = new Vector3(eulerAngles.x, eulerAngles.y + angle, eulerAngles.z);
            yield return null;
        }
        yield return null;
    }
    IEnumerator AppleCrazyFX()
    {
        Vector3 scale = transform.localScale;
        float randomScale = 0;
        // Only food reaches here, so meshRenderer is a SkinnedMeshRenderer.
        SkinnedMeshRenderer skinRend = (SkinnedMeshRenderer)meshRenderer;
        // Jitters the scale by up to ±0.016 each frame until blend shape 0 gets a weight, then
        // restores the original scale.
        while (skinRend.GetBlendShapeWeight(0) == 0)
        {
            randomScale = Random.Range(-.016f, .016f);
            transform.localScale = new Vector3(scale.x + randomScale, scale.y + randomScale, scale.z + randomScale);
            yield return null;
        }
        transform.localScale = scale;
        yield return null;
    }
}
/// <summary>
/// Serializable so the clip list can be edited inside Item's inspector.
/// </summary>
[System.Serializable]
public class Audios
{
    public AudioClip[] impacts;
}
