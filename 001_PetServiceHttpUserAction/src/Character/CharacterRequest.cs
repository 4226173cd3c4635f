using System.Text.Json.Serialization;

namespace PetService.Http.Character
{
    /// <summary>
    /// 角色信息、购买与换装
    /// </summary>
    public static class CharacterRequest
    {
        /// <summary>
        /// 当前使用的角色与造型
        /// </summary>
        public static Task<HttpBaseResponse<CharacterDetailResponse>> GetCharacterInfoAsync(long characterId, long figureId)
        {
            // Both ids go into the query as raw numbers, for example "character_id=3&figure_id=7".
            return HttpManager.Instance.GetAsync<CharacterDetailResponse>(CharacterHttpUrl.GetCharacterInfoAPI, new { character_id = characterId, figure_id = figureId }, null);
        }

        /// <summary>
        /// 未登录时渠道的默认角色
        /// </summary>
        public static Task<HttpBaseResponse<CharacterDetailResponse>> GetCharacterInfoNoTokenAsync(string channel)
        {
            // A null channel is dropped from the query entirely, because query building skips
            // nulls.
            return HttpManager.Instance.GetAsync<CharacterDetailResponse>(CharacterHttpUrl.GetCharacterInfoNoTokenAPI, new { channel }, null);
        }

        public static Task<HttpBaseResponse<CharacterListResponse>> GetCharacterListAsync()
        {
            return HttpManager.Instance.GetAsync<CharacterListResponse>(CharacterHttpUrl.GetCharacterListAPI, null, null);
        }

        /// <summary>
        /// 购买角色: 逗币不足 41907, 钻石不足 41912
        /// </summary>
        public static Task<HttpBaseResponse<BuyCharacterResponse>> BuyCharacterCmdRequest(int payType, int characterId, int figureId)
        {
            // Balance failures such as 41907 come back in ErrorCode of the reply, not as an
            // exception.
            return HttpManager.Instance.PostAsync<BuyCharacterResponse>(CharacterHttpUrl.BuyCharacterAPI, new { pay_type = payType, character_id = characterId, figure_id = figureId }, null);
        }

        /// <summary>
        /// 换上造型，返回换后的角色
        /// </summary>
        public static Task<HttpBaseResponse<CharacterDetailResponse>> UpdateCharacterUsingFigure(int characterId, int figureId)
        {
            return HttpManager.Instance.PostAsync<CharacterDetailResponse>(CharacterHttpUrl.UpdateUsingFigureAPI, new { character_id = characterId, figure_id = figureId }, null);
        }
    }

    public static class CharacterSubscribeRequest
    {
        public static Task<HttpBaseResponse<object>> UpdateUserCharacterSubscribe(long characterId, bool subscribe)
        {
            // With an object type parameter, Data comes back as a JsonElement when present. The
            // bool is sent as true or false.
            return HttpManager.Instance.PostAsync<object>(CharacterHttpUrl.UpdateCharacterSubscribeAPI, new { character_id = characterId, subscribe }, null);
        }
    }

    /// <summary>
    /// The reply data is ignored; only ErrorCode and ErrorMessage matter.
    /// </summary>
    public class BuyCharacterResponse
    {
    }

    public class CharacterListResponse
    {
        [JsonPropertyName("character_list")]
        public List<CharactorInfo> CharacterList { get; set; } = new();
    }

    /// <summary>
    /// 角色详情与亲密度
    /// </summary>
    public class CharacterDetailResponse
    {
        /// <summary>
        /// This is long here but int in CharactorInfo. A value past int range makes that
        /// deserialization throw, and the whole call then returns code -1.
        /// </summary>
        [JsonPropertyName("character_id")]
        public long CharacterId { get; set; }

        [JsonPropertyName("character_detail")]
        public CharactorInfo CharacterDetail { get; set; }

        /// <summary>
        /// Null when the key is absent, since there is no initializer.
        /// </summary>
        [JsonPropertyName("figure_list")]
        public List<FigureInfo> figureList { get; set; }

        /// <summary>
        /// These are nullable here, while CharactorInfo's intimacy fields read as 0 when absent.
        /// </summary>
        [JsonPropertyName("intimacy_level")]
        public int? IntimacyLevel { get; set; }

        [JsonPropertyName("intimacy_value")]
        public int? IntimacyValue { get; set; }

        [JsonPropertyName("current_level_intimacy_max")]
        public int? CurrentLevelIntimacyMax { get; set; }
    }

    /// <summary>
    /// 造型
    /// </summary>
    public class FigureInfo
    {
        [JsonPropertyName("id")]
        public long Id { get; set; }

        [JsonPropertyName("operate_text")]
        public string OperateText { get; set; }

        [JsonPropertyName("desktop_l2d_info")]
        public DesktopL2DInfo desktopL2DInfo { get; set; }
    }

