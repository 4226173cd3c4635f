/*
 * Reveals an audio clip's text piece by piece in step with its playback. Each timer tick emits one
 * character, except that each anchor element in the text is emitted whole as a single link piece.
 * AddTextDisplayListener stops any earlier run, finds the anchors, spreads the audio duration
 * evenly over the pieces and starts a thread-pool timer. TimerCallback then walks the text with
 * curIndex and mcIndex and hands each piece to the callback until the text ends or the token is
 * cancelled. The callback, timer and index fields serve one run at a time.
 */
using PetDesktopApp.Assets.LanguageSourse;
using PetDesktopApp.Control;
using PetDesktopApp.Helper.Audio;
using PetDesktopApp.Helper.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;

namespace PetDesktopApp.Helper
{
    class AudioTextManager
    {
        Timer? timer;
        string _audioText;
        MatchCollection mc;
        int curIndex = 0;
        int mcIndex = 0;

        
        private event EventHandler<RichText>? TextDisplayed;

        /// <summary>
        /// 添加文字展示监听器
        /// </summary>
        /// <param name="audioInfo">音频信息</param>
        /// <param name="audioDuration">音频时长(ms)</param>
        /// <param name="TextDisplayCallback">文字展示回调</param>
        public void AddTextDisplayListener(AudioInfo audioInfo,double audioDuration, EventHandler<RichText>? TextDisplayCallback, CancellationToken? cancellationToken, int delayTime = 0)
        {
            if (TextDisplayCallback == null)
            {
                return;
            }

            if (TextDisplayCallback!=null)
            {
                Stop();
            }

            TextDisplayed = TextDisplayCallback;
            _audioText = audioInfo.AudioText!;
            if (_audioText?.Length<1)
            {
                return;
            }
            double interval;
            string pattern = @"(?is)<a[^>]*?href=(['""]?)(?<url>[^'""\s>]+)\1[^>]*>(?<text>(?:(?!</?a\b).)*)</a>";
            Regex regex = new Regex(pattern);
           
            mc = regex.Matches(audioInfo.AudioText!);
            // There is one tick per plain character plus one per link. For example, a 20-character
            // text holding one 12-character anchor gives 20 - 12 + 1 = 9 pieces, so 900 ms of
            // audio yields a 100 ms interval. An interval under 1 ms starts no timer at all.
            interval = audioDuration / (audioInfo.AudioText!.Length - mc.Sum(m => m.Length)+mc.Count);
            if (interval < 1)
                return;
            mcIndex = 0;
            // The nullable token is passed as the timer state, and delayTime postpones the first
            // piece. The callback runs on a thread-pool thread, so handlers are invoked off the UI
            // thread.
            timer = new Timer(TimerCallback,cancellationToken,delayTime, (int)interval);
        }

        private void TimerCallback(object? state)
        {
            if (state!=null&&state is CancellationToken token)
            {
                if (token.IsCancellationRequested)
                {
                    Stop();
                    return;
                }
            }
           
            if (_audioText==null||curIndex >= _audioText.Length)
            {
                Stop();
                return;
            }
            RichText richText = new RichText();
            // A link is emitted only when the cursor lands exactly on the next match's start.
            // Matches come in text order, so advancing curIndex by the whole match length keeps
            // both indices in step.
            if (mc!=null&&mcIndex< mc.Count&&curIndex==mc[mcIndex].Index)
            {
                string input = mc[mcIndex].Value;

                // 正则表达式用于匹配属性名和属性值
                string attrPattern = @"(\w+)\s*=\s*(['""]?)([^'""]*?)\2";

                MatchCollection attrMatches = Regex.Matches(input, attrPattern);

                // 用于存储属性名和值的字典
                Dictionary<string, string> attributes = new Dictionary<string, string>();
                foreach (Match attrMatch in attrMatches)
                {
                    string key = attrMatch.Groups[1].Value;  // 属性名
                    string value = attrMatch.Groups[3].Value; // 属性值
                    attributes[key] = value;
                }

                richText.TextType = RichTextType.Link;
                richText.Text = mc[mcIndex].Groups["text"].Value;
                richText.Link = mc[mcIndex].Groups["url"].Value;
                richText.AllProps = attributes;
                if (string.IsNullOrEmpty(richText.Text))
                {
                    richText.Text = Language.ShowDetails;
                }
                curIndex += mc[mcIndex].Length;
                mcIndex++;
            }
            else
            {
                richText.TextType = RichTextType.Text;
                richText.Text = _audioText[curIndex].ToString();
                curIndex++;
            }
            TextDisplayed?.Invoke(null, richText);
        }

        internal void Stop()
        {
            timer?.Dispose();
            curIndex = 0;
        }
    }
}
