/*
 * Holds a character's transform, root object and avatar variants, each variant an object with its
 * own Animator. SetAvatar turns on only the chosen variant, and MyAnimator reads that variant's
 * Animator; Spawn and SetParent place the character.
 */
using System;
using UnityEngine;

public class CharacterBase : MonoBehaviour
{
    [Serializable]
    public class Avatar
    {
        public GameObject Obj;
        public Animator Animator;
    }

    public Transform MyTransform;
    public GameObject MyGameObject;
    public Avatar[] Avatars;

    public int CurrentAvatar;

    public float StepValue;
    public float RunStepValue;

    private bool isMove;

    private Vector3 moveDirection;


    public Animator MyAnimator
    {
        get
        {
            return Avatars[CurrentAvatar].Animator;
        }
    }

    public void SetAvatar(int index)
    {
        // The index is not checked: one outside Avatars hides every variant and makes MyAnimator
        // throw.
        CurrentAvatar = index;
        for (int i = 0; i < Avatars.Length; i++)
        {
            Avatars[i].Obj.SetActive(i == index);
        }
    }

    public void Spawn(Vector3 pos)
    {
        MyTransform.position = pos;
        MyGameObject.SetActive(true);
    }

    public void SetParent(Transform transform)
    {
        MyTransform.SetParent(transform);
        MyTransform.localEulerAngles = Vector3.zero;
        MyTransform.localPosition = Vector3.zero;
    }
}
