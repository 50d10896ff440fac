using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class Scratch
{
    readonly ITestOutputHelper log;
    public Scratch(ITestOutputHelper log) { this.log = log; }

    static object F(object o, string name) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

    [Fact]
    public void Debug()
    {
        Environment.SetEnvironmentVariable("STOMACH_HUNTERS_DATA", "/tmp/shscratch");
        Game game = new Game(1);
        game.Command("click LoadSceneClick 1");
        game.Wait(40);
        Person p = Game.Player;
        log.WriteLine($"state {p.state} controlsDisable {F(p, "controlsDisable")} idle {F(p, "idleTimer")} gameplay active {GameManager.userInterfaceData.gameplayText.gameObject.activeInHierarchy} '{GameManager.userInterfaceData.gameplayText.text}' pause {Game.Manager.pause}");
        Input.SetAxis("MoveZ", 1);
        game.Frame(); game.Frame();
        log.WriteLine($"state {p.state} controlsDisable {F(p, "controlsDisable")} move {F(p, "inputMove")} gameplay active {GameManager.userInterfaceData.gameplayText.gameObject.activeInHierarchy} '{GameManager.userInterfaceData.gameplayText.text}' struggleTimer {F(p,"struggleTimer")}");
        foreach (string line in game.output) log.WriteLine(line);
    }
}
