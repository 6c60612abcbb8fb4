/*
 * Describes the translation setup: the available languages, each tied to its Language asset, and
 * the list of word tags with categories that those assets translate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanguageTools {
    [CreateAssetMenu(menuName = "LanguageSystem/StringTable")]
    public class StringTable : ScriptableObject {
        private static StringTable _refrence;
        public static StringTable Instance {
            get {
                // The table is loaded lazily from the Resources path on first use and then cached.
                // Unity's null check also reloads it if the cached asset has been destroyed.
                if (_refrence == null) {
                    _refrence = Resources.Load<StringTable>("LanguageSystem/StringTable");
                }

                return _refrence;
            }
        }
        public LanguageClass[] MyLanguage;
        public List<WordEntity> WordEntity;


        /// <summary>
        /// Appends without checking for an existing tag.
        /// </summary>
        public void AddWordEntity(WordEntity w) {
            WordEntity.Add(w);
        }
    }
    [Serializable]
    public class LanguageClass {
        public string Name;
        public string AbbreviationName;
        public LanguageType Type;

        public Language Database;
    }   
    [Serializable]
    public class WordEntity {
        public string WordTag;
        public CategoryType Category;
        public WordEntity (string wordTag, CategoryType category) {
            WordTag = wordTag;
            Category = category;
        }
        public WordEntity () {
        }
    }
}
