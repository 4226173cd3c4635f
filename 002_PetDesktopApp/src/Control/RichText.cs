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
        public const int neutral = 0;
    }
}
