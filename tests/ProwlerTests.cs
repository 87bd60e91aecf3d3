/*
 * Tests the Prowler enemies and the NavGraph they walk, reading each prowler's private State and
 * nav nodes through Play.Field. Away loads the Dungeon with its prowlers and the player far off.
 * Meet then leaves a single prowler in sight of the player. The tests follow the states Angry,
 * Chasing, Attacking, CoolDown and Prowling, and check that emptied health builds a new Map while
 * the level stays Dungeon.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ProwlerTests
{
    private static readonly Vector3 Far = new Vector3(-100f, 1.05f, 100f);

    private static string State(Prowler prowler)
    {
        return Play.Field(prowler, "State").ToString();
    }

    /// <summary>The Dungeon with its prowlers, the player out of their sight from the first frame.</summary>
    private static Transform Away()
    {
        Engine.exceptions.Clear();
        // Unlike Play.Load it resets no input or joystick names, and unlike Play.Dungeon it keeps
        // the prowlers; the player is moved before the first frame runs.
        Engine.LoadLevel("Dungeon");
        Transform player = GameObject.FindWithTag(Tags.Player).transform;
        player.position = Far;
        Script.Frame();
        return player;
    }

    private static bool NoDoor(Prowler prowler, string node)
    {
        return Map.Get().At(((NavNode)Play.Field(prowler, node)).transform.position).Door == null;
    }

    /// <summary>Keeps one prowler and stands the player on the node it walks to, in its sight.</summary>
    private static Prowler Meet(Transform player)
    {
        Prowler[] all = Play.All<Prowler>();
        // Takes the first prowler whose last and next nodes both lie on cells with no Door; First
        // throws if no prowler qualifies.
        Prowler prowler = all.First(p => NoDoor(p, "NextNode") && NoDoor(p, "LastNode"));
        foreach (Prowler other in all.Where(p => p != prowler))
            Object.Destroy(other.gameObject);
        Script.Frame();
        // Standing on the node the prowler walks to puts the player in its sight, so after one
        // frame the state reads Angry.
        player.position = ((NavNode)Play.Field(prowler, "NextNode")).transform.position + Vector3.up * 1.05f;
        Script.Frame();
        return prowler;
    }

    [Fact]
    public void ProwlersSpawnAtSpawnPositionsAndWalkTheNavGraph()
    {
        Away();
        NavGraph graph = Play.Tagged<NavGraph>(Tags.NavGraph);
        Prowler[] prowlers = Play.All<Prowler>();
        // One prowler for every 30 spawn positions under integer division, but never fewer than
        // one: 75 positions give 2, and 20 give 1.
        Assert.Equal(Mathf.Max(1, graph.SpawnPositions.Count / 30), prowlers.Length);
        Vector3[] starts = prowlers.Select(p => p.transform.position).ToArray();
        Assert.All(starts, s => Assert.Contains(graph.SpawnPositions, t => (t.position - s).magnitude < 0.1f));

        Script.Wait(3f);
        Assert.All(prowlers, p => Assert.Equal("Prowling", State(p)));
        Assert.Contains(prowlers, p => (p.transform.position - starts[System.Array.IndexOf(prowlers, p)]).magnitude > 1f);
        foreach (Prowler prowler in prowlers)
        {
            Point cell = Map.Get().WorldToCell(prowler.transform.position);
            // Nav nodes are named after their cell, so after 3 seconds each prowler must stand in
            // a cell that has a NavNode_X_Y object.
            Assert.NotNull(GameObject.Find("NavNode_" + cell.X + "_" + cell.Y));
        }
        Play.NoErrors();
    }

    [Fact]
    public void SearchPathGivesTheWayUpToItsEndOrNull()
    {
        Transform player = Play.Dungeon();
        NavGraph graph = Play.Tagged<NavGraph>(Tags.NavGraph);
        NavNode[] nodes = Play.All<NavNode>().OrderBy(n => (n.transform.position - player.position).sqrMagnitude).ToArray();
        // from is the node nearest the player; to is the farthest node SearchPath can reach from
        // it, found by walking the distance order backwards.
        NavNode from = nodes[0], to = nodes.Reverse().First(n => graph.SearchPath(from, n) != null);
        List<NavNode> path = graph.SearchPath(from, to).ToList();
        Assert.Same(from, path[0]);
        Assert.DoesNotContain(to, path);
        path.Add(to);
        for (int i = 1; i < path.Count; i++)
            Assert.Contains(path[i], path[i - 1].Neighbours);
        Point start = Map.Get().WorldToCell(from.transform.position), end = Map.Get().WorldToCell(to.transform.position);
        // The path with its end added holds more nodes than the Manhattan distance in cells: cells
        // (2,3) and (5,7) are 7 apart, so at least 8 nodes.
        Assert.True(path.Count > System.Math.Abs(end.X - start.X) + System.Math.Abs(end.Y - start.Y));

        Assert.Empty(graph.SearchPath(from, from));
        Assert.Null(graph.SearchPath(from, new GameObject("Lone").AddComponent<NavNode>()));
        Play.NoErrors();
    }

    [Fact]
    public void OnSightAngryThenChaseAndOutOfSightCoolDownToProwlAgain()
    {
        Transform player = Away();
        Prowler prowler = Meet(player);
        Assert.Equal("Angry", State(prowler));
        string chase = Play.Printed(() => Script.Wait(2.1f));
        Assert.Equal("Chasing", State(prowler));

        player.position = Far;
        // Output is gathered over both phases, so neither AttackEv nor the intense sound may
        // appear while chasing or after sight is lost.
        chase += Play.Printed(() => Assert.True(Play.Until(() => State(prowler) == "CoolDown", 3f)));
        Assert.DoesNotContain("AttackEv", chase);
        Assert.DoesNotContain("sound intense", chase);
        // CoolDown still holds 5.8 seconds after it is first seen and gives way to Prowling within
        // the following 0.4 seconds.
        Script.Wait(5.8f);
        Assert.Equal("CoolDown", State(prowler));
        Script.Wait(0.4f);
        Assert.Equal("Prowling", State(prowler));
        Play.NoErrors();
    }

    [Fact]
    public void AttacksEmptyTheHealthAndTheDungeonIsBuiltAgain()
    {
        Transform player = Away();
        PlayerGameController health = player.GetComponent<PlayerGameController>();
        Map map = Map.Get();
        Prowler prowler = Meet(player);
        Assert.True(Play.Until(() => State(prowler) == "Attacking", 4f));
        Assert.True(Play.Until(() => health.Health < 1f, 1f));
        Assert.True(Play.Until(() => Map.Get() != map, 3f));
        Assert.Equal("Dungeon", Application.loadedLevelName);
        Assert.True(health.Health <= 0f);
        Play.NoErrors();
    }

    [Fact]
    public void AnAttackerChasesAgainOnceThePlayerIsOutOfReachButInSight()
    {
        Transform player = Away();
        Prowler prowler = Meet(player);
        Assert.True(Play.Until(() => State(prowler) == "Attacking", 4f));
        player.position = Far;
        Vector3 at = prowler.transform.position;
        RaycastHit hit;
        // Looks for a node spot more than 4 units away on the ground plane but within 12, with no
        // collider on the line between them one unit up; the prowler is then turned to face it, so
        // the player is out of reach but in sight.
        Vector3 spot = Play.All<NavNode>().Select(n => n.transform.position + Vector3.up * 1.05f).First(p =>
            new Vector3(p.x - at.x, 0f, p.z - at.z).magnitude > 4f && (p - at).magnitude < 12f && !Physics.Linecast(at + Vector3.up, p + Vector3.up, out hit));
        player.position = spot;
        prowler.transform.rotation = Quaternion.LookRotation(new Vector3(spot.x - at.x, 0f, spot.z - at.z), Vector3.up);
        Script.Frame();
        Assert.Equal("Chasing", State(prowler));
        Play.NoErrors();
    }

    [Fact]
    public void ApplyAttackEndsTheLevelOnce()
    {
        Transform player = Play.Dungeon();
        PlayerGameController health = player.GetComponent<PlayerGameController>();
        Map map = Map.Get();
        health.ApplyAttack(0.5f);
        Script.Wait(1.5f);
        Assert.Same(map, Map.Get());
        health.ApplyAttack(0.5f);
        Script.Wait(0.5f);
        health.ApplyAttack(0.5f);
        Script.Wait(0.6f);
        // A 0.5 attack followed by 1.5 seconds keeps the same Map; two more attacks half a second
        // apart produce a new Map within 0.6 seconds.
        Assert.NotSame(map, Map.Get());
        Play.NoErrors();
    }
}
