namespace PetDesktopApp.Control
{
    public enum RichTextType
    {
        Text,
        Link,
        ThinkingText
    }

    /// <summary>
    /// 一段对话文字: 普通文字、思考中的文字或链接
    /// </summary>
    public class RichText
    {
        public RichTextType TextType { get; set; }

        public string Text { get; set; }

        public string Link { get; set; }

        /// <summary>
        /// 链接标签上的全部属性
        /// </summary>
        public Dictionary<string, string> AllProps { get; set; }
    }

    /// <summary>
    /// 语音的表情编号
    /// </summary>
    public static class Emotion
    {
        /// <summary>
        /// Value 0 is the neutral emotion.
        /// </summary>
        public const int neutral = 0;
    }

    public static class RichTextExtend
    {
        /// <summary>
        /// 显示消息文本, 其中的链接可点击
        /// </summary>
        public static void SetRichText(this TextBlock textBlock, string text)
        {
            textBlock.Inlines.Clear();
            foreach (var part in System.Text.RegularExpressions.Regex.Split(text ?? "", @"(https?://\S+)"))
            {
                if (part.StartsWith("http"))
                {
                    var link = new System.Windows.Documents.Hyperlink(new System.Windows.Documents.Run(part)) { NavigateUri = new Uri(part) };
                    link.RequestNavigate += (s, e) => PetDesktopApp.Helper.HyperlinkHelper.OpenLink(e.Uri.AbsoluteUri);
                    textBlock.Inlines.Add(link);
                }
                else if (part.Length > 0)
                {
                    textBlock.Inlines.Add(new System.Windows.Documents.Run(part));
                }
            }
        }
    }
}
