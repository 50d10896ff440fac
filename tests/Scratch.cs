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
        Person predator = Play.Predator;
        Person player = Play.Player;
        for (int i = 0; i < 60; i++)
        {
            game.Wait(1);
            log.WriteLine($"{i} pred {predator.state} at {predator.transform.position} fwd {predator.transform.forward} headfwd {predator.body.headTransform.forward} sightTimer {Play.Field<float>(predator, "sightTimer")} idle {Play.Field<float>(predator, "idleTimer")} dest {Play.Field<Vector3>(predator, "positionDestination")} paths {predator.patrolPathsDestination.Count} target {predator.personData.person}");
        }
        foreach (string line in game.output) log.WriteLine(line);
    }
}
