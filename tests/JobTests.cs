// One test for each job the game offers, played through the example's scenes and commands.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test drives the game only through Game commands, waits and frames, then reads state back
/// through Play and the shared statics; every one ends by requiring Engine.errors to still be 0, so
/// an error logged anywhere in the run fails it.
/// </summary>
public class JobTests
{
    [Fact]
    public void BootLoadsTheSaveAndShowsTheMenu()
    {
        // The trailing strings have the key=value form of the save lines checked later in this
        // class, so the boot starts from a save holding a sensitivity of 80 and three clears for
        // predator 2.
        Play.Start(1, false, "sensitivity=80", "predator_2_cleared_amount=3");
        Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(80, GameManager.sensitivityLook);
        // A stored 80 shows as 4 on the look slider; the pause test goes the other way, clicking
        // SensitivityAdjust 4 and finding sensitivity=80 in the save.
        Assert.Equal(4, GameManager.userInterfaceData.lookSensitivity.value);
        // The number in the key picks the entry: predator_2_cleared_amount=3 lands in
        // gameProgress[2], and the list still holds five entries.
        Assert.Equal(3, Game.Manager.gameProgress[2].cleared);
        Assert.Equal(5, Game.Manager.gameProgress.Count);
        Assert.False(Game.Manager.canvasScreenSpace.gameObject.activeSelf);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void StartingARoundBuildsTheSchoolAndSpawnsPeople()
    {
        Game game = Play.Round();
        Assert.True(Play.Shown(game, "screen: Loading"));
        Assert.Equal(1, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        SceneData scene = Play.Scene;
        Assert.True(scene.roomsLocked[Item.ItemIndex.Entrance].locked);
        // The Null entry is left out of the count; nine rooms start unlocked here, while the
        // hard-mode round expects 5.
        Assert.Equal(5 + 4, scene.roomsLocked.Count(room => room.Key != Item.ItemIndex.Null && !room.Value.locked));
        // A door whose room is already unlocked can no longer be used.
        Item openDoor = Object.FindObjectsByType<Item>(FindObjectsSortMode.None).First(item => item.itemtype == Item.ItemType.Door && !scene.roomsLocked[item.itemIndex].locked);
        Assert.False(openDoor.interactable);
        Assert.Contains(Object.FindObjectsByType<Item>(FindObjectsSortMode.None), item => item.itemtype == Item.ItemType.Key && item.inroomIndex == Item.ItemIndex.PrincipleOffice);
        Assert.Contains(Object.FindObjectsByType<Item>(FindObjectsSortMode.None), item => item.name == "Crumbled Paper");
        Assert.True(Object.FindObjectsByType<Item>(FindObjectsSortMode.None).Count(item => item.itemtype == Item.ItemType.Food) >= 4);
        Assert.Single(scene.predators);
        Assert.Equal(7, scene.preys.Count);
        Assert.True(Play.Player.player);
        Assert.True(GameManager.userInterfaceData.game.gameObject.activeInHierarchy);
        Assert.True(Game.Manager.start);
        Assert.Equal(0, Engine.errors);
        game = Play.Start();
        // school is captured before the entry is replaced, so the wrapper runs the scene's own
        // builder rather than itself, then leaves only the PrincipleOffice and Kitchen places in
        // itemLocations.
        System.Action school = Engine.scenes[1];
        Engine.scenes[1] = () =>
        {
            school();
            SceneData few = Object.FindAnyObjectByType<SceneData>();
            few.itemLocations = few.itemLocations.Where(place => place.itemIndex == Item.ItemIndex.PrincipleOffice || place.itemIndex == Item.ItemIndex.Kitchen).ToArray();
        };
        game.Command("click LoadSceneClick 1");
        game.Wait(0.5f);
        // With too few places the round logs that it couldn't find a location, yet still spawns
        // all 7 preys, and that log must not raise Engine.errors.
        Assert.True(Play.Shown(game, "log: ERROR: Couldn't find location"));
        Assert.Equal(7, Play.Scene.preys.Count);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void ThePlayerWalksRunsCrouchesAndTurns()
    {
        Game game = Play.Round(1);
        game.Wait(1);
        Person player = Play.Player;
        // The player faces along +x, which is yaw 90; holding Mouse X at 1 for 1.5 s turns about
        // 90 degrees, to about 180, and the opposite input brings it back to about 90.
        Play.Place(player, new Vector3(44, 0, -2), new Vector3(60, 0, -2));
        game.Command("Mouse X 1 1.5");
        Assert.InRange(player.transform.eulerAngles.y, 175, 185);
        game.Command("Mouse X -1 1.5");
        Assert.InRange(player.transform.eulerAngles.y, 85, 95);
        // Only the x change is measured, which is the forward distance because the player was just
        // turned back to face +x.
        float Moved(string command)
        {
            float x = player.transform.position.x;
            game.Command(command);
            return player.transform.position.x - x;
        }
        float walk = Moved("MoveZ 1 1");
        // One second of walking covers 2.5 to 3.2 m; running must cover 1.5 to 2 times that, and
        // crouching 0.4 to 0.7 times, from the key or the on-screen joystick alike.
        Assert.InRange(walk, 2.5f, 3.2f);
        Assert.InRange(Moved("MoveZ 1 Run 1 1"), walk * 1.5f, walk * 2);
        game.Command("Crouch 1 0.1");
        Assert.True(player.IsCrouchActive);
        Assert.InRange(Moved("MoveZ 1 1"), walk * 0.4f, walk * 0.7f);
        Assert.InRange(Moved("joystick 0 0 1 1"), walk * 0.4f, walk * 0.7f);
        // Moving must not lift or sink the player from the floor at height 0.
        Assert.InRange(player.transform.position.y, -0.05f, 0.05f);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void TouchButtonsCrouchAndShowTheirState()
    {
        Game game = Play.Start(1, true);
        game.Command("click LoadSceneClick 1");
        game.Wait(1.5f);
        Assert.True(GameManager.joystick[0].transform.parent.gameObject.activeInHierarchy);
        // Touch button 0 crouches and touch button 1 runs, and each shows its state on touchButton
        // one index higher, coloured colorSelected.
        game.Command("click TouchButtonAction 0");
        game.Wait(0.1f);
        Assert.True(Play.Player.IsCrouchActive);
        Assert.Equal(Game.Manager.colorSelected, GameManager.userInterfaceData.touchButton[1].color);
        // The stick is pushed forward before the run button and centred again at the end, so the
        // held value does not carry into later frames.
        game.Command("joystick 0 0 1");
        game.Command("click TouchButtonAction 1");
        game.Wait(0.5f);
        Assert.True(Play.Player.IsRunning);
        Assert.Equal(Game.Manager.colorSelected, GameManager.userInterfaceData.touchButton[2].color);
        game.Command("joystick 0 0 0");
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void HandsPickUpSwitchAndDrop()
    {
        Game game = Play.Round(1);
        game.Wait(1.5f);
        Person player = Play.Player;
        Item key = Play.Lying(Item.ItemType.Key);
        Play.Approach(game, key);
        Assert.True(Play.Shown(game, "prompt: [F]: Pick up"));
        game.Command("Interact 1 0.1");
        // The key fills hand 0 and the paper hand 1, each named on screen; the key's first image
        // is shown on its hand slot.
        Assert.Same(key, player.inventory[0]);
        Assert.True(Play.Shown(game, "hand 0: " + key.name));
        Assert.Same(key.image[0], GameManager.userInterfaceData.itemUIImage[0].sprite);
        Item paper = Play.Lying(Item.ItemType.Paper);
        Play.Approach(game, paper);
        game.Command("Interact 1 0.1");
        Assert.Same(paper, player.inventory[1]);
        Assert.True(Play.Shown(game, "hand 1: Crumbled Paper"));
        // With hand 1 selected, facing the key's door offers Switch rather than unlocking.
        game.Command("Toggle 1 0.1");
        Assert.Equal(1, player.inventorySelection);
        Play.Approach(game, Play.Door(key.itemIndex));
        Assert.True(Play.Shown(game, "prompt: [Q]: Switch"));
        game.Command("Mouse Y 1 1");
        game.Wait(2);
        // After looking with Mouse Y and waiting, Interact empties hand 1: the paper can be picked
        // up again and lies between 0 and 0.3 m high.
        game.Command("Interact 1 0.1");
        game.Wait(1);
        Assert.Null(player.inventory[1]);
        Assert.True(paper.interactable);
        Assert.InRange(paper.transform.position.y, 0, 0.3f);
        AudioSource impact = paper.GetComponent<AudioSource>();
        // The fall plays the paper's first impact clip, heard as far as its loudness.
        Assert.Same(paper.audio.impacts[0], impact.clip);
        Assert.Equal(paper.loudness, impact.maxDistance);
        // Clicking an inventory button is the other way to pick a hand.
        game.Command("click InventoryButtonSelect 0");
        Assert.Equal(0, player.inventorySelection);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void TheMatchingKeyOpensItsDoorAndEnoughDoorsBringTheExitKey()
    {
        Game game = Play.Round(1);
        game.Wait(1.5f);
        Person player = Play.Player;
        Item key = Play.UsefulKeys()[0];
        Assert.Equal(new Color(0.4f, 0, 0.65f), Play.MaterialValue(key, "_Color"));
        Play.Approach(game, key);
        game.Command("Interact 1 0.1");
        // A locked door of another room is tried for only 0.04 s: its child 0, child 1 part turns,
        // but the room stays locked.
        Item other = Object.FindObjectsByType<Item>(FindObjectsSortMode.None).First(item => item.itemtype == Item.ItemType.Door && item.itemIndex != key.itemIndex && Play.Scene.roomsLocked[item.itemIndex].locked);
        Play.Approach(game, other);
        game.Command("Interact 1 0.04");
        Assert.NotEqual(0, other.transform.GetChild(0).GetChild(1).localEulerAngles.y);
        Assert.True(Play.Scene.roomsLocked[other.itemIndex].locked);
        Item door = Play.Door(key.itemIndex);
        Play.Approach(game, door);
        // The matching door offers Unlock door; 1.5 s lets it swing to 80 to 90 degrees from
        // Euler(270, 0, 0), after which it can no longer be used and the key's _Color_Blend is 0.
        Assert.True(Play.Shown(game, "prompt: [F]: Unlock door"));
        game.Command("Interact 1 0.1");
        game.Wait(1.5f);
        Assert.False(Play.Scene.roomsLocked[key.itemIndex].locked);
        Assert.False(door.interactable);
        Assert.InRange(Quaternion.Angle(door.transform.rotation, Quaternion.Euler(270, 0, 0)), 80, 90);
        Assert.Equal(0f, Play.MaterialValue(key, "_Color_Blend"));
        Item exitKey = Play.Field<Item>(Play.Scene, "keyExit");
        Assert.False(exitKey.gameObject.activeSelf);
        // Each pass unlocks with the first key UsefulKeys gives at that moment, and the loop ends
        // only once doorsUnlocked reaches doorsToUnlockForKey; the exit key then appears inside a
        // room that is still locked.
        while (Play.Scene.doorsUnlocked < Play.Scene.doorsToUnlockForKey)
        {
            Play.Unlock(game, Play.UsefulKeys()[0]);
        }
        Assert.True(exitKey.gameObject.activeInHierarchy);
        Assert.True(Play.Scene.roomsLocked[exitKey.inroomIndex].locked);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void ReachingTheFinishEscapesRecordsProgressAndSaves()
    {
        Game game = Play.Round(1);
        game.Wait(1.5f);
        Play.OpenExit(game);
        Assert.False(Play.Scene.roomsLocked[Item.ItemIndex.Entrance].locked);
        // At the 2.5 to 3.2 m a second the walking test allows, 1.5 s towards -x from x = 1 ends
        // between x = -2.75 and -3.8.
        Play.Place(Play.Player, new Vector3(1, 0, 0), new Vector3(-5, 0, 0));
        game.Command("MoveZ 1 1.5");
        Assert.True(Play.Shown(game, "screen: You Have Escaped"));
        // 5 s later the game is back in the menu with one clear for predator 1 saved;
        // bool.ToString gives the capitalised True in the second line.
        game.Wait(5);
        Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(1, Game.Manager.gameProgress[1].cleared);
        string[] save = File.ReadAllLines(Play.SaveFile);
        Assert.Contains("predator_1_cleared_amount=1", save);
        Assert.Contains("predator_1_cleared_by_some_student=True", save);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void APredatorIdlesPatrolsSeesChasesAndSwallows()
    {
        Game game = Play.Round(1);
        Person predator = Play.Predator;
        Person player = Play.Player;
        System.Collections.Generic.HashSet<Person.State> seen = new System.Collections.Generic.HashSet<Person.State>();
        bool patrolledPaths = false;
        bool foundYou = false;
        // At most 90 / Engine.step frames are played, stopping early once the player is Trapped,
        // and each frame's predator state is recorded.
        for (int frame = 0; frame < 90 / Engine.step && player.state != Person.State.Trapped; frame++)
        {
            game.Frame();
            seen.Add(predator.state);
            patrolledPaths |= predator.state == Person.State.Patrol && predator.patrolPathsDestination.Count > 0;
            // foundYou needs a frame where the predator's target is the player while its private
            // effectCallTimer is above 0.
            foundYou |= predator.personData.person == player && Play.Field<float>(predator, "effectCallTimer") > 0;
        }
        // OrderBy sorts by enum value, so the set must hold exactly Idle, Patrol and Chase,
        // written in that order.
        Assert.Equal(new[] { Person.State.Idle, Person.State.Patrol, Person.State.Chase }, seen.OrderBy(state => state));
        Assert.True(patrolledPaths);
        Assert.True(foundYou);
        Assert.Equal(Person.State.Trapped, player.state);
        Assert.Contains(player.gameObject, predator.body.belly.contains);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void TheEatenPlayerStrugglesAndIsThrownUpOrDigested()
    {
        Game game = Play.Round(1);
        Play.Caught(game);
        Person predator = Play.Predator;
        Assert.True(GameManager.userInterfaceData.itemUIImage2[0].gameObject.activeInHierarchy);
        // Interact is held from 8.5 s on until the player leaves Trapped or Time.time reaches 300,
        // and released afterwards so it does not stay held.
        game.Wait(8.5f);
        Input.SetAxis("Interact", 1);
        bool upset = false;
        while (Play.Player.state == Person.State.Trapped && Time.time < 300)
        {
            game.Frame();
            upset |= predator.body.belly.gurgleActive;
        }
        Input.SetAxis("Interact", 0);
        Assert.True(Play.Shown(game, "prompt: [F]: Struggle"));
        Assert.True(upset);
        // Either ending passes: a dead player returns to scene 0 after one more Interact;
        // otherwise the player is out of the belly with its collider enabled again.
        if (Play.Player.state == Person.State.Dead)
        {
            game.Wait(2);
            game.Command("Interact 1 0.1");
            game.Wait(1);
            Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        }
        else
        {
            Assert.DoesNotContain(Play.Player.gameObject, predator.body.belly.contains);
            Assert.True(Play.Player.GetComponent<Collider>().enabled);
        }
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void APredatorDigestsGainsWeightAndVomitsKeysAndBones()
    {
        Game game = Play.Round(5);
        game.Wait(1.5f);
        Item key = Play.Lying(Item.ItemType.Key);
        Play.Approach(game, key);
        // The key is picked up before the catch so it is swallowed too: capacityCurrent is the
        // player's capacity plus the key's.
        game.Command("Interact 1 0.1");
        Play.Caught(game);
        Person predator = Play.Predator;
        Person.Body.Belly belly = predator.body.belly;
        Assert.Contains(key.gameObject, belly.contains);
        Assert.Equal(Play.Player.body.capacity + key.capacity, belly.capacityCurrent);
        Assert.True(belly.digestTimer > 0);
        SkinnedMeshRenderer model = predator.transform.GetChild(0).GetComponent<SkinnedMeshRenderer>();
        float hunger = belly.hungerTimer;
        bool digesting = false;
        // The loop waits, up to Time.time 400, for the key to become interactable again; by then
        // the player is dead, Good_Fat is above 0, hungerTimer has grown and process is -1.
        while (!key.interactable && Time.time < 400)
        {
            game.Frame();
            digesting |= belly.digest && belly.digestEffect.isPlaying;
        }
        Assert.True(digesting);
        Assert.Equal(Person.State.Dead, Play.Player.state);
        Assert.True(model.GetBlendShapeWeight(model.sharedMesh.GetBlendShapeIndex("Good_Fat")) > 0);
        Assert.True(belly.hungerTimer > hunger);
        Assert.Equal(-1, belly.process);
        Assert.DoesNotContain(key.gameObject, belly.contains);
        Item paper = Play.Lying(Item.ItemType.Paper);
        Item apple = Play.Lying(Item.ItemType.Food);
        // Paper and apple are put straight into contains and digested by one direct
        // DigestionCoroutine(1) call: the paper is deactivated and the apple's itemtype becomes
        // Null.
        belly.contains.AddRange(new[] { paper.gameObject, apple.gameObject });
        predator.DigestionCoroutine(1);
        Assert.False(paper.gameObject.activeSelf);
        Assert.Equal(Item.ItemType.Null, apple.itemtype);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void APlayerWithABellyEatsAStudentAndFoodAndRubsTheBelly()
    {
        Game game = Play.Round(1, "playerIndex 1", "predatorIndex 3");
        Person player = Play.Player;
        Assert.Equal(Person.PersonName.Bella, player.personName);
        Assert.True(Play.Shown(game, "stomach: 100%"));
        game.Wait(1);
        // Two Crouch presses 0.1 s apart turn crouching on and then off.
        game.Command("Crouch 1 0.1");
        Assert.True(player.IsCrouchActive);
        game.Wait(0.1f);
        game.Command("Crouch 1 0.1");
        Assert.False(player.IsCrouchActive);
        // Play continues until the belly can eat and the player is not spotted; the meter then
        // reads 50%.
        Play.Survive(game, () => player.body.belly.CanEat && !player.personData.IsSpotted);
        Assert.True(Play.Shown(game, "stomach: 50%"));
        game.Command("Toggle 1 0.1");
        game.Wait(0.2f);
        game.Command("Toggle 1 0.1");
        Assert.Equal(2, player.inventorySelection);
        // The nearest active student that is neither player nor predator; the player is set 1.2 m
        // in front of it, facing it, and 5 s after Interact it is in the belly.
        Person student = Play.Scene.preys.Where(prey => !prey.player && prey.IsActiveInPlay && !prey.predator).OrderBy(prey => Vector3.Distance(prey.transform.position, player.transform.position)).First();
        Play.Place(player, student.transform.position + student.transform.forward * 1.2f, student.transform.position);
        game.Command("Interact 1 0.1");
        game.Wait(5);
        Assert.Contains(student.gameObject, player.body.belly.contains);
        Item apple = Play.Lying(Item.ItemType.Food);
        Play.Approach(game, apple);
        game.Command("Interact 1 0.1");
        Assert.Same(apple, player.inventory[1]);
        game.Wait(0.3f);
        Assert.True(Play.Shown(game, "prompt: [F]: Eat"));
        game.Command("Interact 1 0.1");
        game.Wait(3);
        Assert.Contains(apple.gameObject, player.body.belly.contains);
        // Once the apple is eaten, holding Interact for 1 s more offers Rub belly.
        game.Command("Interact 1 1");
        Assert.True(Play.Shown(game, "prompt: [F]: Rub belly"));
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void PauseStopsTimeShowsTipsAndSettingsAndReturnsToTheMenu()
    {
        Game game = Play.Round(1);
        game.Wait(1.5f);
        game.Command("Menu 1 0.1");
        Assert.True(Game.Manager.pause);
        // Pausing stops time at scale 0 and replaces the game UI with the pause screen.
        Assert.Equal(0, Time.timeScale);
        Assert.True(GameManager.userInterfaceData.gamePaused.activeSelf);
        Assert.False(GameManager.userInterfaceData.game.gameObject.activeSelf);
        // The tip counter is reached from tipText's grandparent through child 1 and its child 0;
        // TipsUpdate moves it from 1 / 14 to 2 / 14.
        TMPro.TextMeshProUGUI counter = GameManager.userInterfaceData.tipText.transform.parent.parent.GetChild(1).GetChild(0).GetComponent<TMPro.TextMeshProUGUI>();
        Assert.Equal("1 / 14", counter.text);
        Assert.True(Play.Shown(game, "tip: " + GameManager.Tips.tip[0]));
        game.Command("click TipsUpdate");
        Assert.Equal("2 / 14", counter.text);
        game.Command("click SensitivityAdjust 4");
        float time = Time.time;
        Vector3 position = Play.Player.transform.position;
        // With time stopped, a second of MoveZ changes neither Time.time nor the player's
        // position.
        game.Command("MoveZ 1 1");
        Assert.Equal(time, Time.time);
        Assert.Equal(position, Play.Player.transform.position);
        game.Command("Menu 1 0.1");
        Assert.False(Game.Manager.pause);
        Assert.Equal(1, Time.timeScale);
        game.Command("click MainMenuReturn");
        game.Wait(0.5f);
        Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Assert.Contains("sensitivity=80", File.ReadAllLines(Play.SaveFile));
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void AKeyMarkerShowsAfterThreeMinutesWithoutAKeyAndHidesNearby()
    {
        Game game = Play.Round(1);
        GameObject marker = Play.Scene.keyRenderer;
        // The marker must still be hidden past 170 s of round time and appear between 180 and 200
        // s.
        Play.Survive(game, () => Play.Scene.gameTime > 170);
        Assert.False(marker.activeSelf);
        Play.Survive(game, () => marker.activeSelf);
        Assert.InRange(Play.Scene.gameTime, 180, 200);
        // The key nearest the marker lies in an unlocked room but opens a locked one, and the
        // marker sits at its x to 3 decimal places.
        Item key = Object.FindObjectsByType<Item>(FindObjectsSortMode.None).Where(item => item.itemtype == Item.ItemType.Key).OrderBy(item => Vector3.Distance(item.transform.position, marker.transform.position)).First();
        Assert.True(Play.Scene.roomsLocked[key.itemIndex].locked);
        Assert.False(Play.Scene.roomsLocked[key.inroomIndex].locked);
        Assert.Equal(key.transform.position.x, marker.transform.position.x, 3);
        // The player is set at floor height, 2 m along +x from the marker and facing it; within
        // 0.1 s the marker hides.
        Play.Place(Play.Player, marker.transform.position + Vector3.right * 2 - Vector3.up * marker.transform.position.y, marker.transform.position);
        game.Wait(0.1f);
        Assert.False(marker.activeSelf);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void BellsRingUntilLunchTimeAndTheModesChangeTheRound()
    {
        Game game = Play.Round(1, "predatorIndex 88");
        // predatorIndex 88 gives 2 predators and 10 preys; hard mode turns fog on, leaves 4 people
        // and 5 unlocked rooms, and plays its first ambience clip.
        Assert.Equal(2, Play.Scene.predators.Count);
        Assert.Equal(10, Play.Scene.preys.Count);
        game = Play.Round(1, "hard true");
        Assert.True(RenderSettings.fog);
        Assert.Equal(4, Play.Scene.preys.Count + Play.Scene.predators.Count);
        Assert.Equal(5, Play.Scene.roomsLocked.Count(room => room.Key != Item.ItemIndex.Null && !room.Value.locked));
        game.Wait(1);
        Assert.Same(Game.Manager.audioExtras.hardModeAmbience[0], Game.Manager.audioSource.clip);
        game = Play.Round(1);
        // Past 481 s the first bell plays and gameTimeInterval is 1; past 480 * 3 - 1 = 1439 s the
        // predator takes the player at (4, 0, 2) as its Prey within 2 s.
        Play.Survive(game, () => Play.Scene.gameTime > 481);
        Assert.Same(Game.Manager.audioExtras.bell[0], Game.Manager.audioSource.clip);
        Assert.Equal(1, Play.Field<int>(Play.Scene, "gameTimeInterval"));
        Play.Survive(game, () => Play.Scene.gameTime > 480 * 3 - 1);
        Play.Place(Play.Player, new Vector3(4, 0, 2), Vector3.zero);
        game.Wait(2);
        Assert.Same(Play.Player, Play.Predator.personData.person);
        Assert.Equal(Person.PersonOther.Relation.Prey, Play.Predator.personData.relation);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void FootstepsCarryByGaitAndAlertAPredator()
    {
        Game game = Play.Round(1);
        Person predator = Play.Predator;
        Person player = Play.Player;
        Vector3 behind = Vector3.zero;
        Play.Survive(game, () =>
        {
            // behind is worked out inside the condition, so it is 9 m back from the predator at
            // the frame when the condition is met, with nothing hit by mask 9 within 11 m behind
            // its head.
            behind = predator.transform.position - predator.transform.forward * 9;
            return Play.Scene.gameTime > 75 && predator.state != Person.State.Chase && predator.personData.person == null
                && Play.Field<float>(predator, "alertResistTimer") == 0 && !Physics.Raycast(predator.HeadPosition, -predator.transform.forward, 11, 9);
        });
        // behind * 2 minus the predator's position lies further along the same line, so the player
        // faces away from the predator.
        Play.Place(player, behind, behind * 2 - predator.transform.position);
        AudioSource feet = player.GetComponent<AudioSource>();
        game.Command("Crouch 1 0.1");
        // Crouched walking away carries footsteps 4 m with no alert; standing and stepping
        // backwards, towards the predator, carries them 16 m and makes the player its target;
        // running carries them 32 m.
        game.Command("MoveZ 1 0.8");
        Assert.Equal(4, feet.maxDistance);
        Assert.Equal(0, Play.Field<float>(predator, "alertTimer"));
        game.Command("Crouch 1 0.1");
        game.Command("MoveZ -1 0.8");
        Assert.Equal(16, feet.maxDistance);
        Assert.True(Play.Field<float>(predator, "alertTimer") > 0);
        Assert.Same(player, predator.personData.person);
        game.Command("MoveZ 1 Run 1 0.8");
        Assert.Equal(32, feet.maxDistance);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void SettingsAndProgressAreSavedLoadedAndDeleted()
    {
        Game game = Play.Start();
        game.Command("set playerIndex 2");
        game.Command("set quality 1");
        game.Command("set playerUniform 1");
        game.Command("click LoadSceneClick 1");
        game.Wait(1);
        game.Command("click MainMenuReturn");
        game.Wait(0.5f);
        Assert.Contains("player_select=2", File.ReadAllLines(Play.SaveFile));
        // playerIndex is cleared before booting a new Game, so the 2 read back can only come from
        // the save file.
        GameManager.playerIndex = 0;
        game = new Game(1);
        Assert.Equal(2, GameManager.playerIndex);
        Assert.Equal(1, GameManager.quality);
        Assert.Equal(1, GameManager.playerUniform);
        // DeleteSave removes the file and resets playerIndex to 0 and quality to 2, staying in
        // scene 0 with a single GameManager.
        game.Command("click DeleteSave");
        game.Wait(0.1f);
        Assert.False(File.Exists(Play.SaveFile));
        Assert.Equal(0, GameManager.playerIndex);
        Assert.Equal(2, GameManager.quality);
        Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Assert.Single(Object.FindObjectsByType<GameManager>(FindObjectsSortMode.None));
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void StudentsWanderPanicAndBellaTakesFood()
    {
        Game game = Play.Round(3);
        game.Wait(1.5f);
        Person[] students = Play.Scene.preys.Where(prey => !prey.player).ToArray();
        Vector3[] start = students.Select(student => student.transform.position).ToArray();
        Item apple = Play.Lying(Item.ItemType.Food);
        Play.Approach(game, apple);
        game.Command("Interact 1 0.1");
        Assert.Same(apple, Play.Player.inventory[1]);
        bool stolen = false;
        bool panic = false;
        // Runs until 150 s or the player's death; stolen needs the predator holding the apple
        // while the player is still in play, and at least one student must end more than 3 m from
        // where it began.
        while (Time.time < 150 && Play.Player.state != Person.State.Dead)
        {
            game.Frame();
            stolen |= apple.holder == Play.Predator && Play.Player.IsActiveInPlay;
            panic |= students.Any(student => Play.Field<bool>(student, "panic"));
        }
        Assert.Contains(students, student => Vector3.Distance(student.transform.position, start[System.Array.IndexOf(students, student)]) > 3);
        Assert.True(stolen);
        Assert.True(panic);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void AnimationExtrasSwingAndPlayTheHoldingSound()
    {
        Game game = Play.Round(1, "predatorIndex 4");
        Person ligeska = Play.Predator;
        PersonAnimationExtras extras = ligeska.GetComponent<PersonAnimationExtras>();
        Transform ear = extras.animateObject[0].transform;
        game.Wait(1.5f);
        float before = ear.localEulerAngles.z;
        game.Wait(0.3f);
        // The ear's z angle, 0.3 s apart, must differ when rounded to one decimal.
        Assert.NotEqual(before, ear.localEulerAngles.z, 1);
        Assert.Same(ligeska.audios.otherSteps[0], ligeska.audioSource[0].clip);
        // The range runs from 16 * 1.6 * 2 * 0.75 = 38.4 to 16 * 1.6 * 2 = 51.2 m.
        Assert.InRange(ligeska.audioSource[0].maxDistance, 16 * 1.6f * 2 * 0.75f, 16 * 1.6f * 2);
        Assert.Equal(0, Engine.errors);
    }
}
