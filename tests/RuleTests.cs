// The rules the jobs rest on, related cases grouped, run on the people and items of a round of the example.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts its own round through Play, which gives the game a fresh save folder and resets
/// the static hard flag and text pointer, so no test sees another's progress; the assembly runs
/// them one at a time because that state is static.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// Builds a belly with the given capacity and adds each component's GameObject to its contents,
    /// so a test can hand over people and items directly and then call the belly's methods on them.
    /// </summary>
    static Person.Body.Belly Belly(int capacity, params Component[] contents)
    {
        Person.Body.Belly belly = new Person.Body.Belly { capacity = capacity };
        belly.contains.AddRange(contents.Select(content => content.gameObject));
        return belly;
    }

    [Fact]
    public void HasSpaceForPreyCountsWhatTheBellyHoldsButTulpyTakesOnlyOneAndLigeskaHasASecondBelly()
    {
        // In this round the predator is the one the test calls Tulpy; the belly below is shared by
        // both rounds, and each check changes one field at a time.
        Play.Round(1, "predatorIndex 2");
        Person tulpy = Play.Predator;
        Person student = Play.Player;
        Person.Body.Belly belly = Belly(250);
        Assert.True(belly.HasSpaceForPrey(tulpy, student));
        // A belly of 250 already filled to 200 has no room for a student, but at 100 it has;
        // setting preyAmount to 100 then makes Tulpy refuse a second prey.
        belly.capacityCurrent = 200;
        Assert.False(belly.HasSpaceForPrey(student, student));
        belly.capacityCurrent = 100;
        Assert.True(belly.HasSpaceForPrey(student, student));
        belly.preyAmount = 100;
        Assert.False(belly.HasSpaceForPrey(tulpy, student));
        // A new round replaces the scene, so Predator and Player must be read again rather than
        // reusing the earlier people.
        Play.Round(1, "predatorIndex 4");
        Person ligeska = Play.Predator;
        belly.capacityCurrent = 200;
        belly.preyAmount = 150;
        // With capacityCurrent 200 and preyAmount 150 Ligeska still has room; once belly_B is set
        // that room is gone.
        Assert.True(belly.HasSpaceForPrey(ligeska, Play.Player));
        belly.belly_B = true;
        Assert.False(belly.HasSpaceForPrey(ligeska, Play.Player));
    }

    [Fact]
    public void CapacityCheckWeighsEachAppleVariantAndTheBook()
    {
        Play.Round(1);
        // Takes the first four food items; their imageIndex values 0 to 3 stand for the four apple
        // variants, and each weighs 10, so the apples add 40.
        Item[] apples = Object.FindObjectsByType<Item>(FindObjectsSortMode.None).Where(item => item.itemtype == Item.ItemType.Food).Take(4).ToArray();
        for (int i = 0; i < apples.Length; i++)
        {
            apples[i].imageIndex = i;
            apples[i].capacity = 10;
        }
        Item book = Object.FindObjectsByType<Item>(FindObjectsSortMode.None).First(item => item.itemtype == Item.ItemType.Book);
        Person.Body.Belly belly = Belly(100, apples.Append(book).ToArray());
        belly.CapacityCheck(Play.Predator);
        // The book counts at its full capacity toward capacityCurrent but only at 40 percent,
        // rounded, toward foodAmount.
        Assert.Equal(40 + book.capacity, belly.capacityCurrent);
        Assert.Equal(40 + Mathf.RoundToInt(book.capacity * 0.4f), belly.foodAmount);
        // Four variants together are expected to give problem 7, with both the green and crazy
        // flags set; apples[3] alone gives only 1 and sets neither.
        Assert.Equal(4 * 2 - 1, belly.problem);
        Assert.True(belly.problemGreen);
        Assert.True(belly.problemCrazy);
        // Bulge is (capacityCurrent - 4) / 96 clamped to 0..1; a book weighing 20, for example,
        // gives 60, so 56 / 96, about 0.583.
        Assert.Equal(Mathf.Clamp01((belly.capacityCurrent - 4f) / 96f), belly.capacityBulgeAmount, 4);
        belly = Belly(100, apples[3]);
        belly.CapacityCheck(Play.Predator);
        Assert.Equal(1, belly.problem);
        Assert.False(belly.problemGreen || belly.problemCrazy);
    }

    [Fact]
    public void ProcessSetsTheDigestTimerFromPreyAndFoodWithinItsBounds()
    {
        Play.Round(1);
        Person student = Play.Player;
        Item apple = Object.FindObjectsByType<Item>(FindObjectsSortMode.None).First(item => item.itemtype == Item.ItemType.Food);
        apple.capacity = 10;
        Person.Body.Belly belly = Belly(200, student, apple);
        // Process gets the total volume; the expected maximum adds the student's capacity times
        // the prey multiplier, 10 times the item multiplier and the minimum time, and a new timer
        // starts at 40 percent of it.
        belly.Process(student.body.capacity + apple.capacity);
        float max = student.body.capacity * Person.Body.Belly.DIGEST_PREY_MULTIPLIER + 10 * Person.Body.Belly.DIGEST_ITEM_MULTIPLIER + Person.Body.Belly.DIGESTION_TIME_MINIMUM;
        Assert.Equal(max, belly.digestTimerMax, 3);
        Assert.Equal(max * 0.4f, belly.digestTimer, 3);
        // With the timer at a quarter of the maximum, process reads 0.75, the part already
        // digested.
        belly.digestTimer = max / 4;
        belly.Process(0, true);
        Assert.Equal(0.75f, belly.process, 3);
        // Huge capacities are expected to cap the prey term at 64 and the item term at 32.
        student.body.capacity = 1000;
        apple.capacity = 1000;
        belly.Process(10);
        Assert.Equal(64 + 32 + Person.Body.Belly.DIGESTION_TIME_MINIMUM, belly.digestTimerMax, 3);
        // The old timer is first scaled by new max over old max, then moved 20 percent of the way
        // to the new max; with old max 100, timer 25 and new max 150 that is 37.5, then 37.5 +
        // 112.5 * 0.2 = 60.
        float scaled = max / 4 * belly.digestTimerMax / max;
        Assert.Equal(scaled + (belly.digestTimerMax - scaled) * 0.2f, belly.digestTimer, 3);
    }

    [Fact]
    public void RegurgitateChoosesPreyOrFoodButNeverACrazyApple()
    {
        Play.Round(1);
        Person student = Play.Player;
        Item[] apples = Object.FindObjectsByType<Item>(FindObjectsSortMode.None).Where(item => item.itemtype == Item.ItemType.Food).Take(2).ToArray();
        apples[0].imageIndex = 2;
        apples[1].imageIndex = 0;
        // Draws 300 times into a set so every possible outcome is very likely to show up; a draw
        // that brings nothing up appears as null in the expected sets.
        HashSet<Component> Choices(Person.Body.Belly belly)
        {
            HashSet<Component> chosen = new HashSet<Component>();
            for (int i = 0; i < 300; i++)
            {
                chosen.Add(belly.Regurgitate() ?? belly.transform);
            }
            return chosen;
        }
        // Of a crazy apple (imageIndex 2) and a plain one, only the plain apple or nothing can
        // come up.
        Assert.Equal(new Component[] { null, apples[1] }, Choices(Belly(100, apples)).OrderBy(c => c ? 1 : 0));
        Assert.Equal(new Component[] { null, student }, Choices(Belly(100, student, apples[0])).OrderBy(c => c ? 1 : 0));
        // A student and a plain apple give three outcomes: the student, the apple or nothing.
        Assert.Equal(3, Choices(Belly(100, student, apples[1])).Count);
        // Once digested, the student can no longer come up.
        student.digested = true;
        Assert.Equal(new Component[] { null }, Choices(Belly(100, student)));
    }

    [Fact]
    public void DoorUnlockedCountsEachRoomOnceAndBringsTheExitKeyOnTheLastDoor()
    {
        Game game = Play.Round(1);
        SceneData scene = Play.Scene;
        Item[] keys = Object.FindObjectsByType<Item>(FindObjectsSortMode.None).Where(item => item.itemtype == Item.ItemType.Key && scene.roomsLocked[item.itemIndex].locked).Take(3).ToArray();
        // A null key is expected to be ignored, and the same key twice counts as one room, so
        // doorsUnlocked ends at 1.
        scene.DoorUnlocked(null);
        scene.DoorUnlocked(keys[0]);
        scene.DoorUnlocked(keys[0]);
        Assert.Equal(1, scene.doorsUnlocked);
        Assert.False(scene.roomsLocked[keys[0].itemIndex].locked);
        Item exitKey = Play.Field<Item>(scene, "keyExit");
        // The exit key stays inactive after the second room and appears on the third, lying in a
        // room that is still locked.
        scene.DoorUnlocked(keys[1]);
        Assert.False(exitKey.gameObject.activeSelf);
        scene.DoorUnlocked(keys[2]);
        Assert.True(exitKey.gameObject.activeSelf);
        Assert.True(scene.roomsLocked[exitKey.inroomIndex].locked);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void InputsExtraPressesOnceHoldsAndTogglesOnEachPress()
    {
        // Values 1, 1, 0 show that pressed lasts one call, held follows the value, and toggle
        // survives the release.
        Person.InputsExtra input = new Person.InputsExtra(true);
        input.SetValue(1);
        Assert.True(input.pressed && input.held && input.toggle);
        input.SetValue(1);
        Assert.True(!input.pressed && input.held && input.toggle);
        input.SetValue(0);
        Assert.True(!input.pressed && !input.held && input.toggle);
        // A nonzero value after a release is a new press and flips toggle off; SetFalse then
        // clears all three.
        input.SetValue(0.5f);
        Assert.True(input.pressed && !input.toggle);
        input.SetFalse();
        Assert.False(input.pressed || input.held || input.toggle);
    }

    [Fact]
    public void AnEscapeRecordsTheBookHardModeAndTheCapAndTwoRandomCountsBothPredators()
    {
        // Progress for predator 1 is set to 99 before the escape, and the count is expected to
        // stay there, while the book, hard and some-student flags are recorded.
        Play.Round(1, "hard true");
        GameManager manager = Game.Manager;
        manager.gameProgress[1].cleared = 99;
        Play.Scene.collectedBook = true;
        manager.GameStatus(0, true);
        Assert.Equal(99, manager.gameProgress[1].cleared);
        Assert.True(manager.gameProgress[1].escapedWithBook);
        Assert.True(manager.gameProgress[1].clearedHard);
        Assert.True(manager.gameProgress[1].clearedBySomeStudent);
        Assert.False(manager.gameProgress[1].clearedByOtherStudent);
        // Index 88 is expected to give two predators; each one's progress slot is its personName
        // minus 1, and both get one clear.
        Play.Round(1, "predatorIndex 88");
        manager = Game.Manager;
        int[] indexes = Play.Scene.predators.Select(predator => (int)predator.personName - 1).ToArray();
        manager.GameStatus(0, true);
        Assert.All(indexes, index => Assert.Equal(1, manager.gameProgress[index].cleared));
        Assert.True(manager.random2Cleared_F);
        Assert.False(manager.gameProgress[0].clearedBySomeStudent);
    }

    [Fact]
    public void WithoutASaveTheDefaultsStand()
    {
        // No save lines are passed, so no file is written and the defaults are read back.
        Play.Start();
        Assert.False(File.Exists(Play.SaveFile));
        Assert.Equal(60, GameManager.sensitivityLook);
        Assert.Equal(1, GameManager.predatorIndex);
        Assert.True(GameManager.predatorStudents);
        Assert.All(Game.Manager.gameProgress.Values, progress => Assert.Equal(0, progress.cleared));
    }

    [Fact]
    public void AStudentUnderLigeskasInfluencePointsOutThePlayer()
    {
        // Seed 5 with Ligeska; the player hides until some student takes her as influencer.
        Game game = Play.Round(5, "predatorIndex 4");
        Person influenced = null;
        Play.Survive(game, () => (influenced = Play.Scene.preys.FirstOrDefault(prey => !prey.player && prey.personData.relation == Person.PersonOther.Relation.Influencer)) != null);
        Assert.Same(Play.Predator, influenced.personData.person);
        // After five seconds the player is placed 3 metres in front of that student, which then
        // has up to 300 frames to target the player with its call timer running.
        game.Wait(5);
        Play.Place(Play.Player, influenced.transform.position + influenced.transform.forward * 3, influenced.transform.position);
        bool pointed = false;
        for (int frame = 0; frame < 300 && !pointed; frame++)
        {
            game.Frame();
            pointed = influenced.personData.person == Play.Player && Play.Field<float>(influenced, "effectCallTimer") > 0;
        }
        Assert.True(pointed);
        Assert.Equal(0, Engine.errors);
    }

    // Starts a round on seed 29 with a save that has cleared the first three predators, so one student is a predator.
    static Person StudentPredator(out Game game)
    {
        // The save lines go into the fresh folder before the Game is built, so the round starts
        // with that progress; Single throws unless exactly one non-player prey is a predator.
        game = Play.Start(29, false, "predator_1_cleared_amount=1", "predator_2_cleared_amount=1", "predator_3_cleared_amount=1");
        game.Command("click LoadSceneClick 1");
        game.Wait(0.5f);
        return Play.Scene.preys.Single(prey => !prey.player && prey.predator);
    }

    [Fact]
    public void AHungryStudentPredatorPicksUpAndEatsAnApple()
    {
        Person student = StudentPredator(out Game game);
        Assert.False(student.PredatorApex);
        bool held = false;
        // held latches once the student has carried food in slot 1, since eating takes the apple
        // out of the inventory again.
        Play.Survive(game, () => (held |= student.inventory[1] != null && student.inventory[1].itemtype == Item.ItemType.Food) && student.body.belly.contains.Count > 0);
        Assert.Equal(Item.ItemType.Food, student.body.belly.contains[0].GetComponent<Item>().itemtype);
        Assert.Equal(0, Engine.errors);
    }

    // Has the predator swallow the person it holds, as its chase does on reaching them.
    static void Swallow(Person predator)
    {
        // GetMethod returns null if the private method is renamed, and Invoke on null then throws;
        // the tests read the belly right after this call without waiting frames.
        typeof(Person).GetMethod("IngestCoroutine", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(predator, new object[] { false });
    }

    [Fact]
    public void APredatorEatingAStudentPredatorLeavesTheFoodItWasWalkingTo()
    {
        Person student = StudentPredator(out Game game);
        // Plays on until the student has something in slot 2, the food it is walking to.
        Play.Survive(game, () => student.inventory[2] != null);
        Item food = student.inventory[2];
        Person predator = Play.Predator;
        // The predator stands one metre from the student and is given it as prey, so the swallow
        // takes the student.
        Play.Place(predator, student.transform.position + Vector3.forward, student.transform.position);
        predator.personData.SetPerson(student, Person.PersonOther.Relation.Prey);
        Swallow(predator);
        Assert.Contains(student.gameObject, predator.body.belly.contains);
        Assert.DoesNotContain(food.gameObject, predator.body.belly.contains);
        Assert.True(food.interactable);
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void WhenSomeoneIsEatenStudentsFacingThePredatorPanicAndWithinEightMetresAllDo()
    {
        Play.Round(1);
        Person predator = Play.Predator;
        // The predator at x = 10 faces +x, and the player 0.8 metres ahead is the one swallowed.
        Play.Place(predator, new Vector3(10, 0, 0), new Vector3(20, 0, 0));
        Play.Place(Play.Player, new Vector3(10.8f, 0, 0), predator.transform.position);
        Person[] students = Play.Scene.preys.Where(prey => !prey.player && !prey.predator).Take(4).ToArray();
        Vector3[] places = { new Vector3(22, 0, -1), new Vector3(22, 0, 1), new Vector3(16, 0, -1), new Vector3(16, 0, 1) };
        for (int i = 0; i < students.Length; i++)
        {
            // Even-numbered students face the predator; odd ones face the point mirrored through
            // their place, that is, away from it.
            Play.Place(students[i], places[i], i % 2 == 0 ? predator.transform.position : places[i] * 2 - predator.transform.position);
            // Place turns only the body, so the head is turned to match.
            students[i].body.headTransform.rotation = students[i].transform.rotation;
        }
        Swallow(predator);
        Assert.Contains(Play.Player.gameObject, predator.body.belly.contains);
        // At x = 22, 12 metres away, only the student facing the predator panics; at x = 16, 6
        // metres away, both do.
        Assert.Equal(new[] { true, false, true, true }, students.Select(student => Play.Field<bool>(student, "panic")));
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void AHungryStudentPredatorTakesWhatItsSightRayHitsNotWhatItAimedAt()
    {
        Person hunter = StudentPredator(out Game game);
        Person student = Play.Scene.preys.First(prey => !prey.player && !prey.predator);
        Item key = Play.Lying(Item.ItemType.Key);
        // Each frame the hunter at x = 90 and the student at x = 93 both face the key at x = 96,
        // so the student stands on the line of sight; the zeroed timers make the hunter look again
        // every frame.
        key.transform.position = new Vector3(96, 0.05f, 24);
        for (int frame = 0; frame < 500 && hunter.personData.person != student; frame++)
        {
            Play.Place(hunter, new Vector3(90, 0, 24), key.transform.position);
            Play.Place(student, new Vector3(93, 0, 24), key.transform.position);
            hunter.body.headTransform.rotation = hunter.transform.rotation;
            hunter.body.belly.hungerTimer = 0;
            Play.Set(hunter, "sightTimer", 0f);
            game.Frame();
        }
        Assert.Same(student, hunter.personData.person);
        Assert.Equal(Person.PersonOther.Relation.Prey, hunter.personData.relation);
        Assert.Equal(0, Engine.errors);
    }
}
