// Stand-in for TextMesh Pro's TextMeshPro component: there is no renderer here, so a new text is
// written to standard output, the object's name first.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : Component
    {
        private string shownText = string.Empty;
        public Color color = Color.white;

        public string text
        {
            get { return shownText; }
            set
            {
                if (!Engine.building)
                {
                    // Trailing blanks and empty slots show as nothing.
                    Debug.Log(gameObject.name + ": " + value.TrimEnd(' ', '\0'));
                }
                shownText = value;
            }
        }

        public RectTransform rectTransform => (RectTransform)transform;
    }
}
