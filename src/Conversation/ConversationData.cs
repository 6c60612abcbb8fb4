using UnityEngine;
using System.Collections.Generic;

namespace Conversation
{
    [CreateAssetMenu(menuName = "ConversationSystem/Conversation")]
    public class ConversationData : ScriptableObject
    {
        public List<ConversationAvatar> Avatars;

        public bool IsStartWithCustomSound;
        public AudioClip StartSound;

        public List<Dialogue> Dialogues;

        [ContextMenu("2 to 2")]
        public void Editor_SetSolvelia1to2()
        {
            for (int i = 0; i < Dialogues.Count; i ++)
            {
                if (i%2 == 0)
                {
                    Dialogues[i].WithoutAvatar = false;
                    Dialogues[i].AvatarIndex = 1;
                    Dialogues[i].Vision = VisionAlign.Right;
                }
            }
            _SetDirty();
        }
        [ContextMenu("1 to 1")]
        public void Editor_SetSolvelia1to1()
        {
            for (int i = 0; i < Dialogues.Count; i++)
            {
                if (i % 2 != 0)
                {
                    Dialogues[i].WithoutAvatar = false;
                    Dialogues[i].AvatarIndex = 0;
                }
            }
            _SetDirty();
        }
        [ContextMenu("Left to 1")]
        public void Editor_SetSolveliaLeftto1()
        {
            for (int i = 0; i < Dialogues.Count; i++)
            {
                if (i % 2 != 0)
                {
                    Dialogues[i].Vision = VisionAlign.Left;
                }
            }
            _SetDirty();
        }
        [ContextMenu("Right to 1")]
        public void Editor_SetSolveliaRightto1()
        {
            for (int i = 0; i < Dialogues.Count; i++)
            {
                if (i % 2 != 0)
                {
                    Dialogues[i].Vision = VisionAlign.Right;
                }
            }
            _SetDirty();
        }
        [ContextMenu("Left to 2")]
        public void Editor_SetSolveliaLeftto2()
        {
            for (int i = 0; i < Dialogues.Count; i++)
            {
                if (i % 2 == 0)
                {
                    Dialogues[i].Vision = VisionAlign.Left;
                }
            }
            _SetDirty();
        }
        [ContextMenu("Right to 2")]
        public void Editor_SetSolveliaRightto2()
        {
            for (int i = 0; i < Dialogues.Count; i++)
            {
                if (i % 2 == 0)
                {
                    Dialogues[i].Vision = VisionAlign.Right;
                }
            }
            _SetDirty();
        }

        [ContextMenu("Invert Align")]
        public void Editor_SetInvertAlign()
        {
            for (int i = 0; i < Dialogues.Count; i++)
            {
                if (Dialogues[i].Vision == VisionAlign.Right)
                {
                    Dialogues[i].Vision = VisionAlign.Left;
                }
                else
                {
                    Dialogues[i].Vision = VisionAlign.Right;
                }
            }
            _SetDirty();
        }

        [ContextMenu("Save")]
        public void Editor_Save()
        {
            _SetDirty();
        }

        void _SetDirty()
        {
#if UNITY_EDITOR
            UnityEditor.EditorUtility.SetDirty(this);
            UnityEditor.AssetDatabase.SaveAssets();

#endif
        }


        [System.Serializable]
        public class Dialogue
        {
            public int AvatarIndex;
            public bool WithoutAvatar;
            public bool IsAudible = true;
            public string DialogueID;
            public AudioClip AudioClip;
            public FaceMode FaceMode;
            public string FaceModeAnim;
            public VisionAlign Vision;
            public Color TextColor = Color.white;
            public bool isCustomColor;

        }
    }
}
