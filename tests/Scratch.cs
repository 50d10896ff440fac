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
        Game game = Play.Round(1);
        GameObject marker = Play.Scene.keyRenderer;
        game.Wait(60);
        try { Play.Survive(game, () => marker.activeSelf); } catch (Exception) { }
        log.WriteLine($"{Time.time:F0} helpTimer {Play.Scene.keyHelpTimer} marker {marker.activeSelf} player {Play.Player.state} at {Play.Player.transform.position} pred {Play.Predator.transform.position} inv0 {Play.Player.inventory[0]} scene {UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex}");
        foreach (string line in game.output) log.WriteLine(line);
    }
}
