/*
 * Uploads local log files to TOS storage. The base worker runs a threading timer every ten
 * minutes, and each run uploads today's file. A day change uploads yesterday's file one second
 * later. Both paths skip when there is no token. The file is read whole into memory and uploaded
 * under a key built from area, user id, device id and file name, with a ten-second cancellation.
 * Failures are logged, not rethrown.
 */
using PetClient.Helper;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using Config = PetDesktopApp.Helper.Config;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.TOS;
using Prism.Events;
using Prism.Ioc;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace PetDesktopApp.Domain.Business.UploadLog;

public class UploadLogWorker : ContinuousWorker<UploadLogWorker>
{
    public UploadLogWorker() : base(ContinuousWorker.TimerType.ThreadingTimer, TimeSpan.FromMinutes(10))
    {
        ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<CrossDayActiveEvent>()
            .Subscribe(OnCrossDayActive);

        // This delegate is what the base worker runs on each ten-minute tick.
        _taskAction = () =>
        {
            //1.若没有token直接跳过，因为多用户日志上传是以token作为区分依据，这里为空直接跳过
            if (!string.IsNullOrEmpty(Global.Token))
            {
                // The file name follows the yyyy-MM-dd.log pattern, the same one
                // UploadYesterdayLogs uses.
                ReadAndPutLogFileStream($"{DateTime.Now.ToString("yyyy-MM-dd")}.log");
            }
        };
    }

    public static async void ReadAndPutLogFileStream(string timeFile)
    {
        try
        {
            //构建日志文件路径
            var logFilePath = Path.Combine(FileHelper.GetLogDir(), timeFile);

            //检查指定路径的文件是否存在
            if (!File.Exists(logFilePath))
            {
                // A missing file is logged as info only, so a day with no logging simply uploads
                // nothing.
                LogUtil.LogInfo($"Log file not found: {logFilePath}");
                return;
            }

            //读取文件内容为二进制格式
            byte[] binaryData;
            // FileShare.ReadWrite lets this open a file the logger still holds open for writing.
            using (FileStream fileStream = new FileStream(logFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                binaryData = new byte[fileStream.Length];
                await fileStream.ReadAsync(binaryData, 0, binaryData.Length); //异步读取文件内容
            }

            using (MemoryStream requestContent = new MemoryStream(binaryData))
            {
                // The object key has the form client/logs/area/user id/device id/file name, with
                // the file name unchanged from the caller.
                await TosHelper.Instance.UploadAsync($"client/logs/{Config.AREA}/{Global.UserId}/{DeviceIdHelper.NativeDeviceId.Value}/{timeFile}", requestContent, new CancellationTokenSource(10000).Token, 3);
            }
        }
        catch (Exception ex)
        {
            LogUtil.LogError(ex, "Get Local Log Error：");
        }
    }

    private void OnCrossDayActive()
    {
        UploadYesterdayLogs();
    }

    private async void UploadYesterdayLogs()
    {
        //1.若没有token直接跳过，因为多用户日志上传是以token作为区分依据，这里为空直接跳过
        if (string.IsNullOrEmpty(Global.Token))
        {
            return;
        }

        await Task.Delay(TimeSpan.FromSeconds(1)).ContinueWith(task =>
        {
            // Yesterday is computed when the continuation runs, one second after the day-change
            // event, relative to the current local time.
            DateTime yesterday = DateTime.Now;
            yesterday = yesterday.AddDays(-1);

            ReadAndPutLogFileStream($"{yesterday.ToString("yyyy-MM-dd")}.log");
        });
    }
}
