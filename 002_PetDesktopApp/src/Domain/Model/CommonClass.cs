/*
 * Defines the shared models of the desktop app: small serialized login records, brush descriptions
 * that turn theme JSON into WPF brushes, character and chat view models, persisted settings and
 * hotkeys, and a static Global that holds session state. Many Global setters do more than store a
 * value: they copy it into AuthorizeManager.Instance, broadcast it to web views, push pet
 * behaviors or publish Prism events through the container, so an assignment is also a
 * notification. The static constructor of Global fills AuthorizeManager with device, web, version,
 * region and channel data the first time any Global member is touched, reading channel and web ids
 * from the first line of a distribution.data file. Clear resets the per-session fields, and the
 * intimacy and hotkey types compare by value so updates can skip unchanged data.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Media;
using System.Text.Json;
using PetService.Http.Character;
using System.Collections.Generic;
using Newtonsoft.Json;
using PetDesktopApp.Domain.Business;
using PetDesktopApp.Helper;
using System.ComponentModel;
using PetDesktopApp.Control;
using PetDesktopApp.Domain.Business.StartupPopupWindowDispatch;
using PetService.Http;
using PetService.Http.Setting;
using PetDesktopApp.Helper.WebViewHelper;
using PetClient.Helper;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Runtime.InteropServices;
using PetDesktopApp.Domain.Business.Gardelor;
using PetDesktopApp.Domain.Business.Sydavik;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Status.Behavior;
using Prism.Events;
using Prism.Ioc;
using System.Threading;
using Prism.Mvvm;
namespace PetDesktopApp.Domain.Model
{
	/// <summary>
	/// Only members marked DataMember take part in data-contract serialization, so a property added
	/// here without the attribute is not written or read.
	/// </summary>
	[DataContract(Name = "Token")]
	public class Token
	{
		[DataMember]
		public string RefreshToken { get; set;}

		[DataMember]
		public bool IsAutoLogin { get; set;}
	}

	/// <summary>
	/// The contract name "LoginType" differs from the class name, so serialized data carries
	/// "LoginType"; renaming the class keeps the stored shape, but changing Name does not.
	/// </summary>
	[DataContract(Name = "LoginType")]
	public class LoginSucceedType
	{
		[DataMember]
		public string LoginType { get; set; }
	}

	[DataContract(Name = "Email")]
	public class Email
	{
		[DataMember]
		public string EmailAddress { get; set; }
	}

	/// <summary>
	/// Holds one color string that ToBrush parses into a new SolidColorBrush on every call.
	/// </summary>
	public class SolidColorSet : CommonBrush
	{
		public string Color { get; set; }

		public override Brush ToBrush()
		{
			// BrushConverter accepts forms such as "#FF0000" or "Red"; a string it cannot parse
			// makes this call throw instead of returning a default brush.
			return (SolidColorBrush)new BrushConverter().ConvertFromString(Color);
		}
	}

	public class LinearGradientColorSet : CommonBrush
	{
		public Point EndPoint { get; set; }

		public List<GradientStopSet> GradientStops { get; set; }

		/// <summary>
		/// Builds a fresh brush from GradientStops on each call; the list must be non-null, since
		/// the foreach reads it directly.
		/// </summary>
		public override Brush ToBrush() {
			GradientStopCollection stops = new();

			foreach (var item in this.GradientStops) {
				// Each stop's color string is parsed by ColorConverter, so one bad color string
				// fails the whole brush.
				stops.Add(new GradientStop((Color)ColorConverter.ConvertFromString(item.Color), item.Offset));
			}

			// The start is fixed at (0,0) and only the end comes from EndPoint, in the brush's
			// default relative coordinates; for example EndPoint (1,0) with black at 0 and white
			// at 1 fades left to right.
			return new LinearGradientBrush(stops, new Point(0, 0), EndPoint);
		}
	}

	public class GradientStopSet
	{
		public string Color { get; set; }

		public double Offset { get; set; }
	}

	/// <summary>
	/// These attributes make System.Text.Json write and read a type discriminator ("Solid" or
	/// "LinearGradient"), so a CommonBrush property in theme JSON comes back as the right subclass.
	/// </summary>
	[System.Text.Json.Serialization.JsonDerivedType(typeof(SolidColorSet), typeDiscriminator: "Solid")]
	[System.Text.Json.Serialization.JsonDerivedType(typeof(LinearGradientColorSet), typeDiscriminator: "LinearGradient")]
	public abstract class CommonBrush
	{
		public abstract Brush ToBrush();
	}
	
	/// <summary>
	/// Each property holds a CommonBrush description that becomes a WPF brush through ToBrush; any
	/// of them may be null if the JSON omits it.
	/// </summary>
	public class CharacterTheme
	{
		public CommonBrush ActiveBrush { get; set; }

		public CommonBrush DlgWndCloseBtn_Default { get; set; }

		public CommonBrush WindowBackgroundBrush { get; set; }

		public CommonBrush CommonButtonBackground { get; set; }

		public CommonBrush CommonButtonBorderBrush_Hover { get; set; }

		public CommonBrush ArchiveBackgroundBrush { get; set; }

		public CommonBrush ArchiveSectionBackground { get; set; }

		public CommonBrush ArchiveSectionContentForeground { get; set; }
	}

	/// <summary>
	/// Extends the service's character model with UI-only state: its current state, a selection
	/// flag and tags split from Tag.
	/// </summary>
	public class CharactorInfoEx : CharactorInfo
	{
		public CharactorState CharactorState { get; set; }

		public bool IsSelected { get; set; }

		public IEnumerable<string> Tags { get; set; }
		/// <summary>
		/// Picks the first non-empty of NicknameCn, NicknameEn and NameCn, else returns NameEn as
		/// is; for example NicknameCn "" and NicknameEn "abc" gives "abc".
		/// </summary>
		public string DisplayNickName {
			get {
				if (!string.IsNullOrEmpty(NicknameCn)) {
					return NicknameCn;
				}
				if (!string.IsNullOrEmpty(NicknameEn)) {
					return NicknameEn;
				}
				if (!string.IsNullOrEmpty(NameCn)) {
					return NameCn;
				}
				return NameEn;
			}
		}

		public CharactorInfoEx() { }

		/// <summary>
		/// Copies the base fields one by one, so a property added to CharactorInfo stays at its
		/// default here until a matching line is added.
		/// </summary>
		public CharactorInfoEx(CharactorInfo info) {
			this.CharacterId = info.CharacterId;
			this.Color = info.Color;
			this.CharacterCatalog = info.CharacterCatalog;
			this.Nickname = info.Nickname;
			this.NicknameEn = info.NicknameEn;
			this.NicknameCn = info.NicknameCn;
			this.Subtitle = info.Subtitle;
			this.VoiceUrl = info.VoiceUrl;
			this.Brief = info.Brief;
			this.Name = info.Name;
			this.NameEn = info.NameEn;
			this.NameCn = info.NameCn;
			this.Gender = info.Gender;
			this.FollowerCount = info.FollowerCount;
			this.ConversationCount = info.ConversationCount;
			this.LikeCount = info.LikeCount;
			this.Nationality = info.Nationality;
			this.BirthDate = info.BirthDate;
			this.Astrology = info.Astrology;
			this.EarthAge = info.EarthAge;
			this.OriginAge = info.OriginAge;
			this.Height = info.Height;
			this.Weight = info.Weight;
			this.Tag = info.Tag;
			this.FavoriteFood = info.FavoriteFood;
			this.Interest = info.Interest;
			this.ProfilePhoto = info.ProfilePhoto;
			this.ProtraitPhoto = info.ProtraitPhoto;
			this.CreatorName = info.CreatorName;
			this.ResourceLink = info.ResourceLink;
			this.ResourceMd5 = info.ResourceMd5;
			this.Order = info.Order;
			this.X = info.X;
			this.Y = info.Y;
			this.ModelUrl = info.ModelUrl;
			this.Scale = info.Scale;

			// Tags stays null when Tag is null or empty; "a;b;c" becomes three entries, and "a;;b"
			// keeps an empty middle entry because Split is called without options.
			if (!string.IsNullOrEmpty(info.Tag)) {
				Tags = info.Tag.Split(";");
			}
		}
	}

	/// <summary>
	/// A bindable chat bubble whose text can be set whole through Msg or grown piece by piece
	/// through RichTextAppend.
	/// </summary>
	public class ChatMessage : BindableBase
	{
		private string msg = string.Empty;

		public string MessageMergeId { get; set; } = null;

		public string Msg
		{
			get {
				return this.msg;
			}
			set {
				// SetProperty raises PropertyChanged only when the new string differs from the
				// stored one.
				this.SetProperty(ref this.msg, value);
			}
		}

		private PetDesktopApp.Control.RichText richTextAppend;
		public PetDesktopApp.Control.RichText RichTextAppend
		{
			get {
				return this.richTextAppend;
			}
			set {
				// The assigned RichText must not be null, since its Text is read on the next line.
				this.SetProperty(ref this.richTextAppend, value);
				// Every assignment appends to Msg, even if the same segment is assigned again; Msg
				// "Hi" plus Text " there" becomes "Hi there" and raises Msg's own change.
				Msg += value.Text;
			}
		}

		public string Link { get; set; } = null;

		public string RecommandTopic { get; set; } = null;
	}

	/// <summary>
	/// Only a holder for nested helper types; it has no members of its own.
	/// </summary>
	public class CommonClassManage
	{
		/// <summary>
		/// Pairs a route with an untyped parameter whose meaning depends on the route.
		/// </summary>
		public class NavigateAndParam
		{
			public BlankSetFrameRoute NavigationAddress { get; set; }
			public object Param { get; set; }
		}

		public class StringWindow
		{
			public Window window { get; set; }
			public string stringInfo { get; set; }
		}

		public class GlobalImPushMessage
		{
			public string Message { get; set; }
			public bool IsHistory { get; set; }
		}

		/// <summary>
		/// The route names a frame can navigate to; values are plain enum members starting at
		/// normal = 0.
		/// </summary>
		public enum BlankSetFrameRoute
		{
			normal,
			character_square,
			character_detail,
			chat,
			task,
			story,
			mainstorycardlist,
			activitycardlist,
			setting,
			collection_illustrated_book,
			prop,
			faq,
			backpack,
			activity
		}
	}

	/// <summary>
	/// Plain settings object; each hotkey property may be null, and HotKeyInfo values are mutable
	/// references.
	/// </summary>
	public class Config : IConfigReader
	{
		public string DistributionSource { get; set;}
		
		public string WebIDSource { get; set;}

		public bool IsFirstRunKey { get; set; }

		public bool Screenshot { get; set; }

		public bool IsCharactorTopmost { get; set; }

		public string SenderId { get; set; }

		public string ReciverId { get; set; }

		public string ApiServer { get; set; }

		public string UILanguage { get; set; }

		public int Volume { get; set; }

		public bool IsVolumeOpen { get; set;}

		/// <summary>
		/// 斗斗对话热键
		/// </summary>
		public HotKeyInfo? InputHotKeySet { get; set;}

		/// <summary>
		/// 斗斗触摸热键
		/// </summary>
		public HotKeyInfo? TouchHeadHotKeySet { get; set; }

		/// <summary>
		/// 游戏助手热键
		/// </summary>
		public HotKeyInfo? MinGameAssistantHotKeySet { get; set; }

		/// <summary>
		/// 停止说话热键
		/// </summary>
		public HotKeyInfo? StopTalkHotKeySet { get; set; }

		/// <summary>
		/// 不再提示换皮肤弹窗
		/// </summary>
		public string NotShowReloadTopicDialog { get; set; }

		/// <summary>
		/// 聊天框是否开启聚焦状态
		/// </summary>
		public bool IsFocusable { get; set; }

		/// <summary>
		/// 是否显示通知详情
		/// </summary>
		public bool IsShowNotificationDetail { get; set; }

		/// <summary>
		/// 开启关闭通知提示音
		/// </summary>
		public bool IsPlayNotificationSound { get; set; }

		public string ai_tool_first_network { get; set; }
	}

	public class AudioDeviceDescriton
	{
        public int ID { get; set; }

		public string Name { get; set; }
	}

	public class GetRequestInfo
	{
		/// <summary>
		/// 获取限时活动礼包popupdata
		/// </summary>
		/// <param name="packageid">活动id</param>
		public static async Task<RelatedPopupDataInfo> GetRelatedPopupDataInfo(int? packageid)
		{
			// Returns null on any failure, so callers must check the result before use.
			RelatedPopupDataInfo RelatedPopupData = null;
			var timelimitrespon = await ClaimTimeLimitedPackageRequest.GetTimeLimitedPackageInfo(packageid);
			// Deserializes PopupData only when a response arrived and ErrorCode is 0; otherwise it
			// shows the service's error text to the user.
			if (timelimitrespon != null && timelimitrespon.ErrorCode == 0)
			{
				RelatedPopupData = System.Text.Json.JsonSerializer.Deserialize<RelatedPopupDataInfo>(timelimitrespon.Data.PopupData);
			}
			else
			{
				// The null-conditional is needed because this branch also handles a null response,
				// in which case an empty message is shown.
				DialogMessageBox.Show(timelimitrespon?.ErrorMessage ?? string.Empty);
			}
			return RelatedPopupData;
		}
	}

	/// <summary>
	/// Background shares NoInteractive's value and Normal and Activity share Interactive's, so
	/// these names are interchangeable in comparisons and a switch cannot have separate cases for
	/// an alias and its target.
	/// </summary>
	public enum RunMode
	{
		/// <summary>
		/// 交互模式
		/// </summary>
		Interactive,
		/// <summary>
		/// 无交互模式
		/// </summary>
		NoInteractive,
		Background = NoInteractive,
		Normal = Interactive,
		Activity = Interactive
	}
	public class Global
	{
		public static string SystemRegion;
		public static string Resolution;

		/// <summary>
		/// Starts Interactive, so the setter's side effects run only when a different mode is
		/// assigned.
		/// </summary>
		private static RunMode runMode = RunMode.Interactive;
		public static RunMode RunModel
		{
			get { return runMode; }
			set
			{
				// Assigning the current mode again does nothing, so no auto-run call or event
				// repeats.
				if (runMode != value)
				{
					runMode = value;
					// Entering Interactive turns auto-run on for the LZ and sydavik channels;
					// leaving it turns auto-run off only for sydavik, and other channels make no
					// native call.
					if (value == RunMode.Interactive)
					{
						switch (PetDesktopApp.Helper.Config.ProductType)
						{
							case PetDesktopApp.Helper.Config.ProductChannel.LZ:
								LZNativeCall.SetBrinoroAutoRun(true);
								break;
							case PetDesktopApp.Helper.Config.ProductChannel.sydavik:
								XYController.SetBrinoroAutoRun(true);
								break;
						}
					}
					else if (PetDesktopApp.Helper.Config.ProductType == PetDesktopApp.Helper.Config.ProductChannel.sydavik)
					{
						XYController.SetBrinoroAutoRun(false);
					}
				
					// The mode change is published after the auto-run calls, and each step is
					// null-conditional so a missing container skips the publish.
					Container?.Resolve<IEventAggregator>()?.GetEvent<AppRunModeChangedEvent>()?.Publish(value);

                }
			}
		}

		/// <summary>
		/// Assumed Resume until something assigns a power status.
		/// </summary>
		public static SystemPowerStatus SystemPowerStatus { get; set; } = SystemPowerStatus.Resume;

		public static string GetMachineName() => Environment.MachineName;

		/// <summary>
		/// 剧情页打开方式: 0 打开指定剧情, 1 活动剧情列表
		/// </summary>
		public static class OpenStoryType
		{
			/// <summary>
			/// TaskStory equals ShowMainStoryList (0) and ActivityStory equals
			/// ShowActivityStoryList (1), so the paired names are interchangeable.
			/// </summary>
			public const int TaskStory = 0, ShowMainStoryList = 0, ActivityStory = 1, ShowActivityStoryList = 1;
		}

		private static string version;
		public static string Version
		{
			get { return version; }
			// The setter is private and runs from the static constructor, which also copies the
			// version into AuthorizeManager.
			private set { version = value; AuthorizeManager.Instance.AppVersion = Global.version; }
		}

		private static int? _vipState = null;
		public static int? VipState
		{
			get { return _vipState; }
			set { _vipState = value; }
		}

		/// <summary>
		/// -1 means no signed-in user; Clear puts it back to -1.
		/// </summary>
		public static long UserId { get; set; } = -1;

		private static string token = null;
		public static string Token
		{
			get { return token; }
			set { 
				// The value is saved to AuthorizeManager with the "Bearer" scheme even when it is
				// empty, as Clear does, but web views hear of it only when it is non-empty.
				token = value;
				AuthorizeManager.Instance.SaveToken("Bearer", value);
				if (!string.IsNullOrEmpty(value))
				{
					// For a token "abc" the broadcast is {"command":
					// "token_refresh","Authorization":"Bearer abc"}.
					WebviewHelperBase.BroadCast("{\"command\": \"token_refresh\",\"Authorization\":\"Bearer " + value + "\"}");
				}
			}
		}

		public static string UserName { get; set; }

		private static long? _sydavikId = null;
		public static long? SydavikId
		{
			get { return _sydavikId; }
			set {
				_sydavikId = value;
				// A null id reaches AuthorizeManager as an empty string, since ToString of an
				// empty nullable long returns ""; 42 becomes "42".
				AuthorizeManager.Instance.SydavikUserID = value.ToString() ?? string.Empty;
			}
		}

		public static string SydavikDeviceID { get; set; }

		/// <summary>
		/// gardelor id
		/// </summary>
		private static string _gardeloruserid = null;

		public static string GardeLorUserId
		{
			get { return _gardeloruserid; }
			set { 
				_gardeloruserid = value;
				// A null id is stored in AuthorizeManager as an empty string.
				AuthorizeManager.Instance.GardeLorUserID = value ?? string.Empty;
			}
		}

		/// <summary>
		/// gardelor device id
		/// </summary>
		public static System.Lazy<string> GardelorDeviceID { get; private set; } = new System.Lazy<string>(() => LZNativeCall.GetLzDeviceID());

		private static OemUserStatus _oemUserStatus;
		/// <summary>
		/// 关联OEM账户类型
		/// </summary>
		public static OemUserStatus OemUserStatus
		{
			get { return _oemUserStatus; }
			set {
				_oemUserStatus = value;
				// Unlike the character-name setters, this publishes on every assignment, even when
				// the status is unchanged.
				Container?.Resolve<IEventAggregator>().GetEvent<OemUserStatusChanged>()?.Publish();
			}
		}

		/// <summary>
		/// 当前登录账号是否为超级管理员状态
		/// </summary>
		public static bool IsSuperuser { get; set; }

		/// <summary>
		/// 当前角色id
		/// </summary>
		public static long CurrentCharaterId { get; set; } = 0;

		/// <summary>
		/// 当前形象id
		/// </summary>
		public static long? CurrentFigureId { get; set; }

		/// <summary>
		/// 当前形象名称
		/// </summary>
		public static string CurrentFigureName { get; set; }

		/// <summary>
		/// Nested map keyed by long, then by string, to lists of ints; it is null until assigned
		/// and Clear resets it to null.
		/// </summary>
		public static Dictionary<long, Dictionary<string, List<int>>> AllFigureMotions { get; set; } = null;

		private static string _currentCharaterName;
		/// <summary>
		/// 当前角色名称
		/// </summary>
		public static string CurrentCharaterName
		{
			get { return _currentCharaterName; }
			set
			{
				// Only a real change publishes the event, so repeated assignments of the same name
				// stay quiet.
				if (_currentCharaterName != value) 
				{
					_currentCharaterName = value;
					(Container)?.Resolve<IEventAggregator>()?.GetEvent<CurrentCharaterNameChangedEvent>()?.Publish();
				}
			}
		}


		private static string _currentCharaterAvatarPhoto;
		/// <summary>
		/// 当前角色头像地址
		/// </summary>
		public static string CurrentCharaterAvatarPhoto
		{
			get { return _currentCharaterAvatarPhoto; }
			set
			{
				// Only a real change publishes the event, as with CurrentCharaterName.
				if (_currentCharaterAvatarPhoto != value)
				{
					_currentCharaterAvatarPhoto = value;
					(Container)?.Resolve<IEventAggregator>()?.GetEvent<CurrentCharaterAvatarPhotoChangedEvent>()?.Publish();
				}
			}
		}

		/// <summary>
		/// 对话的上下文Id
		/// </summary>
		public static string CurrentClientMsgId = string.Empty;

		private static long _Electricity = 0;

		public static long Electricity
		{
			get { return _Electricity; }
			set
			{
				// Every assignment of zero or less queues SLEEP, even if the pet already had none;
				// the pushes run later on the UI thread through BeginInvoke.
				if (value <= 0)
				{
					System.Windows.Application.Current.Dispatcher.BeginInvoke(() =>
					{
						PetBehaviorManager.Instance.Push(PetBehavior.SLEEP);
					});
				}
				else if (_Electricity <= 0 && value > 0)
				{
					System.Windows.Application.Current.Dispatcher.BeginInvoke(() =>
					{
						PetBehaviorManager.Instance.Push(PetBehavior.WAKE);
					});
				}


				// The event fires only when the number changes, so 0 then 0 queues SLEEP again
				// without publishing.
				if (_Electricity != value)
				{
					_Electricity = value;
					// This line needs the container to be set, since it calls Resolve without null
					// checks.
					Global.Container.Resolve<IEventAggregator>().GetEvent<ElectricityChangedEvent>().Publish();
				}
			}
		}

		private static string _MachineName;
		private static string _OsVersion;

		public static string GetOsVersion()
		{
			// Computed on the first call and reused for the life of the process.
			if (_OsVersion == null)
			{
				_OsVersion = Environment.OSVersion.ToString();
			}
			return _OsVersion;
		}

		private static string _refresh_token = null;

		public static string RefreshToken
		{
			get { return _refresh_token; }
			set {
				_refresh_token = value;
				// The stored refresh token is overwritten even with an empty string, which is how
				// Clear wipes it.
				AuthorizeManager.Instance.SaveRefreshToken(_refresh_token);
			}
		}

		/// <summary>
		/// Maps the product channel to the source name sent to the server; named channels get fixed
		/// strings such as "legion-zone" for LZ, any other non-default channel falls back to its
		/// enum name, and the default value gives "normal".
		/// </summary>
		public static string PlatformSource
		{
			get
			{
				if (PetDesktopApp.Helper.Config.ProductType == PetDesktopApp.Helper.Config.ProductChannel.tx_mascot)
				{
					return "tx_mascot";
				}
				if (PetDesktopApp.Helper.Config.ProductType == PetDesktopApp.Helper.Config.ProductChannel.LZ)
				{
					return "legion-zone";
				}
				if (PetDesktopApp.Helper.Config.ProductType == PetDesktopApp.Helper.Config.ProductChannel.Welvolin)
				{
					return "Welvolin";
				}
                if (PetDesktopApp.Helper.Config.ProductType == PetDesktopApp.Helper.Config.ProductChannel.steam)
                {
					return "steam";
				}
				if (PetDesktopApp.Helper.Config.ProductType == PetDesktopApp.Helper.Config.ProductChannel.sydavik)
				{
					return "sydavik";
				}
				if (PetDesktopApp.Helper.Config.ProductType != default(PetDesktopApp.Helper.Config.ProductChannel))
				{
					return PetDesktopApp.Helper.Config.ProductType.ToString();
				}
				return "normal";
			}
		}

		/// <summary>
		/// Only tx_mascot gets its own name here; every other channel reports "normal".
		/// </summary>
		public static string ExtPlatformSource
		{
			get
			{
				if (PetDesktopApp.Helper.Config.ProductType == PetDesktopApp.Helper.Config.ProductChannel.tx_mascot)
				{
					return "tx_mascot";
				}
				return "normal";
			}
		}

		/// <summary>
		/// Read from Prism's ContainerLocator on each access, so it reflects whatever container the
		/// locator holds at that moment.
		/// </summary>
		public static IContainerProvider Container
		{
			get
			{
				return ContainerLocator.Container;
			}
		}

		public static string AppName
		{
			get
			{
				return AppDomain.CurrentDomain.FriendlyName;
			}
		}

		/// <summary>
		/// One shared instance; the property has no setter, so updates go through Update and Clear
		/// and references held elsewhere stay current.
		/// </summary>
		private static IntimavyInfo _intimavyInfo = new(0, 0, 0);
		public static IntimavyInfo IntimavyInfo
		{
			get { return _intimavyInfo;}
		}

		/// <summary>
		/// 对话生成的id
		/// </summary>
		/// <remarks> 用于反馈</remarks>
		public static string LastMessage_ExId { get; set; }

		public enum OpenActivityAddressType
		{
			None,
			ColdStart,
			ActivityEmail,
			ActivityWindow,
		}

		public static OpenActivityAddressType OpenActivityAddress { get; set; }

		public static string ActivityPaySucceedInfo { get; set; }

		#region 英雄联盟output会话打开宠物使用token
		/// <summary>
		/// 英雄联盟output会话打开宠物使用token 拼接命令
		/// </summary>
		public static string LoginLatestSource { get; set; }
		#endregion

		/// <summary>
		/// Each value is computed on first access to Value; the static constructor calls the same
		/// methods directly, so the file can be read more than once.
		/// </summary>
		public static Lazy<string> Channel { get; private set; } = new Lazy<string>(GetAppChannel);
		public static Lazy<string> WebID { get; private set; } = new Lazy<string>(GetWebID);

		private static CharacterCatalogType _characterCatalogtype;
		public static CharacterCatalogType CharacterCatalogtype
		{
			get => _characterCatalogtype; set => _characterCatalogtype = value;
		}

		private static string _coins;
		public static string Coins
		{
			get { return _coins; }
			set
			{
				if (_coins != value)
				{
					_coins = value;
					(Container)?.Resolve<IEventAggregator>()?.GetEvent<CoinChangedEvent>()?.Publish();
				}
			}
		}

		private static string _diamonds;
		public static string Diamonds
		{
			get { return _diamonds; }
			set
			{
				if (_diamonds != value)
				{
					_diamonds = value;
					(Container)?.Resolve<IEventAggregator>()?.GetEvent<DiamondChangedEvent>()?.Publish();
				}
			}
		}

		public static string Language
        {
            get; set;
        } = "zh";

		/// <summary>
		/// Runs before the first use of any Global member; an exception here makes the type
		/// unusable for the rest of the process.
		/// </summary>
		static Global() 
		{
			AuthorizeManager.Instance.DeviceId = PetDesktopApp.Helper.DeviceIdHelper.NativeDeviceId.Value;
			AuthorizeManager.Instance.WebId = GetWebID();
			// Assigning through the Version setter also copies the version into AuthorizeManager.
			Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
			SystemRegion = System.Globalization.RegionInfo.CurrentRegion.Name;
			// Formatted as width*height of the primary screen, for example "1920*1080".
			Resolution = $"{System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width}*{System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height}";

			AuthorizeManager.Instance.Area = PetDesktopApp.Helper.Config.AREA;
			AuthorizeManager.Instance.IM_APPID = PetDesktopApp.Helper.Config.IM_APPID;
			// The platform source and channel are copied into AuthorizeManager once, at this
			// point.
			AuthorizeManager.Instance.PlatformSource = PlatformSource;
			AuthorizeManager.Instance.AppChannel = GetAppChannel();
			AuthorizeManager.Instance.ProductType = PetDesktopApp.Helper.Config.ProductType.ToString();
			AuthorizeManager.Instance.ROUTE = PetDesktopApp.Helper.Config.IM_ROUTE;
			AuthorizeManager.Instance.ExtPlatformSource = ExtPlatformSource;

		}

		/// <summary>
		/// LZ and sydavik get fixed channel names; other channels take the channel from the first
		/// line of distribution.data in the data folder.
		/// </summary>
		private static string GetAppChannel()
		{
			if (PetDesktopApp.Helper.Config.ProductType == PetDesktopApp.Helper.Config.ProductChannel.LZ)
			{
				return "gardelor";
			}
			if (PetDesktopApp.Helper.Config.ProductType == PetDesktopApp.Helper.Config.ProductChannel.sydavik)
			{
				return "sydavik";
			}
			string distribution_source = "";
			string distribution_path = Path.Combine(PetClient.Helper.FileHelper.DataPath, "distribution.data");
			if (File.Exists(distribution_path))
			{
				try
				{
					using (StreamReader reader = new StreamReader(distribution_path))
					{
						String cat_content = reader.ReadLine();
						if (!string.IsNullOrEmpty(cat_content))
						{
							// The channel is the text between the first and last underscore; "x_my
							// app_y" gives "my app", which UrlEncode turns into "my+app".
							var targetIndex = cat_content.IndexOf('_') + 1;
							var targetLastIndex = cat_content.LastIndexOf('_');
							// With one underscore or none, the last index is not past the start,
							// so the channel stays empty.
							if (targetIndex >= 0 && targetLastIndex > targetIndex)
							{
								distribution_source = cat_content.Substring(targetIndex, targetLastIndex - targetIndex);
								distribution_source = System.Web.HttpUtility.UrlEncode(distribution_source);
							}
						}
					}
				}
				catch (Exception)
				{
					// Any read or parse failure leaves the channel empty rather than failing
					// startup.
					distribution_source = "";
				}
			}

			return distribution_source;
		}

		/// <summary>
		/// Unlike GetAppChannel, this reads distribution.data from the application folder, not the
		/// data folder.
		/// </summary>
		private static string GetWebID()
		{
			string web_id = "";
			var distrPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "distribution.data");
			if (File.Exists(distrPath))
			{
				try
				{
					using (StreamReader reader = new StreamReader(distrPath))
					{
						string cat_content = reader.ReadLine();
						if (!string.IsNullOrEmpty(cat_content))
						{
							// The web id is the text between "&W" and "W&", read as hexadecimal;
							// "x&W1AW&y" gives "1A", stored as "26".
							var targetIndex = cat_content.IndexOf("&W") + 2;
							var targetLastIndex = cat_content.IndexOf("W&");
							if (targetIndex >= 0 && targetLastIndex > targetIndex)
							{
								web_id = cat_content.Substring(targetIndex, targetLastIndex - targetIndex);
								web_id = Convert.ToInt64(web_id, 16).ToString();
							}
						}
					}
				}
				catch (Exception)
				{
					// Text that is not valid hexadecimal throws inside the try, and the web id
					// falls back to empty.
					web_id = "";
				}
			}
			return web_id;
		}

		/// <summary>
		/// Resets per-session state; fields not assigned here, such as UserName, VipState, Coins
		/// and Diamonds, keep their values.
		/// </summary>
		public static void Clear()
		{
			Global.CurrentCharaterId = 0;
			Global.CurrentFigureId = 0;
			Global.CurrentFigureName = string.Empty;

			// The character name and avatar are kept for LZ and sydavik and cleared for other
			// channels, which also publishes their change events.
			if(PetDesktopApp.Helper.Config.ProductType != PetDesktopApp.Helper.Config.ProductChannel.LZ && PetDesktopApp.Helper.Config.ProductType != PetDesktopApp.Helper.Config.ProductChannel.sydavik)
			{
				Global.CurrentCharaterName = string.Empty;
				Global.CurrentCharaterAvatarPhoto = string.Empty;
			}
			Global.CurrentClientMsgId = string.Empty;
			Global.IsSuperuser = false;
			// These go through the setters, so empty values are saved to AuthorizeManager, but no
			// token broadcast is sent for the empty token.
			Global.RefreshToken = string.Empty;
			Global.UserId = -1;
			Global.Token = string.Empty;
			// Zeroes the shared intimacy values without publishing IntimacyInfoChangedEvent.
			IntimavyInfo.Clear();
			Global.OpenActivityAddress = OpenActivityAddressType.None;
			Global.ActivityPaySucceedInfo = string.Empty;
			SingletonBase<StartupPopupWindowDispatcher>.Instance.ClearActivityList();
			Global.AllFigureMotions = null;
		}
	}

	/// <summary>
	/// A mutable modifier-and-key pair that compares by value; Update changes the fields
	/// GetHashCode uses, so an instance changed while used as a dictionary key or set member can no
	/// longer be found.
	/// </summary>
	public class HotKeyInfo(ModifierKeys modifierKey, Key key)
	{
		public ModifierKeys ModifierKey { get; set; } = modifierKey;
		public Key Key { get; set; } = key;

        public override bool Equals(object? obj)
        {
			// The exact runtime types must match, so a subclass instance never equals a base
			// instance.
			if (obj == null || this.GetType() != obj.GetType()) 
			{
				return false; 
			}

			var other = (HotKeyInfo)obj;
			return this.ModifierKey == other.ModifierKey && this.Key == other.Key;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(this.ModifierKey, this.Key);
        }

		/// <summary>
		/// Edits made through Update on the copy leave the source, such as a stored Config value,
		/// unchanged.
		/// </summary>
		public HotKeyInfo Clone()
		{
			return new HotKeyInfo(this.ModifierKey, this.Key);
		}

		public void Update(ModifierKeys modifierKey, Key key) 
		{
			this.ModifierKey = modifierKey;
			this.Key = key;
		}

		public void Update(HotKeyInfo orther)
		{
            // A null source is ignored and the current keys stay.
            if (orther == null)
            {
				return;
            }
            this.ModifierKey = orther.ModifierKey;
			this.Key = orther.Key;
		}

		/// <summary>
		/// 热键展示
		/// </summary>
		/// <returns></returns>
		public string Display()
        {
			// Control plus A gives "Control+A", Control with Alt plus A gives "Control, Alt+A", a
			// modifier with no key gives "Control+", and neither gives "".
			if (this.ModifierKey == ModifierKeys.None && this.Key == Key.None) { return string.Empty; }

            return (this.ModifierKey == ModifierKeys.None ? "" : this.ModifierKey.ToString() + "+") + (this.Key == Key.None ? "" : this.Key.ToString());
        }

	}

	/// <summary>
	/// Intimacy level and progress; the JsonProperty names map snake_case JSON keys for
	/// Newtonsoft.Json.
	/// </summary>
	public class IntimavyInfo(int intimavyLevel = 0, int intimacyValue = 0, int currentLevelIntimacyMax = 0)
	{
		[JsonProperty("intimacy_level")]
		public int IntimavyLevel { get; private set; } = intimavyLevel;
		[JsonProperty("intimacy_value")]
		public int IntimacyValue { get; private set; } = intimacyValue;
		[JsonProperty("current_level_intimacy_max")]
		public int CurrentLevelIntimacyMax { get; private set; } = currentLevelIntimacyMax;

		/// <summary>
		/// Returns this for chaining; equal values change nothing and publish nothing, and other
		/// must not be null because its fields are read once it differs.
		/// </summary>
		public IntimavyInfo Update(IntimavyInfo other, bool autoPushEvent = true)
		{
			if (this.Equals(other))
			{
				return this;
			}
			// For example current 2/30/100 and incoming 2/45/100 copies all three fields and then
			// publishes with an extra value of 0.
			IntimavyLevel = other.IntimavyLevel;
			IntimacyValue = other.IntimacyValue;
			CurrentLevelIntimacyMax = other.CurrentLevelIntimacyMax;
            if (autoPushEvent)
            {
				PushEvent();
            }
			return this;
		}

		/// <summary>
		/// The extra value is passed through unchanged as the event's payload.
		/// </summary>
		public void PushEvent(int extraIntimacyValue = 0)
		{
            Global.Container?.Resolve<IEventAggregator>()?.GetEvent<IntimacyInfoChangedEvent>().Publish(extraIntimacyValue);
		}

        public void Clear()
        {
            this.IntimavyLevel = 0;
            this.IntimacyValue = 0;
            this.CurrentLevelIntimacyMax = 0;
        }

        /// <summary>
        /// Equal when all three numbers match; a null argument is never equal.
        /// </summary>
        public bool Equals(IntimavyInfo? other)
        {
			if (other == null)
			{
				return false;
			}
            return IntimavyLevel == other.IntimavyLevel
				&& IntimacyValue == other.IntimacyValue
				&& CurrentLevelIntimacyMax == other.CurrentLevelIntimacyMax;
        }

        public override bool Equals(object? obj)
        {
            return (obj is IntimavyInfo other) && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(this.IntimavyLevel, this.IntimacyValue, this.CurrentLevelIntimacyMax);
        }
    }

	public class PromotePageInfo
	{
		public RelatedPopupDataInfo RelatedPopupData { get; set; }
		public Window ParantWindow { get; set; }
	}

	/// <summary>
	/// Kinds of toast a ToastMessage can carry.
	/// </summary>
	public enum ToastMsgType
	{
		Info,
		Error,
		Warn,
		SysSetAbnormal,
		ChatStateChange,
		None
	}

	public class ToastMessage : BindableBase
	{
		public ToastMsgType ToastType { get; private set; }
		public string Message { get; private set; }
		public DateTime TimStamp { get; private set; }

		/// <summary>
		/// Raises a change for each field that differs and refreshes TimStamp only if something
		/// changed, so showing an identical toast again does not bump the timestamp.
		/// </summary>
		public void Update(ToastMsgType toastType, string message)
		{
			var changed = false;
			if (ToastType != toastType)
			{
				ToastType = toastType;
				changed = true;
				RaisePropertyChanged(nameof(ToastType));
			}

			if (Message != message)
			{
				Message = message;
				changed = true;
				RaisePropertyChanged(nameof(Message));
			}

			if (changed)
			{
				TimStamp = DateTime.Now;
				RaisePropertyChanged(nameof(TimStamp));
			}
		}
	}

	/// <summary>
	/// Base for message content; subclasses can override Content to derive it from other data.
	/// </summary>
	public class MessageConent
	{
		public virtual string Content { get; set; }
	}

	/// <summary>
	/// A recorded audio message: reading Content returns TosKey, and it owns the audio stream and
	/// upload cancellation source it disposes.
	/// </summary>
	public class RecordInfo : MessageConent, IDisposable
	{
		public string TosKey { get; set; }

		public ConcurrentReadWriteStream AudioStream { get; set;}

		public Task<string> UploadAudioTask { get; set; }

		public CancellationTokenSource UploadCts { get; set; }

		public bool HasError { get; set; }

		public string ErrorMessage { get; set; }

		public override string Content => TosKey;

		public DateTime RecordStartTime { get; set; }
		public DateTime RecordEndTime { get; set; }

		/// <summary>
		/// Clearing the reference after disposing makes later calls, including Dispose, skip the
		/// stream.
		/// </summary>
		public void ReleaseAudioStream()
		{
			AudioStream?.Dispose();
			AudioStream = null;
		}

		/// <summary>
		/// Releases the stream and disposes the cancellation source, but does not cancel or await
		/// UploadAudioTask.
		/// </summary>
		public void Dispose()
		{
			ReleaseAudioStream();
			UploadCts?.Dispose();
		}
	}
}
