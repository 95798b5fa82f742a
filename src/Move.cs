/*
 * Plain record of a move type with X, Y and distance values.
 */
using UnityEngine;

public class Move 
{
	public MOVE_TYPE moveType;
	public float moveX;
	public float moveY;
	public float distance;
}
