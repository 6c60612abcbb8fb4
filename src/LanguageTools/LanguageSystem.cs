/*
 * Keeps a reference to the shared string table, fetched once when the component starts.
 */
using UnityEngine;

namespace LanguageTools {
    public class LanguageSystem : MonoBehaviour {

        public StringTable MyStringTable;

        // Start is called before the first frame update
        void Start() {
            MyStringTable = StringTable.Instance;
        }
    }
}
