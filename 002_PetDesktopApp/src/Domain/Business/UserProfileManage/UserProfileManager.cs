/*
 * Loads the signed-in user's profile from the server and copies it into shared client state. On an
 * error code or missing data it reports a load-failure event and returns false with the error
 * text. On success it updates the identity, figure and currency values and tags Sentry's scope
 * with the user and device. It then rebuilds the figure-motion table and applies the privacy-mode
 * setting.
 */
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.ViewModels.Set;
using PetService.Http.Login;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using BaseInfoDto = PetService.Http.Login.User.BaseInfo;
using static PetDesktopApp.Domain.Model.Global;
using Sentry;


namespace PetDesktopApp.Domain.Business.UserProfileManage
{

    public class UserProfileManager : SingletonBase<UserProfileManager>
    {
        /// <summary>
        /// 拉取用户个人信息
        /// </summary>
        /// <returns></returns>

        public async Task<(bool success, string message)> PullUserProfile()
        {
            var resp = await User.GetInfo();
            // A non-zero error code and a null payload both count as failure, so the assignments
            // below never read null data.
            if (resp.ErrorCode != 0 || resp.Data == null)
            {
                VolcDataRequestManager.Instance.Post(VolcEvents.LOAD_USER_IFNO_FAILURE,
                                                                new Newtonsoft.Json.Linq.JObject
                                                                {
                                                                    ["error_code"] = resp.ErrorCode,
                                                                    ["msg"] = resp.ErrorMessage
                                                                });
                return (false, $"load user info failed:${resp.ErrorMessage}");
            }
            VipState = resp.Data.VipStatus;
            UserId = resp.Data.Id;
            UserName = resp.Data.UserName;
            IsSuperuser = resp.Data.IsSuperuser;
            Language = resp.Data.CharacterLanguage;
            CurrentCharaterId = resp.Data.CharacterBeingUsed;
            CurrentFigureId = resp.Data.FigureBeingId;
            CurrentFigureName = resp.Data.FigureName;
            Electricity = resp.Data.Electricity;
            Coins = resp.Data.Coins;
            Diamonds = resp.Data.Diamonds;
            // Sentry events sent after this point carry this user id, user name and device id.
            SentrySdk.ConfigureScope((scope) =>
            {
                scope.User.Id = resp.Data.Id.ToString();
                scope.User.Username = resp.Data.UserName;
                scope.SetExtra("device_id", DeviceIdHelper.NativeDeviceId.Value);
            });
            LogUtil.LogInfo("pull user info success");
            try
            {
                // Round-trips UserFigureAction through JSON to convert it into a map from long
                // keys to string-keyed lists of ints. If conversion fails, the previous table
                // stays and the pull still succeeds.
                Global.AllFigureMotions = JsonSerializer.Deserialize<Dictionary<long, Dictionary<string, List<int>>>>(JsonSerializer.Serialize(resp.Data.UserFigureAction));
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, "process AllFigureMotions failed");
            }
            //设置瞬间隐藏
            Global.Container.Resolve<SetViewModel>().IsPrivacyMode = resp.Data.PrivacyModeSwitch;

            return (true, string.Empty);
        }
    }
}
