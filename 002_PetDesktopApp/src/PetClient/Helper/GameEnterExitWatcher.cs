using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace PetClient.Helper
{
    /// <summary>
    /// 每 3 秒查看列表中的游戏是否在运行，进入/退出游戏时回调
    /// </summary>
    public class GameEnterExitWatcher
    {
        private static JArray games;

        private Timer timer;

        private bool isInGame;

        public static void NeedPolicingListInit(JArray gameInitInfo)
        {
            games = gameInitInfo;
        }

        public void Start(Action<bool> onGameEnterOrExit)
        {
            timer = new Timer(_ =>
            {
                var running = Process.GetProcesses().Select(p => p.ProcessName).ToArray();
                bool inGame = FindGame(games, running) != null;
                if (inGame != isInGame)
                {
                    isInGame = inGame;
                    onGameEnterOrExit(inGame);
                }
            }, null, TimeSpan.Zero, TimeSpan.FromSeconds(3));
        }

        /// <summary>
        /// 列表中进程名在 processNames 里的第一个游戏
        /// </summary>
        internal static JToken FindGame(JArray games, params string[] processNames)
        {
            return games?.FirstOrDefault(g => processNames.Contains(Path.GetFileNameWithoutExtension((string)g["process_name"]), StringComparer.OrdinalIgnoreCase));
        }
    }
}
