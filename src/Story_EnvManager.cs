/*
 * Owns the environment list, activates only the object at the chosen index, and exposes that
 * environment's limits through GetEnv. SetEnv switches the environment and then updates the
 * character's avatar, position and camera and the market button. The character spawns at the point
 * linked to the environment it came from. Registered blocks narrow movement: GetLimitedRight takes
 * the smallest right-facing position and GetLimitedLeft the largest left-facing one.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
public class Story_EnvManager : MonoBehaviour
{
    static Story_EnvManager _refrence;
    public static Story_EnvManager Instance { get { return _refrence; } }

    public int CurrentEnv = 0;
    public Env[] Envs;
    public List<Story_EnvBlock> Blocks;
    
    public event Action<int> OnChangeEnv;
    public MarketButton Button;
   void Awake()
    {
        _refrence = this;
    }



    public Story_Env GetEnv()
    {
        return Envs[CurrentEnv].Limit;
    }
    public int LastEnv = -1;
    public void RefreshBlocks()
    {
        if (Story_GamePlay.Instance)
        {
            Story_GamePlay.Instance.MyCharacter.RefreshEnv();
        }
    }
    public float GetLimitedRight(float right)
    {
        for (var i = 0; i < Blocks.Count; i++)
        {
            if (Blocks[i].BlockDirection == Story_EnvBlock.Direction.Right)
            {
                // Example: right 10 with Right blocks at 8 and 12 returns 8; with no Right blocks
                // the input comes back unchanged.
                right = Mathf.Min(right, Blocks[i].Pos);
            }
        }
        return right;
    }
    public float GetLimitedLeft(float left)
    {
        for (var i = 0; i < Blocks.Count; i++)
        {
            if (Blocks[i].BlockDirection == Story_EnvBlock.Direction.Left)
            {
                left = Mathf.Max(left, Blocks[i].Pos);
            }
        }
        return left;
    }
    [ContextMenu("SetCurrent")]
    public void SetCurrent()
    {
        SetEnv(CurrentEnv);
    }

    public void SetEnv(int n)
    {

        // The previous index has to be saved before CurrentEnv changes, because GetPoint uses it
        // to pick the spawn point matching where the character came from.
        var last = CurrentEnv;

        CurrentEnv = n;

        for (var a = 0; a < Envs.Length; a++)
        {
            Envs[a].Obj.SetActive(a == n);
        }

        Story_GamePlay.Instance.MyCharacter.MyDriver.SetAvatar(Envs[CurrentEnv].AvatarIndex);

        Story_GamePlay.Instance.MyCharacter.RefreshEnv();

        Story_GamePlay.Instance.MyCharacter.Active(Story_GamePlay.Instance.GetDefaultPos(Envs[CurrentEnv].GetPoint(last)));
        // The camera snaps after the character is placed, so it frames the new spawn position
        // inside the new environment's limits.
        Story_GamePlay.Instance.MyCamera.FixPos();

        LastEnv = last;
        Button.Instance_OnChangeEnv(n);

    }
    // Update is called once per frame
    void Update()
    {
        if (Debug.isDebugBuild)
        {
            // Debug builds only: typing 1, 2 or 3 jumps to environments 0, 1 or 2.
            if (Input.inputString.Contains("1"))
            {
                SetEnv(0);
            }
            if (Input.inputString.Contains("2"))
            {
                SetEnv(1);
            }
            if (Input.inputString.Contains("3"))
            {
                SetEnv(2);
            }
        }
    }

    [System.Serializable]
    public class Env
    {
        public string Name;
        public GameObject Obj;
        public Story_Env Limit;
        public Vector3 DefaultPos;
        public bool IsLeaf;
        public int AvatarIndex;
        public SpawnPoint[] Points;

        public Vector3 GetPoint(int last)
        {
            Debug.Log("Get last " + last);
            // Returns the first spawn point whose EnvIndex equals the previous environment; if
            // none matches, DefaultPos is used.
            for (var a = 0; a < Points.Length; a++)
            {
                if (Points[a].EnvIndex == last)
                {
                    Debug.Log("Get point " + a + " , " + Points[a].Pos);
                    return Points[a].Pos;
                }
            }
            Debug.Log("Get point defualt");

            return DefaultPos;
        }

        [System.Serializable]
        public class SpawnPoint
        {
            public int EnvIndex;
            public Vector3 Pos;
        }

    }
}
