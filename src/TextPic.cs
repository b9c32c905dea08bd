using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Chat text with inline pictures (expression codes written as &lt;quad .../&gt; tags) and links
/// (&lt;url=DATA&gt;label&lt;/url&gt; or &lt;a href=DATA&gt;). A click on the text reports its link's
/// DATA through <see cref="onHrefClick"/>.
/// </summary>
public class TextPic : Text, IPointerClickHandler
{
    public class HrefClickEvent : UnityEvent<string> { }

    static readonly Regex sHref = new Regex(@"<(?:url|a href)=([^>]*)>", RegexOptions.Singleline);
    static readonly Regex sQuad = new Regex(@"<quad\b[^>]*>", RegexOptions.Singleline);
    static readonly Regex sTag = new Regex(@"</?[a-zA-Z]+(?:[= ][^>]*)?>", RegexOptions.Singleline);

    public HrefClickEvent onHrefClick = new HrefClickEvent();

    public void OnPointerClick(PointerEventData eventData)
    {
        Match m = sHref.Match(text ?? string.Empty);
        if (m.Success)
            onHrefClick.Invoke(m.Groups[1].Value.Trim('"', '\''));
    }

    /// <summary>Empties the text and drops its link listeners before the item goes back to a pool.</summary>
    public void Close()
    {
        text = string.Empty;
        onHrefClick.RemoveAllListeners();
    }

    /// <summary>
    /// Measures <paramref name="content"/> as <paramref name="textPic"/> would lay it out in lines of
    /// <paramref name="maxWidth"/>: <paramref name="width"/> is the widest line, <paramref name="height"/>
    /// the line count times <paramref name="lineHeight"/>. A picture is <paramref name="picSize"/> wide;
    /// with <paramref name="picSetsLineHeight"/> a line holding a picture is at least that tall.
    /// </summary>
    public static void GetPicTextContent(TextPic textPic, string content, float maxWidth, float lineHeight, float picSize,
        ref float width, ref float height, bool picSetsLineHeight = false)
    {
        float fontSize = textPic != null ? textPic.fontSize : picSize;
        content = content ?? string.Empty;
        content = sQuad.Replace(content, "\u0001");
        content = sTag.Replace(content, string.Empty);

        float widest = 0f, lineW = 0f, total = 0f, curLineH = lineHeight;
        for (int i = 0; i <= content.Length; i++)
        {
            bool end = i == content.Length;
            char c = end ? '\n' : content[i];
            if (c == '\n')
            {
                widest = Mathf.Max(widest, lineW);
                total += curLineH;
                lineW = 0f;
                curLineH = lineHeight;
                continue;
            }
            float w = c == '\u0001' ? picSize : (c > 0x2E80 ? fontSize : fontSize * 0.5f);
            if (lineW + w > maxWidth && lineW > 0f)
            {
                widest = Mathf.Max(widest, lineW);
                total += curLineH;
                lineW = 0f;
                curLineH = lineHeight;
            }
            lineW += w;
            if (c == '\u0001' && picSetsLineHeight)
                curLineH = Mathf.Max(curLineH, picSize);
        }
        width = Mathf.Min(widest, maxWidth);
        height = total;
    }
}
