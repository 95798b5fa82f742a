// Stand-in for Fungus's Localization and DialogInput components (outside code, not here).
using UnityEngine;

namespace Fungus
{
    public class Localization : MonoBehaviour
    {
        public string activeLanguage = "";
        public void SetActiveLanguage(string languageName, bool forceUpdateSceneText = false) { activeLanguage = languageName; }
        public void ClearLocalizeableCache() { }
    }

    public class DialogInput : MonoBehaviour
    {
        public bool nextLineFlag;
        public void SetNextLineFlag() { nextLineFlag = true; }
    }
}