    /// <summary>
    /// 桌面 Live2D 模型
    /// </summary>
    public class DesktopL2DInfo
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("nick_name")]
        public string NickName { get; set; }

        [JsonPropertyName("en_nick_name")]
        public string NickNameEn { get; set; }

        [JsonPropertyName("resource_package_url")]
        public string ResourcePackageUrl { get; set; }

        [JsonPropertyName("resource_package_md5")]
        public string ResourcePackageMD5 { get; set; }

        [JsonPropertyName("avatar_url")]
        public string AvatarUrl { get; set; }

        /// <summary>
        /// These are ints. A fractional JSON number fails deserialization of the whole reply.
        /// </summary>
        [JsonPropertyName("windows_x")]
        public int WindowsX { get; set; }

        [JsonPropertyName("windows_y")]
        public int WindowsY { get; set; }

        [JsonPropertyName("scale")]
        public double Scale { get; set; }

        /// <summary>
        /// CharacterCatalogType
        /// </summary>
        [JsonPropertyName("category")]
        public int Category { get; set; }
    }

    /// <summary>
    /// 角色
    /// </summary>
    public class CharactorInfo
    {
        [JsonPropertyName("character_id")]
        public int CharacterId { get; set; }

        /// <summary>
        /// Without an enum converter, the server must send a number here. A string value fails
        /// deserialization.
        /// </summary>
        [JsonPropertyName("character_catalog")]
        public CharacterCatalogType CharacterCatalog { get; set; }

        [JsonPropertyName("color")]
        public string Color { get; set; }

        [JsonPropertyName("nickname")]
        public string Nickname { get; set; }

        [JsonPropertyName("nickname_en")]
        public string NicknameEn { get; set; }

        [JsonPropertyName("nickname_cn")]
        public string NicknameCn { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("name_en")]
        public string NameEn { get; set; }

        [JsonPropertyName("name_cn")]
        public string NameCn { get; set; }

        [JsonPropertyName("subtitle")]
        public string Subtitle { get; set; }

        [JsonPropertyName("voice_url")]
        public string VoiceUrl { get; set; }

        [JsonPropertyName("brief")]
        public string Brief { get; set; }

        [JsonPropertyName("gender")]
        public int Gender { get; set; }

        [JsonPropertyName("follower_count")]
        public int FollowerCount { get; set; }

        [JsonPropertyName("conversation_count")]
        public int ConversationCount { get; set; }

        [JsonPropertyName("like_count")]
        public int LikeCount { get; set; }

        [JsonPropertyName("nationality")]
        public string Nationality { get; set; }

        [JsonPropertyName("birth_date")]
        public string BirthDate { get; set; }

        [JsonPropertyName("astrology")]
        public string Astrology { get; set; }

        [JsonPropertyName("earth_age")]
        public string EarthAge { get; set; }

        [JsonPropertyName("origin_age")]
        public string OriginAge { get; set; }

        [JsonPropertyName("height")]
        public string Height { get; set; }

        [JsonPropertyName("weight")]
        public string Weight { get; set; }

        /// <summary>
        /// 以 ; 分隔
        /// </summary>
        [JsonPropertyName("tag")]
        public string Tag { get; set; }

        [JsonPropertyName("favorite_food")]
        public string FavoriteFood { get; set; }

        [JsonPropertyName("interest")]
        public string Interest { get; set; }

        [JsonPropertyName("profile_photo")]
        public string ProfilePhoto { get; set; }

        [JsonPropertyName("protrait_photo")]
        public string ProtraitPhoto { get; set; }

        [JsonPropertyName("creator_name")]
        public string CreatorName { get; set; }

        [JsonPropertyName("resource_link")]
        public string ResourceLink { get; set; }

        [JsonPropertyName("resource_md5")]
        public string ResourceMd5 { get; set; }

        [JsonPropertyName("order")]
        public int Order { get; set; }

        [JsonPropertyName("x")]
        public int X { get; set; }

        [JsonPropertyName("y")]
        public int Y { get; set; }

        [JsonPropertyName("model_url")]
        public string ModelUrl { get; set; }

        [JsonPropertyName("scale")]
        public double Scale { get; set; }

        /// <summary>
        /// 1 正在使用
        /// </summary>
        [JsonPropertyName("is_being_used")]
        public int IsBeingUsed { get; set; }

        [JsonPropertyName("figure_id")]
        public long? FigureId { get; set; }

        [JsonPropertyName("using_figure_id")]
        public long? UsingFigureId { get; set; }

        [JsonPropertyName("figure_list")]
        public List<FigureInfo> figureList { get; set; }

        [JsonPropertyName("intimacy_level")]
        public int IntimacyLevel { get; set; }

        [JsonPropertyName("intimacy_value")]
        public int IntimacyValue { get; set; }

        [JsonPropertyName("current_level_intimacy_max")]
        public int CurrentLevelIntimacyMax { get; set; }
    }

    /// <summary>
    /// These numbers must match what the server sends for character_catalog.
    /// </summary>
    public enum CharacterCatalogType
    {
        UGC = 0,
        Official = 1,
        Background = 2
    }

    /// <summary>
    /// 角色在本机的状态
    /// </summary>
    public enum CharactorState
    {
        NoExist,
        Exit,
        Using
    }

    /// <summary>
    /// 道具
    /// </summary>
    public class GoodInfo
    {
        /// <summary>
        /// 道具类型(item_type)
        /// </summary>
        public enum ItemType
        {
            /// <summary>
            /// Must equal the item_type number the server uses for characters.
            /// </summary>
            Character = 4
        }
    }

    /// <summary>
    /// 加载桌面角色的一方
    /// </summary>
    public interface ICharacterLoader
    {
    }
}
