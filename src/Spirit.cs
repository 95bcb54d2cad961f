/*
 * Monster subclass that adds only an empty constructor.
 */
using UnityEngine;

public class Spirit : Monster {
	public Spirit() {
	}
}
