using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PetDesktopApp.Helper.Chat
{
    /// <summary>
    /// 渲染端转来的 IM 消息 (IM_MESSAGE 的 param); 回复内容在 ext 的 mc:ext_json 里
    /// </summary>
    public class VolcMessageResponse
    {
        /// <summary>
        /// 10001: 文本消息
        /// </summary>
        [JsonPropertyName("type")]
        public int Type { get; set; }

        [JsonPropertyName("text")]
        public string Text { get; set; }

        [JsonPropertyName("audio_url")]
        public string AudioUrl { get; set; }

        [JsonPropertyName("ext")]
        public MessageExt Ext { get; set; }

        public class MessageExt
        {
            /// <summary>
            /// The name contains a colon, so it only maps through this attribute.
            /// </summary>
            [JsonPropertyName("mc:ext_json")]
            public string ExtJson { get; set; }

            [JsonPropertyName("s:client_message_id")]
            public string MessageClientId { get; set; }
        }

        /// <summary>
        /// This is the shape of Ext.ExtJson after its second deserialization.
        /// </summary>
        public class VolcMessage
        {
            [JsonPropertyName("audio_text")]
            public string AudioText { get; set; }

            [JsonPropertyName("chat_title")]
            public string ChatTitle { get; set; }

            [JsonPropertyName("context_id")]
            public string ContextId { get; set; }

            [JsonPropertyName("emotion")]
            public int Emotion { get; set; }

            [JsonPropertyName("generation_source")]
            public string GenerationSource { get; set; }

            /// <summary>
            /// Null when the key is absent; check before iterating.
            /// </summary>
            [JsonPropertyName("link_content")]
            public List<LinkContent> Link_Content { get; set; }

            [JsonPropertyName("message_mergeid")]
            public string MessageMergeid { get; set; }

            /// <summary>
            /// 1: 推荐话题
            /// </summary>
            [JsonPropertyName("message_type")]
            public int MessageType { get; set; }

            /// <summary>
            /// 1, 3: 流式回答的思考过程
            /// </summary>
            [JsonPropertyName("simple_stage_code")]
            public int SimpleStageCode { get; set; }

            public class LinkContent
            {
                /// <summary>
                /// html_video 或 mp3
                /// </summary>
                [JsonPropertyName("type")]
                public string Type { get; set; }

                [JsonPropertyName("url")]
                public string Url { get; set; }

                [JsonPropertyName("title")]
                public string Title { get; set; }

                /// <summary>
                /// 反序列化后是 JsonElement, html_video 时换成 HtmlVideoExtraInfo
                /// </summary>
                [JsonPropertyName("extra")]
                public dynamic Extra { get; set; }
            }

            /// <summary>
            /// Built from Extra's JsonElement only for html_video links.
            /// </summary>
            public class HtmlVideoExtraInfo
            {
                [JsonPropertyName("title")]
                public string Title { get; set; }

                [JsonPropertyName("question")]
                public string Question { get; set; }

                [JsonPropertyName("time")]
                public string Time { get; set; }

                [JsonPropertyName("platform")]
                public string Platform { get; set; }

                [JsonPropertyName("author")]
                public string Author { get; set; }

                [JsonPropertyName("inject_js")]
                public string InjectJs { get; set; }

                /// <summary>
                /// Sizes and positions are declared as strings. System.Text.Json rejects a JSON
                /// number here by default, and callers must parse the text.
                /// </summary>
                [JsonPropertyName("default_width")]
                public string DefaultWidth { get; set; }

                [JsonPropertyName("default_height")]
                public string DefaultHeight { get; set; }

                [JsonPropertyName("min_width")]
                public string MinWidth { get; set; }

                [JsonPropertyName("min_height")]
                public string MinHeight { get; set; }

                [JsonPropertyName("default_x")]
                public string DefaultX { get; set; }

                [JsonPropertyName("default_y")]
                public string DefaultY { get; set; }

                [JsonPropertyName("message_client_id")]
                public string MessageClientId { get; set; }
            }
        }
    }
}
