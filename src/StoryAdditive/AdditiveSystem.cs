using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StoryAdditive
{
    /// <summary>
    /// Plays a scene on top of the story: Show loads it additively, its AdditiveBase starts it, and
    /// End unloads it behind the black loading and reports back.
    /// </summary>
    public class AdditiveSystem : MonoBehaviour
    {
        private static AdditiveSystem _refrence;
        public static AdditiveSystem Instance
        {
            get
            {
                return _refrence;
            }
        }

        public Story_BlackLoading BlackLoading;

        private string _sceneName;
        private string _endText;
        private Action<bool> _end;

        void Awake()
        {
            _refrence = this;
        }

        public void Show(string scene, string endText, Action<bool> end)
        {
            _sceneName = scene;
            _endText = endText;
            _end = end;
            Scenes.LoadAdditive(scene);
        }

        /// <summary>
        /// Called by the scene's AdditiveBase when it is done; the scene is unloaded once the black
        /// loading covers it.
        /// </summary>
        public void End()
        {
            BlackLoading.Show(_endText, () =>
            {
                SceneManager.UnloadSceneAsync(_sceneName);
                Action<bool> end = _end;
                _end = null;
                if (end != null)
                    end(true);
            });
        }
    }
}
