/*
 * Declares an abstract base whose protected constructor only subclasses can call.
 */
using UnityEngine;

public abstract class Skill
{
	protected Skill()
	{
	}
}
