// Stand-in for TextMesh Pro's UI text component (TMPro), written for this project: text and
// colour kept as serialized values.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        [SerializeField] private string m_text = "";
        [SerializeField] private Color m_color = Color.white;

        public string text { get { return m_text; } set { m_text = value; } }
        public Color color { get { return m_color; } set { m_color = value; } }
    }
}
