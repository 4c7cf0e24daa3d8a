using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The project's DelayAction (a projectile action that waits _delayDuration seconds in a nested coroutine
/// before passing the hit on) driven through the engine stand-in's player loop.
/// </summary>
public class EngineTests
{
    /// <summary>Records the hits passed on to it.</summary>
    private class RecordingAction : ProjectileActionBase
    {
        public readonly List<GameObject> Hits = new List<GameObject>();

        public override void PerformAction(GameObject objectHit, bool didPierce)
        {
            Hits.Add(objectHit);
        }
    }

    private static DelayAction CreateChain(GameObject go, float delay, out RecordingAction next)
    {
        var child = new GameObject("Next");
        child.transform.SetParent(go.transform);
        next = child.AddComponent<RecordingAction>();
        DelayAction delayAction = go.AddComponent<DelayAction>();
        typeof(DelayAction).GetField("_delayDuration", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(delayAction, delay);
        // _nextAction is declared private on ProjectileActionBase, and GetField on DelayAction
        // does not return a base class's private fields, so it is looked up on the base type.
        typeof(ProjectileActionBase).GetField("_nextAction", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(delayAction, next);
        return delayAction;
    }

    [Fact]
    public void DelayAction_PassesTheHitOnAfterItsDelay()
    {
        EngineHost.Reset();
        EngineHost.FrameStep = 0.1f;
        RecordingAction next;
        DelayAction delayAction = CreateChain(new GameObject("Projectile"), 0.5f, out next);
        var target = new GameObject("Target");
        // One 0.1 s frame runs before the hit, so the 0.5 s delay starts near 0.1 s and ends near
        // 0.6 s. The range in the last assertion gives about a frame of slack on each side.
        EngineHost.Step();

        delayAction.PerformAction(target, false);
        // 0.3 s of the 0.5 s delay has passed, so the hit must still be held.
        EngineHost.RunFor(0.3f);
        Assert.Empty(next.Hits);
        Assert.False(delayAction.Satisfied);

        Assert.True(EngineHost.RunUntil(() => next.Hits.Count > 0, 1f));
        Assert.Equal(target, next.Hits[0]);
        Assert.True(delayAction.Satisfied);
        Assert.InRange(Time.time, 0.55f, 0.75f);
    }
}
