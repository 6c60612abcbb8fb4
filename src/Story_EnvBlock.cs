/*
 * Registers this blocker with Story_EnvManager while it is enabled and removes it when it is
 * disabled. After each change it asks the manager to refresh the character's environment. The
 * IndexOf checks keep at most one list entry per block, so the block is added only once even
 * though both Start and OnEnable try to add it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Story_EnvBlock : MonoBehaviour
{
    public Direction BlockDirection;
    public float Pos;

    private void Start()
    {
        if (Story_EnvManager.Instance.Blocks.IndexOf(this) == -1)
        {
            Story_EnvManager.Instance.Blocks.Add(this);
            Story_EnvManager.Instance.RefreshBlocks();
        }
    }

    private void OnEnable()
    {
        if (Story_EnvManager.Instance.Blocks.IndexOf(this) == -1)
        {
            Story_EnvManager.Instance.Blocks.Add(this);
            Story_EnvManager.Instance.RefreshBlocks();
        }
    }

    private void OnDisable()
    {
        if (Story_EnvManager.Instance.Blocks.IndexOf(this) != -1)
        {
            Story_EnvManager.Instance.Blocks.Remove(this);
            Story_EnvManager.Instance.RefreshBlocks();
         
        }
    }
    public enum Direction
    {
        Right,
        Left
    }

}
