/*
 * Game screen relying entirely on FFScreen transitions; its start and finish hooks do nothing.
 */
using UnityEngine;

public class Screen_Game : FFScreen
{
	void Awake()
	{
	}
	
	protected override void BringInStarted()
	{
	}
	
	protected override void BringInFinished()
	{
	}
	
	protected override void DismissStarted()
	{	
	}
	
	protected override void DismissFinished()
	{	
	}
}
