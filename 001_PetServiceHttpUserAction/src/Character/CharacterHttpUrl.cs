namespace PetService.Http.Character
{
    /// <summary>
    /// 角色接口路径
    /// </summary>
    public static class CharacterHttpUrl
    {
        /// <summary>
        /// Every path here gets the Authorization header whenever a token is saved, including the
        /// no-token path.
        /// </summary>
        public const string GetCharacterInfoAPI = "/api/v1/character/info";
        public const string GetCharacterInfoNoTokenAPI = "/api/v1/character/info/no_token";
        public const string GetCharacterListAPI = "/api/v1/character/list";
        public const string BuyCharacterAPI = "/api/v1/character/buy";
        public const string UpdateCharacterSubscribeAPI = "/api/v1/character/subscribe";
        public const string UpdateUsingFigureAPI = "/api/v1/character/using_figure";
    }
}
