/*
 * A subclass of Player that adds no members.
 */
using UnityEngine;

public class LaundryPlayer : Player
{
    
}
