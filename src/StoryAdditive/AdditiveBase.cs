using UnityEngine;

namespace StoryAdditive
{
    /// <summary>
    /// Controller of a scene played through AdditiveSystem; Init runs when the scene starts and
    /// End closes it.
    /// </summary>
    public class AdditiveBase : MonoBehaviour
    {
        protected virtual void Start()
        {
            Init();
        }

        /// <summary>
        /// Uncovers the black loading that hid the scene's load.
        /// </summary>
        public virtual void Init()
        {
            AdditiveSystem.Instance.BlackLoading.Hide(null);
        }

        public virtual void End()
        {
            AdditiveSystem.Instance.End();
        }
    }
}
