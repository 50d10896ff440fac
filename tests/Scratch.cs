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
        string all = "";
        Engine.logged += (m, e) => all += m + "\n";
        Game game = Play.Round(1);
        Play.Caught(game);
        Person predator = Play.Predator;
        game.Wait(8.5f);
        Input.SetAxis("Interact", 1);
        while (Play.Player.state == Person.State.Trapped && Time.time < 300)
        {
            game.Frame();
            if (Time.time > 61.3f && Time.time < 62.2f) log.WriteLine($"{Time.time:F2} '{GameManager.userInterfaceData.gameplayText.text}' {GameManager.userInterfaceData.gameplayText.gameObject.activeSelf} parent {GameManager.userInterfaceData.gameplayText.transform.parent.gameObject.activeInHierarchy} vib {predator.vibarateActive} cd {Play.Field<bool>(Play.Player, "controlsDisable")} held {Play.Field<Person.InputsExtra>(Play.Player, "interact").held} pause {Game.Manager.pause}");
        }
        Input.SetAxis("Interact", 0);
        log.WriteLine($"state {Play.Player.state} t {Time.time}");
        game.Wait(6);
        foreach (string line in game.output) log.WriteLine(line);
        log.WriteLine(all);
    }
}
