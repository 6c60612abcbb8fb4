/*
 * Turns an NPC toward a given x by setting the sign of localScale.x, optionally toward the player
 * every frame, and can restore the scale saved before the last turn.
 */
using Spine.Unity;
using UnityEngine;

public class Story_NPC : MonoBehaviour
{
    public Transform MyTransform;
    public float Normal = 1;
    public bool InUpdate;
    Vector3 normalLook;
    public void LookAtPlayer(float x)
    {
        normalLook = MyTransform.localScale;
        // A player to the right gives +Normal, otherwise -Normal; y and z keep their values.
        if (MyTransform.position.x < x)
        {
            MyTransform.localScale = new Vector3(Normal, MyTransform.localScale.y, MyTransform.localScale.z);
        }
        else
        {
            MyTransform.localScale = new Vector3(-Normal, MyTransform.localScale.y, MyTransform.localScale.z);
        }
    }

    public void LookNormal()
    {
        MyTransform.localScale = normalLook;
    }

    private void Update()
    {
        if (InUpdate)
        {
            LookAtPlayer(Story_GamePlay.Instance.MyCharacter.transform.position.x);
        }
    }
}
