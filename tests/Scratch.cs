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
        Game game = Play.Round(1);
        game.Wait(1.5f);
        Person player = Play.Player;
        Item key0 = Play.Lying(Item.ItemType.Key); Play.Approach(game, key0); game.Command("Interact 1 0.1"); Item key = Play.Lying(Item.ItemType.Paper);
        Play.Approach(game, key);
        Transform view = player.body.view;
        log.WriteLine($"key {key.name} at {key.transform.position} bounds {key.GetComponent<Collider>().bounds.center} {key.GetComponent<Collider>().bounds.size} active {key.gameObject.activeInHierarchy}");
        log.WriteLine($"player {player.transform.position} view {view.position} fwd {view.forward} head {player.body.headTransform.localEulerAngles} neck {player.body.headTransform.parent.localEulerAngles} inputRotate {Play.Field<Vector2>(player, "inputRotate")}");
        bool hit = Physics.SphereCast(view.position - view.forward * 1.01f, 1, view.forward, out RaycastHit h, 1.95f, 128);
        game.Command("Interact 1 0.1"); log.WriteLine($"hands {player.inventory[0]} {player.inventory[1]} itemInRange {player.itemInRange} interactable {key.interactable}");
        log.WriteLine($"hit {hit} {(hit ? h.collider.name + " " + h.point : "")} inRange {player.itemInRange}");
        foreach (string line in game.output) log.WriteLine(line);
    }
}
