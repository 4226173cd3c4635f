/*
 * Manages local Live2D model packages and switches the displayed character. Packages are
 * identified by their MD5. ZipExists looks for a per-user "<md5>.zip" under the model resource
 * directory. DownloadModel fetches a package into memory, checks its MD5 and stores it in an
 * encrypted zip at that same path. GenerateModelLocalPath maps the package to the relative
 * model3.json path the Live2D page loads. ApplyCharactor ties these together for requests that
 * arrive as JSON from the web page, and reports progress and outcome through the UGC and Live2D
 * command queues and analytics events; GenerateUri and ChangeCharactor set up the page URL and the
 * Global character state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using PetClient.Helper;
using System.Net.Http;
using System.Security.Cryptography;
using System.Windows.Media.Animation;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper.Audio;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.ViewModels.VirtualCharactorStore;
using PetDesktopApp.Web;
using Prism.Events;
using Prism.Ioc;
using PetService.Http.Character;
using PetDesktopApp.Helper.Volc.data;
using Polly;
using Newtonsoft.Json.Linq;

namespace PetDesktopApp.Helper.Live2D
{
    public class ModelChecker
    {
        /// <summary>
        /// Checks for an unpacked model folder: true when a direct subdirectory of the model
        /// resource directory is named exactly modelMD5. A missing resource directory is created
        /// and answers false. Unlike ZipExists, this looks in the shared directory, not the
        /// per-user one.
        /// </summary>
        public static bool Exists(string modelMD5)
        {
            var path = FileHelper.GetModelResDir();
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
                return false;
            }
            var modelPaths = Directory.GetDirectories(path);
            foreach (var it in modelPaths)
            {
                var localModelMd5 = GetLocalModelFileName(it);
                if (localModelMd5 == modelMD5)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks whether the package for modelMD5 is already stored, by looking in the current
        /// user's subfolder of the model resource directory for a file named "&lt;md5&gt;.zip". A
        /// missing folder is created and answers false. A null modelMD5 is compared as an empty
        /// string.
        /// </summary>
        public static bool ZipExists(string modelMD5)
        {
            var path = Path.Combine(FileHelper.GetModelResDir(), $"{Global.UserId}");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
                return false;
            }
            var modelPaths = Directory.GetFiles(path);
            foreach (var it in modelPaths)
            {
                // The extension test is case-sensitive, so a file ending in ".ZIP" is not
                // considered.
                if (it.EndsWith(".zip"))
                {
                    var localModelMd5 = GetLocalModelZipFileName(it);
                    if (localModelMd5 == (modelMD5 ?? ""))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the last path segment without its final four characters, e.g.
        /// "C:\res\7\abc123.zip" gives "abc123". Backslashes become slashes first, so either
        /// separator works.
        /// </summary>
        private static string GetLocalModelZipFileName(string filePath)
        {
            filePath = filePath.Replace("\\", "/");
            var pos = filePath.LastIndexOf("/");
            var lastDir = filePath.Substring(pos + 1);
            lastDir = lastDir.Substring(0, lastDir.Length - ".zip".Length);
            return lastDir;
        }
        /// <summary>
        /// Returns the last path segment after separators are normalised, e.g. "C:\res\abc123"
        /// gives "abc123". With no separator, LastIndexOf gives -1 and the whole string is
        /// returned.
        /// </summary>
        private static string GetLocalModelFileName(string filePath)
        {
            filePath = filePath.Replace("\\", "/");
            var pos = filePath.LastIndexOf("/");
            return filePath.Substring(pos + 1);
        }

        /// <summary>
        /// Builds the relative path of the model's entry JSON from the link's file name minus a
        /// four-character ".zip" suffix. For example, link ".../cat.zip" with md5 "abc" and user 7
        /// gives "model/7/abc/cat/cat.model3.json". Backslashes from Path.Combine are turned into
        /// slashes so the result fits in a URL.
        /// </summary>
        public static string GenerateModelLocalPath(string ResourceLink, string modelMd5, string nick_name_en)
        {
            var pos = ResourceLink.LastIndexOf("/");
            var lastDir = ResourceLink.Substring(pos + 1);
            lastDir = lastDir.Substring(0, lastDir.Length - ".zip".Length);
            return Path.Combine("model", Global.UserId.ToString(), modelMd5, lastDir, lastDir + ".model3.json").Replace('\\', '/');
        }

        public static UriBuilder GenerateUri(CharacterDetailResponse usingCharacter)
        {
            try
            {
                // Starts from the local Live2D page URL and keeps its existing query, adding or
                // replacing the keys below.
                var uriBuilder = new UriBuilder(FileHelper.GetLive2dLocalUrl());
                var query = System.Web.HttpUtility.ParseQueryString(uriBuilder.Query);
                // Every model field comes from the first figure only; fileAddress is the relative
                // model3.json path.
                query["fileAddress"] = GenerateModelLocalPath(usingCharacter.figureList?[0].desktopL2DInfo?.ResourcePackageUrl, usingCharacter.figureList?[0].desktopL2DInfo?.ResourcePackageMD5, usingCharacter.figureList?[0].desktopL2DInfo?.NickNameEn);
                query["windows_x"] = usingCharacter.figureList?[0].desktopL2DInfo?.WindowsX.ToString();
                query["windows_y"] = usingCharacter.figureList?[0].desktopL2DInfo?.WindowsY.ToString();
                query["scale"] = usingCharacter.figureList?[0].desktopL2DInfo?.Scale.ToString();
                query["nick_name"] = usingCharacter.figureList?[0].desktopL2DInfo?.NickName.ToString();
                query["en_nick_name"] = usingCharacter.figureList?[0].desktopL2DInfo?.NickNameEn;
                query["resource_package_url"] = usingCharacter.figureList?[0].desktopL2DInfo?.ResourcePackageUrl.ToString();
                query["resource_package_md5"] = usingCharacter.figureList?[0].desktopL2DInfo?.ResourcePackageMD5.ToString();
                query["avatar_url"] = usingCharacter.figureList?[0].desktopL2DInfo?.AvatarUrl.ToString();
                query["character_id"] = usingCharacter.CharacterId.ToString();
                query["model_id"] = usingCharacter.figureList?[0].desktopL2DInfo?.Id.ToString();
                // Casting the nullable result throws when the figure info is missing, which lands
                // in the catch below.
                query["category"] = ((int)usingCharacter.figureList?[0].desktopL2DInfo?.Category).ToString();
                // A new random number each call makes every generated URL differ, even for the
                // same character.
                query["random"] = Random.Shared.Next().ToString();
                query["device_id"] = DeviceIdHelper.NativeDeviceId.Value;
                query["user_id"] = Global.UserId.ToString();
                query["area"] = Config.AREA;
                query["app_version"] = Global.Version;
                query["app_channel"] = Global.Channel.Value;
                query["download_web_id"] = Global.WebID.Value;
                query["intimacy_level"] = usingCharacter.IntimacyLevel.ToString();
                // The page is told to show the model only in interactive run mode.
                query["show_live2d"] = Global.RunModel == RunMode.Interactive ? "1" : "0";
                uriBuilder.Query = query.ToString();
                return uriBuilder;
            }
            catch (Exception ex)
            {
                // Any failure while reading the character is logged and reported with the
                // character and error, and yields the bare page URL with no added query.
                LogUtil.LogError(ex, $"Loading Character Error:");
                DataReporter.TrackEvent("ModelShowError", new Dictionary<string, object>{
                { "info", $"{usingCharacter.ToString()}" },
                { "error_msg", $"{ex.ToString()}" },
            });
                return new UriBuilder(FileHelper.GetLive2dLocalUrl());
            }
        }

        /// <summary>
        /// Switches the displayed model for a web-page request identified by id, with jsonStr
        /// holding the model fields. Being async void, it cannot be awaited; callers learn the
        /// outcome only through the commands pushed to the UGC and Live2D queues.
        /// </summary>
        public static async void ApplyCharactor(int id, string jsonStr)
        {

            CharacterDetailViewModel.DataFromUGC info;
            try
            {
                // A missing key or a wrongly typed value throws during these casts, so a malformed
                // message takes the failure path below. CategoryId and Category both read
                // "category".
                var jo = JObject.Parse(jsonStr);
                info = new CharacterDetailViewModel.DataFromUGC()
                {
                    NickNameEn = (string)jo["en_nick_name"],
                    NickName = (string)jo["nick_name"],
                    ResUrl = (string)jo["resource_package_url"],
                    ResMd5 = (string)jo["resource_package_md5"],
                    AvatarUrl = (string)jo["avatar_url"],
                    CategoryId = (int)jo["category"],
                    X = (int)jo["windows_x"],
                    Y = (int)jo["windows_y"],
                    Scale = (double)jo["scale"],
                    ModelId = (int)jo["id"],
                    Category = (int)jo["category"],
                    IntimacyLevel = (int)jo["intimacy_level"]
                };
                VolcDataRequestManager.Instance.Post(VolcEvents.MODEL_CHANGE, new JObject { 
                    { "v_id", info.ModelId }
                });
            }
            catch (Exception ex)
            {
                LogUtil.LogError($"解析 从Web传递来的数据失败  {ex}");
                UGCWebCmdManager.Instance.PushFailureCmdToUGC(id);
                VolcDataRequestManager.Instance.Post(VolcEvents.MODEL_CHANGE_FAILURE, new JObject { { "msg", ex.ToString() } });
                return;
            }
            // The MD5 names and verifies the package; when it is null or empty the method returns
            // without sending any command or event.
            if (string.IsNullOrEmpty(info.ResMd5))
            {
                return;
            }

            // A package already stored for this user skips the download. A failed or mismatched
            // download ends with failure commands to both pages.
            if (!ZipExists(info.ResMd5))
            {
                //下载模型
                if (!await DownloadModel(null, id, info))
                {
                    VolcDataRequestManager.Instance.Post(VolcEvents.MODEL_CHANGE_FAILURE, new JObject
                    {
                        { "msg",  $"模型下载异常" },
                        { "res_url", info.ResUrl }
                    });
                    UGCWebCmdManager.Instance.PushFailureCmdToUGC(id);
                    Live2DWebCmdManager.Instance.Push(new Live2DWebCmd()
                    {
                        MotionCmd = "CHANGE_MODEL_FAILURE"
                    });
                    return;
                }
            }
            // After the success reply, the Live2D page is told to load the model from its relative
            // model3.json path, with position, scale and ids from the message.
            UGCWebCmdManager.Instance.PushSuccessCmdToUGC(id, info.ModelId);
            //更换模型
            Live2DWebCmdManager.Instance.Push(new Live2DWebCmd()
            {
                MotionCmd = "CHANGE_MODEL",
                Info = new Live2DWebCmd.ModelInfo()
                {
                    ModelUrl = GenerateModelLocalPath(info.ResUrl, info.ResMd5, info.NickNameEn),
                    X = info.X,
                    Y = info.Y,
                    Scale = info.Scale,
                    ModelId = info.ModelId,
                    CatalogId = info.CategoryId,
                    CharacterId = id,
                    IntimacyLevel = info.IntimacyLevel,
                    Category = info.Category
                }
            });
            VolcDataRequestManager.Instance.Post(VolcEvents.MODEL_CHANGE_SUCCESS, new JObject
                    {
                        { "v_id", info.ModelId},
                    });
            // Published last, after both pages have been told of the change.
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<UsingCharactorChanged>().Publish();
        }

        /// <summary>
        /// Records the selected character in Global fields, reloads its voice resources and
        /// announces the load. The figure name is the OperateText of the figure whose Id equals
        /// UsingFigureId, or null when none matches.
        /// </summary>
        public static async void ChangeCharactor(CharacterDetailResponse response)
        {
            CharactorInfo usingCharacter = response.CharacterDetail;
            Global.CurrentCharaterId = usingCharacter.CharacterId;
            Global.CurrentFigureId = usingCharacter.FigureId;
            Global.CurrentCharaterName = usingCharacter.Nickname;
            Global.CurrentCharaterAvatarPhoto = usingCharacter.ProfilePhoto;
            Global.CharacterCatalogtype = usingCharacter.CharacterCatalog;
            // Intimacy is updated before the voice load because that call reads its level from
            // Global.IntimavyInfo.
            Global.IntimavyInfo.Update(new Domain.Model.IntimavyInfo(usingCharacter.IntimacyLevel, usingCharacter.IntimacyValue, usingCharacter.CurrentLevelIntimacyMax), true);
            Global.CurrentFigureName = usingCharacter.figureList?.FirstOrDefault(l => l.Id == usingCharacter.UsingFigureId)?.OperateText;
            VoiceManager.LoadAudioResFromTOS(Global.CurrentCharaterId, Global.IntimavyInfo.IntimavyLevel);
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<ChracterLoadedEvent>().Publish();
            //UGC页面打开时模型切换会到pc端模式运行聊天消息会导致奇怪现象 所以到pc端执行之前先把聊天内容关闭
            if (usingCharacter.CharacterCatalog != CharacterCatalogType.UGC)
            {
                ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<StopTalkChanged>().Publish();
            }
        }

        /// <summary>
        /// Downloads the package at info.ResUrl into memory and stores it only if its MD5 equals
        /// info.ResMd5, which serves both as the expected hash and as the zip's file name. Returns
        /// true once stored. A mismatch, or any exception from the download or save, returns false
        /// after a failure event. ApplyCharactor passes no cancel token.
        /// </summary>
        public static async Task<bool> DownloadModel(CancellationToken? cancelToken, int id, CharacterDetailViewModel.DataFromUGC info)
        {
            string localModelPath = info.ResMd5;
            var modelUrl = info.ResUrl;
            VolcDataRequestManager.Instance.Post(VolcEvents.MODEL_LOAD, new JObject { { "res_url", modelUrl } });
            long downloadStartTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            // Target is "<model res dir>/<UserId>/<md5>.zip", the same file ZipExists looks for.
            var zipFilePath = Path.Combine(FileHelper.GetModelResDir(), $"{Global.UserId}", $"{localModelPath}.zip");
            try
            {
                // proc holds the last whole percentage seen, and the progress callback below
                // shares it.
                var proc = 0;
                using (var ms = new MemoryStream())
                {
                    var lastNotifyTime = Environment.TickCount64;
                    await CommonHelper.DonwnloadAsync(cancelToken, modelUrl, ms, (process) =>
                    {
                        // process is multiplied by 100 and truncated, e.g. 0.437 gives 43. The
                        // callback acts only when this whole percentage changes and at least 100
                        // ms have passed since the last notification. proc is updated before the
                        // time check, so a percentage skipped by the throttle is never sent later.
                        if (proc != (int)(process * 100))
                        {
                            proc = (int)(process * 100);
                            long currentTimePoint = Environment.TickCount64;
                            if (currentTimePoint - lastNotifyTime < 100)
                            {
                                return;
                            }
                            lastNotifyTime = currentTimePoint;
                            //下载进度
                            Live2DWebCmdManager.Instance.Push(new Live2DWebCmd()
                            {
                                MotionCmd = "CHANGE_MODEL_LOADING",
                                Process = proc,
                                Info = new Live2DWebCmd.ModelInfo()
                                {
                                    ModelUrl = GenerateModelLocalPath(info.ResUrl, info.ResMd5, info.NickNameEn),
                                    X = info.X,
                                    Y = info.Y,
                                    Scale = info.Scale,
                                    ModelId = info.ModelId,
                                    CatalogId = info.CategoryId,
                                    CharacterId = id,
                                }
                            });
                            UGCWebCmdManager.Instance.Push(new JObject
                            {
                                { "command", "model_loading" },
                                { "process", proc }
                            }.ToString(Newtonsoft.Json.Formatting.None));
                        }
                    });
                    // The stream is rewound after download and again after hashing, since each
                    // pass leaves the position at the end.
                    ms.Seek(0, SeekOrigin.Begin);

                    DateTimeOffset now = DateTimeOffset.UtcNow;
                    // Posted before verification, so cost measures only the download time in
                    // milliseconds.
                    VolcDataRequestManager.Instance.Post(VolcEvents.MODEL_LOAD_SUCESS, new JObject
                    {
                        { "cost", $"{now.ToUnixTimeMilliseconds() - downloadStartTime}" },
                        { "res_url", modelUrl}
                    });
                    bool SaveSuccess = false;
                    string md5 = MD5Helper.CalculateMD5(ms);
                    ms.Seek(0, SeekOrigin.Begin);
                    // Plain string comparison, so the expected MD5 must use the same format as
                    // MD5Helper's output.
                    if (md5 == localModelPath)
                    {
                        // Stores the package as entry "<md5>.zip" inside the encrypted zip at
                        // zipFilePath, with a password made of the MD5 followed by the user id.
                        ZipHelper.AddZipFileToEncryptedZip($"{localModelPath}.zip", ms, zipFilePath, $"{md5}{Global.UserId}");
                        SaveSuccess = true;
                        // The UGC page is told of success here as well, and ApplyCharactor sends
                        // its own success reply after this returns.
                        UGCWebCmdManager.Instance.PushSuccessCmdToUGC(id, info.ModelId);
                    }
                    else
                    {
                        SaveSuccess = false;
                        VolcDataRequestManager.Instance.Post(VolcEvents.MODEL_LOAD_FAILURE, new JObject
                        {
                            { "res_url", modelUrl },
                            { "msg", $"md5不一致 local is {md5}  remote is {localModelPath}" },
                        });
                    }

                    return SaveSuccess;
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError(ex, "下载模型失败");
                VolcDataRequestManager.Instance.Post(VolcEvents.MODEL_LOAD_FAILURE, new JObject
                {
                    { "res_url", modelUrl },
                    { "msg", ex.ToString() },
                });
                return false;
            }
        }
    }
}
