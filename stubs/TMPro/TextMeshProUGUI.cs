// Stand-in for TextMesh Pro's UI text component (TMPro), written for this project: text kept as
// a serialized value.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        [SerializeField] private string m_text = "";

        public string text { get { return m_text; } set { m_text = value; } }
    }
}
