/*
 * Receives failure notices from the SensorsData SDK and logs each one as a warning. On the tenth
 * failure seen by this instance, it also sends one diagnostic report through ErrorReport. That
 * report gathers the failure message, public and local IP addresses, device ids, machine name and
 * user id into a JSON object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper.LocalInfoHelper;
using PetDesktopApp.Helper.Log;
using PetService.Http.DataReporter;
using PetService.Http.publicHttp;
using SensorsData.Analytics;
using System;
using System.Threading.Tasks;

namespace PetDesktopApp.Helper.DataReport
{
    internal class OnFailedCallback : ICallback  
    {
        /// <summary>
        /// Stops rising at 10, so failures 1 to 9 only log, failure 10 also reports, and later
        /// failures only log again; the report fires once per callback object.
        /// </summary>
        private int FailedCount = 0;
        public void OnFailed(FailedData failedData)
        {

            if(FailedCount < 10)
            {
                FailedCount++;
                if(FailedCount >= 10)
                {
                    //第10次上报失败的时候，同时上报一条错误信息
                    _ = ReportSensorFailInfo(failedData);
                }
            }
            LogUtil.LogWarning($"sensor report failed:{failedData.errorType},{failedData.failedMessage}");
        }


        /// <summary>
        /// If collecting any field throws, the fields added so far are kept and error_info holds
        /// the message; the finally block then sends the JSON in every case. OnFailed discards the
        /// returned task, so errors from the send are not observed there.
        /// </summary>
        public static async System.Threading.Tasks.Task ReportSensorFailInfo(FailedData failedData)
        {
            JObject jo = new JObject();
            try
            {
                jo.Add("fail_reason", failedData.failedMessage);
                string publicIP = await publicIPRequest.GetPublicIP();
                jo.Add("public_ip", publicIP ?? "获取公网IP失败");
                jo.Add("device_model", Global.GetMachineName());
                jo.Add("native_id", DeviceIdHelper.NativeDeviceId.Value);
                jo.Add("CSharp_id", DeviceIdHelper.CSharpDeviceId.Value);
                jo.Add("computer_name", Environment.MachineName);
                jo.Add("user_id", Global.UserId);
                // Each local address entry becomes its own top-level key; a key already present
                // makes JObject.Add throw, which lands in the catch.
                var ipV4Dic = LocalInfo.GetLocalIpAddress("");
                foreach (var item in ipV4Dic)
                {
                    jo.Add(item.Key, item.Value);
                }
            }
            catch (Exception ex)
            {
                jo.Add("error_info", "ReportSensorFailInfo Have Error" + ex.Message);

            }
            finally
            {
                await ErrorReport.ReportErrorAsync(jo.ToString());
            }
        }
    }
}
