// Stand-in for TextMesh Pro: text components that keep their text (rich-text tags included),
// colour and the other set values; links are read from <link=ID>…</link> tags (their text without
// tags, as shown); a link is under the pointer that StandIn.Runtime.PointAt places; the input field
// keeps its text and raises onEndEdit.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        Left,
        Center,
        Right
    }

    public struct TMP_LinkInfo
    {
        internal string id;
        internal string text;

        public string GetLinkID() => id;

        public string GetLinkText() => text;
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    public class TMP_Text : MaskableGraphic
    {
        private static readonly Regex s_link = new Regex("<link=\"?([^\">]*)\"?>(.*?)</link>", RegexOptions.Singleline);
        private static readonly Regex s_tag = new Regex("<[^>]*>");

        [SerializeField] protected string m_text = "";
        public float fontSize = 36f;
        public TextAlignmentOptions alignment;

        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }

        public void SetText(string sourceText) => text = sourceText;

        /// <summary>
        /// Parsed anew from the markup on each read, so it matches text set in the same frame;
        /// TextMesh Pro fills textInfo only when it generates the text, so there a new text needs
        /// ForceMeshUpdate before its links show.
        /// </summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                List<TMP_LinkInfo> links = new List<TMP_LinkInfo>();
                foreach (Match match in s_link.Matches(m_text))
                {
                    links.Add(new TMP_LinkInfo { id = match.Groups[1].Value, text = s_tag.Replace(match.Groups[2].Value, "") });
                }
                return new TMP_TextInfo { linkInfo = links.ToArray() };
            }
        }

    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
        public int sortingOrder;
    }

    public static class TMP_TextUtilities
    {
        // There is no screen here: the pointer is over the object (and the link of its text) that
        // StandIn.Runtime.PointAt names, until it points elsewhere.
        internal static GameObject s_pointed;
        internal static string s_pointedLink;

        public static bool IsIntersectingRectTransform(RectTransform rectTransform, Vector3 position, Camera camera)
        {
            return s_pointed != null && rectTransform != null && rectTransform.gameObject == s_pointed;
        }

        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            if (s_pointed == null || text.gameObject != s_pointed)
            {
                return -1;
            }
            return System.Array.FindIndex(text.textInfo.linkInfo, link => link.GetLinkID() == s_pointedLink);
        }
    }

    public class TMP_InputField : Selectable, ISubmitHandler
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = "";
        public TMP_Text textComponent;
        public bool multiLine;
        public int characterLimit;
        public SubmitEvent onEndEdit = new SubmitEvent();

        public bool isFocused { get; private set; }

        public string text
        {
            get => m_Text;
            set
            {
                string limited = value ?? "";
                if (characterLimit > 0 && limited.Length > characterLimit)
                {
                    limited = limited.Substring(0, characterLimit);
                }
                if (limited == m_Text)
                {
                    return;
                }
                m_Text = limited;
                if (textComponent != null)
                {
                    textComponent.text = limited;
                }
            }
        }

        public void ActivateInputField() => isFocused = true;

        public void DeactivateInputField()
        {
            if (!isFocused)
            {
                return;
            }
            isFocused = false;
            onEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            isFocused = true;
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            base.OnDeselect(eventData);
            DeactivateInputField();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            isFocused = true;
            DeactivateInputField();
        }
    }
}
