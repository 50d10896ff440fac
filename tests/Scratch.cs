using System;
using System.Linq;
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
        for (int seed = 1; seed <= 8; seed++)
        {
            Game game = Play.Round(seed);
            game.Wait(1.5f);
            Person[] students = Play.Scene.preys.Where(prey => !prey.player).ToArray();
            Item apple = Play.Lying(Item.ItemType.Food);
            Play.Approach(game, apple);
            game.Command("Interact 1 0.1");
            float stolen = -1; bool panic = false;
            while (Time.time < 150 && Play.Player.state != Person.State.Dead)
            {
                game.Frame();
                if (stolen < 0 && apple.holder == Play.Predator && Play.Player.IsActiveInPlay) stolen = Time.time;
                panic |= students.Any(student => Play.Field<bool>(student, "panic"));
            }
            log.WriteLine($"seed {seed} held {Play.Player.inventory[1] == apple || stolen > 0} stolen {stolen:F0} panic {panic} state {Play.Player.state} t {Time.time:F0}");
        }
    }
}
