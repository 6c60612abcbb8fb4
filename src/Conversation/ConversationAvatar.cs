/*
 * Represents one talking character as a UI object driven by a Spine skeleton graphic. Active
 * reparents the rect, resets it, shows the object and then picks a face animation. SetMode(string)
 * compares the name, trimmed and lowercased, against every entry in Faces; the last match wins,
 * and NormalFace is used when none matches. SetMode(FaceMode) picks by enum instead and always
 * loops.
 */
using UnityEngine;
using Spine.Unity;
using System.Collections.Generic;

namespace Conversation
{
    public class ConversationAvatar : MonoBehaviour
    {

        public string CharacterName;

        public Color TextColor = Color.white;

        public GameObject MyGameObject;
        public RectTransform MyRect;

        public SkeletonGraphic AvatarSpineGraphic;

        public FaceClass NormalFace;

        public List<FaceClass> Faces;

        public void Active(RectTransform parent, string mode)
        {
            // After reparenting, scale is reset to 1 and the anchored position to zero, so the
            // avatar sits at the parent's origin wherever the clone came from.
            MyRect.SetParent(parent);
            MyRect.localScale = new Vector3(1, 1, 1);
            MyRect.anchoredPosition = Vector3.zero;

            MyGameObject.SetActive(true);

            SetMode(mode);
        }

        public void Deactive()
        {
            MyGameObject.SetActive(false);
        }

        public void Destroy()
        {
            // This resolves to Unity's static Object.Destroy and removes the whole game object,
            // not only this component.
            Destroy(MyGameObject);
        }

        public void SetMode(string name)
        {
            if (AvatarSpineGraphic == null) return;

            bool isLoop = false;
            string animName = "";
            for (int i = 0; i < Faces.Count; i++)
            {
                // Example: entries "Happy" and " happy " both match "HAPPY"; the later one sets
                // animName and isLoop.
                if (Faces[i].AnimName.ToLower().Trim() == name.ToLower().Trim())
                {
                    animName = Faces[i].AnimName;
                    isLoop = Faces[i].IsLoop;
                }
            }

            // If no entry matched, animName is still empty and NormalFace supplies both the name
            // and the loop flag.
            if (string.IsNullOrEmpty(animName))
            {
                animName = NormalFace.AnimName;
                isLoop = NormalFace.IsLoop;
            }

            AvatarSpineGraphic.AnimationState.SetAnimation(0, animName, isLoop);
        }

        public void SetMode(FaceMode mode)
        {
            string animName = "";
            for (int i = 0; i < Faces.Count; i++)
            {
                if (Faces[i].Mode == mode)
                {
                    animName = Faces[i].AnimName;
                }
            }

            AvatarSpineGraphic.AnimationState.SetAnimation(0, animName, true);
        }


        [System.Serializable]
        public class FaceClass
        {
            public FaceMode Mode;
            public GameObject Object;
            public string AnimName;
            public bool IsLoop = true;
        }
    }
}
