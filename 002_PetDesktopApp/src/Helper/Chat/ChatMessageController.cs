/*
 * Keeps one process-wide timer for the reply to the most recent message. WaitingMessage restarts a
 * wait of OutTime seconds (15 by default), and OnReciveMessage cancels it. If the wait runs out,
 * playTimeOutVoice returns the pet to breathing and posts a WAIT_OUT_TIME event.
 */
using Newtonsoft.Json.Linq;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Status.Behavior;
using PetDesktopApp.Helper.Volc.data;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PetDesktopApp.Helper.Chat
{
    public class ChatMessageController
    {


        /// <summary>
        /// Created lazily in Instance with double-checked locking.
        /// </summary>
        private static ChatMessageController instance = null;
        private static readonly object lockObject = new object();


        /// <summary>
        /// Timeout in seconds, shared by all waits and read each time a wait starts.
        /// </summary>
        public static int OutTime = 15;
        /// <summary>
        /// Source for the single active wait; it is replaced on every WaitingMessage call.
        /// </summary>
        private CancellationTokenSource TaskCancelTokenSource;

        private ChatMessageController()
        {
        }

        public static ChatMessageController Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObject)
                    {
                        if (instance == null)
                        {
                            instance = new ChatMessageController();
                        }
                    }
                }
                return instance;
            }
        }

        public void WaitingMessage(string messageId)
        {
            // The previous wait is canceled first, so only the newest message can time out.
            TaskCancelTokenSource?.Cancel();

            TaskCancelTokenSource = new CancellationTokenSource();
            CancellationToken cancelToken = TaskCancelTokenSource.Token;

            var delayTask = Task.Delay(TimeSpan.FromSeconds(OutTime), cancelToken);
            delayTask.ContinueWith(t =>
            {
                // A canceled delay ends in the canceled state, so only a delay that runs its full
                // length reaches playTimeOutVoice.
                if (!t.IsCanceled)
                {
                    playTimeOutVoice();
                }
            });
        }


        public void OnReciveMessage(string messageId)
        {
            // Any id that is not null cancels the current wait, whichever message it belongs to.
            if (messageId == null)
            {
                return;
            }
            TaskCancelTokenSource?.Cancel();
        }

        public void playTimeOutVoice()
        {
            PetBehaviorManager.Instance.Push(PetBehavior.BREATHING);

            // Reads the shared id at the moment of the timeout, not the id that was passed to
            // WaitingMessage.
            VolcDataRequestManager.Instance.Post(VolcEvents.WAIT_OUT_TIME, new JObject() { { "context_id", Global.CurrentClientMsgId } });

        }

    }

}
