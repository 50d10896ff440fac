using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class Scratch
{
    readonly ITestOutputHelper log;
    public Scratch(ITestOutputHelper log) { this.log = log; }

    [Fact]
    public void Debug()
    {
        for (int seed = 1; seed <= 12; seed++)
        {
            Game game = Play.Round(seed);
            game.Wait(1.5f);
            Item key = Play.Lying(Item.ItemType.Key);
            Play.Approach(game, key);
            game.Command("Interact 1 0.1");
            if (Play.Player.inventory[0] != key) { log.WriteLine($"seed {seed} no key"); continue; }
            for (int frame = 0; frame < 120 / Engine.step && Play.Player.state != Person.State.Trapped; frame++) game.Frame();
            if (Play.Player.state != Person.State.Trapped) { log.WriteLine($"seed {seed} not caught"); continue; }
            float caught = Time.time;
            while (!key.interactable && Time.time < 400 && UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 1) game.Frame();
            log.WriteLine($"seed {seed} caught {caught:F0} key out {key.interactable} at {Time.time:F0} errors {Engine.errors}");
        }
    }
}
