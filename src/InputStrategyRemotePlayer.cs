/*
 * Tags input as remote without running the base Awake. It polls nothing, and position queries
 * throw.
 */
using UnityEngine;

public class InputStrategyRemotePlayer : InputStrategyBase
{
	protected override void Awake()
	{
		InputType = Enums.InputStrategyType.RemotePlayer;
	}

	protected override void Update()
	{
	}

	public override Vector2 InputPosition(int index)
	{
		throw new System.NotSupportedException();
	}
}
