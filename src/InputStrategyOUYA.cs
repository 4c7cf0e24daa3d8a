/*
 * Sets its input type and otherwise polls nothing. Every input position query returns (-1, -1).
 */
using UnityEngine;

public class InputStrategyOUYA : InputStrategyBase
{
	protected override void Awake()
	{
		base.Awake();
		InputType = Enums.InputStrategyType.Ouya;
	}

	public void Start()
	{
	}

	protected override void Update()
	{
	}

	public override Vector2 InputPosition(int index)
	{
		return new Vector2(-1f, -1f);
	}
}
