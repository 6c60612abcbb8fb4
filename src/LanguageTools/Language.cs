/*
 * Holds one language's translations as a list of tagged words. GetTranslation returns the first
 * word whose tag matches exactly, or logs an error and returns null when none does.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanguageTools {
    [CreateAssetMenu(menuName = "LanguageSystem/Languege")]
    public class Language : ScriptableObject {

        public List<Word> Words;


        public string GetTranslation(string tag) {
            for (var i = 0; i < Words.Count; i++) {
                if (Words[i].WordTag == tag) {
                    return Words[i].Translation;
                }
            }
            Debug.LogError("In languege not find word - " + tag);
            return null;
        }
        [Serializable]
        public class Word : WordEntity {
            [Multiline]
            public string Translation;
        }
    }
}
