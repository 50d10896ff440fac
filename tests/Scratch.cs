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
        Game game = Play.Round(1, "playerIndex 1", "predatorIndex 3");
        Person player = Play.Player;
        Person predator = Play.Predator;
        int count = 0;
        Vector3[] hides = { new Vector3(4, 0, 2), new Vector3(44, 0, -2), new Vector3(76, 0, 2) };
        while (Time.time < 200)
        {
            game.Frame();
            if (player.personData.spottedBy.Count != count || (count > 0 && predator.personData.person != player))
            {
                log.WriteLine($"{Time.time:F2} count {count}->{player.personData.spottedBy.Count} pred {predator.state} person {predator.personData.person} rel {predator.personData.relation} alert {Play.Field<float>(predator, "alertTimer"):F1}");
                count = player.personData.spottedBy.Count;
                if (count > 0 && predator.personData.person != player) break;
            }
            if (Engine.frame % 50 == 0 && Vector3.Distance(predator.transform.position, player.transform.position) < 30)
            {
                Play.Place(player, hides.OrderBy(hide => -Vector3.Distance(hide, predator.transform.position)).First(), Vector3.zero);
                log.WriteLine($"{Time.time:F2} moved");
            }
        }
    }
}
