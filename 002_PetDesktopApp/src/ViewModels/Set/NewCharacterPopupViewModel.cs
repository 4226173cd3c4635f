/*
 * Builds the popup announcing a new character or skin from a JSON payload. The constructor
 * deserializes the payload, chooses the title image and display name by its type, and wires three
 * commands. The loaded command reports a show event carrying the payload's source and ids. The
 * use-now command reports a click, asks the UGC web side to switch to that character and figure,
 * and closes the popup. The close command reports a close and closes the popup. The window
 * reference comes from the constructor argument and is replaced by the loaded window when the
 * loaded command runs.
 */
using Newtonsoft.Json.Linq;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.Web;
using Prism.Commands;
using Prism.Mvvm;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Input;
using Constants = PetDesktopApp.Web.Constants;

namespace PetDesktopApp.ViewModels.Set
{
    public class NewCharacterPopupViewModel : BindableBase
    {
        /// <summary>
        /// Window closed by both the close and the use-now command; it is null only if both the
        /// constructor argument and the loaded parameter were null.
        /// </summary>
        private Window NewcharacterWindow;


        /// <summary>
        /// The type of the title image
        /// </summary>
        public enum TitleImageTypeEnum
        {
            /// <summary>
            /// The character
            /// </summary>
            character = 1,
            /// <summary>
            /// The skin
            /// </summary>
            skin = 2
        }

        /// <summary>
        /// The new character notification payload
        /// </summary>
        public class NewCharacterResponse
        {
            /// <summary>
            /// Gets or sets the type.
            /// </summary>
            /// <value>The type.</value>
            [JsonPropertyName("type")]
            public int Type { get; set; }
            /// <summary>
            /// Gets or sets the pic URL.
            /// </summary>
            /// <value>The pic URL.</value>
            [JsonPropertyName("pic_url")]
            public string PicUrl { get; set; }
            /// <summary>
            /// Gets or sets the name of the nick.
            /// </summary>
            /// <value>The name of the nick.</value>
            [JsonPropertyName("nick_name")]
            public string nickName { get; set; }
            /// <summary>
            /// Gets or sets the operate text.
            /// </summary>
            /// <value>The operate text.</value>
            [JsonPropertyName("operate_text")]
            public string OperateText { get; set; }
            /// <summary>
            /// Gets or sets the character identifier.
            /// </summary>
            /// <value>The character identifier.</value>
            [JsonPropertyName("character_id")]
            public int CharacterId { get; set; }
            /// <summary>
            /// Gets or sets the figure identifier.
            /// </summary>
            /// <value>The figure identifier.</value>
            [JsonPropertyName("figure_id")]
            public int FigureId { get; set; }
            /// <summary>
            /// Gets or sets from.
            /// </summary>
            /// <value>From.</value>
            [JsonPropertyName("from")]
            public string From { get; set; }
        }

        private string newcharactertitlesource;
        private string newcharacterpicsource;
        private string newcharactername;
        private ICommand onnewcharacterwindowloadedcmd;
        private ICommand newcharacterusingnowcmd;
        private ICommand onnewcharacterclosecmd;

        public string NewCharacterTitleSource { get => newcharactertitlesource; set => this.SetProperty(ref newcharactertitlesource, value); }
        public string NewCharacterPicSource { get => newcharacterpicsource; set => this.SetProperty(ref newcharacterpicsource, value); }
        public string NewCharacterName { get => newcharactername; set => this.SetProperty(ref newcharactername, value); }
        public ICommand OnNewCharacterWindowLoadedCmd { get => onnewcharacterwindowloadedcmd; set => onnewcharacterwindowloadedcmd = value; }
        public ICommand NewCharacterUsingNowCmd { get => newcharacterusingnowcmd; set => newcharacterusingnowcmd = value; }
        public ICommand OnNewCharacterCloseCmd { get => onnewcharacterclosecmd; set => onnewcharacterclosecmd = value; }

        public NewCharacterPopupViewModel(string newcharacterinfo, Window wnd)
        {
            // System.Text.Json reads the snake_case keys through the JsonPropertyName attributes;
            // a JSON null payload gives null, and the member reads below then throw.
            var newCharacterResponse=JsonSerializer.Deserialize<NewCharacterResponse>(newcharacterinfo);

            // The lambdas capture the deserialized payload, so the reported and pushed ids are
            // always those given at construction.
            OnNewCharacterWindowLoadedCmd = new DelegateCommand<Window>(loadedWindow =>
            {
                this.NewcharacterWindow = loadedWindow;
                // Posts the show event each time the window raises its loaded command, with the
                // payload's from, character_id and figure_id.
                VolcDataRequestManager.Instance.Post(VolcEvents.NEW_CHARACTER_SHOW_SUCCEED , new JObject
                {
                    [Constants.VolcConstants.FROM] = newCharacterResponse.From,
                    [Constants.VolcConstants.CHARACTER_ID] = newCharacterResponse.CharacterId,
                    [Constants.VolcConstants.FIGURE_ID] = newCharacterResponse.FigureId
                });
            });

            NewCharacterUsingNowCmd = new DelegateCommand(() =>
            {
               OnNewCharacterUsingNowCmd(newCharacterResponse.CharacterId,newCharacterResponse.FigureId);
            });
            OnNewCharacterCloseCmd = new DelegateCommand(OnNewCharacterClose);

            // The language is read once here, so a later language change does not update the title
            // already built.
            var lan = PetService.Http.AuthorizeManager.Instance.Lan;
            string titleImageString = string.Empty;
            // Only type 1 takes the character branch; type 2 and any other value take the skin
            // branch. For example, nick_name "A" and operate_text "B" give the skin name "A-B".
            if (newCharacterResponse.Type == (int)TitleImageTypeEnum.character)
            {
                titleImageString = Constants.Common.TabBarCharacter;
                NewCharacterName = newCharacterResponse.nickName;
            }
            else
            {
                titleImageString = Constants.Common.TabBarSkin;
                NewCharacterName = $"{newCharacterResponse.nickName}-{newCharacterResponse.OperateText}";
            }
            NewCharacterPicSource = newCharacterResponse.PicUrl;
            // The image source is concatenated in order: the Title prefix, the chosen tab image
            // name, a hyphen, the current language, then the Saw suffix.
            NewCharacterTitleSource = $"{Constants.Common.Title}{titleImageString}-{lan}{Constants.messages.Saw}";
            // Set last from the constructor argument; the loaded command overwrites it with its
            // own parameter.
            this.NewcharacterWindow = wnd;
        }

        /// <summary>
        /// The close event always reports the fixed options source, not the payload's from value.
        /// </summary>
        private void OnNewCharacterClose() 
        {
            //埋点
            VolcDataRequestManager.Instance.Post(VolcEvents.NEW_CHARACTER_CLOSE, new JObject()
            {
                [Constants.VolcConstants.FROM] = Constants.VolcConstants.OPTIONS,
            });

            this.NewcharacterWindow?.Close();
        }
        /// <summary>
        /// The usage event is posted before the command push to the UGC side, and the window closes
        /// only after both.
        /// </summary>
        private void OnNewCharacterUsingNowCmd(int characterId, int figureId) 
        {
            //埋点
            VolcDataRequestManager.Instance.Post(VolcEvents.NEW_CHARACTER_USING_NOW, new JObject()
            {
                [Constants.VolcConstants.FROM] = Constants.VolcConstants.OPTIONS,
            });

            UGCWebCmdManager.Instance.PushUseNewCharacterNowCmdToUGC(characterId, figureId);
            this.NewcharacterWindow?.Close();

        }
    }
}
