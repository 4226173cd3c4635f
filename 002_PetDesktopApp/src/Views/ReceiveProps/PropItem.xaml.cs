/*
 * A tile showing one received item. On load it reads its dependency properties once and sets the
 * picture, background frame, corner mark, count and name. The picture comes from PicUrl, while the
 * background and mark depend on ItemType; ItemLevel chooses the rarity frame only for type 1.
 * Because this work happens in Loaded, values set after loading are not shown until the control
 * loads again. CharacterId and FigureId are stored but not read here.
 */
using PetDesktopApp.Helper.Log;
using PetService.Http;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace PetDesktopApp.Views.ReceiveProps;

/// <summary>
/// PropItem.xaml 的交互逻辑
/// </summary>
public partial class PropItem : UserControl
{
  

    public PropItem()
    {
        InitializeComponent();
        this.Loaded += NewProp_Loaded;
    }

    private void NewProp_Loaded(object sender, RoutedEventArgs e)
    {
        // RelativeOrAbsolute lets PicUrl be either a full URL or a path relative to the
        // application.
        this.ItemPic.Source = new BitmapImage(new Uri(PicUrl, UriKind.RelativeOrAbsolute));

        //稀有度 1.N 2.A 3.S 4.SS
        //道具类型 1.3D 2.养成     3=语言 4=角色皮肤   5=桌宠皮肤 6=自定义  7=角色造型  8=掉落礼包  9=去广告  10=积分  11=语音  12=兑换日卡
        if (ItemType == 1)
        {
            // For type 1, levels 1 to 3 pick the N, A and S frames; any other level, including the
            // default 0, falls through to the o_level frame used for SS.
            if (ItemLevel == 1) //N
            {
                ItemBackground.Source = new BitmapImage(
                    new Uri("/Assets/Images/Static/n_level.png", UriKind.RelativeOrAbsolute));
            }
            else if (ItemLevel == 2) //A
            {
                ItemBackground.Source = new BitmapImage(
                    new Uri("/Assets/Images/Static/a_level.png", UriKind.RelativeOrAbsolute));
            }
            else if (ItemLevel == 3) //S
            {
                ItemBackground.Source = new BitmapImage(
                    new Uri("/Assets/Images/Static/s_level.png", UriKind.RelativeOrAbsolute));
            }
            else //SS
            {
                ItemBackground.Source = new BitmapImage(
                    new Uri("/Assets/Images/Static/o_level.png", UriKind.RelativeOrAbsolute));
            }
            // Border and mark are hidden for every type except 4 and 5, and each branch sets both
            // explicitly rather than relying on their prior state.
            ItemBorder.Visibility = Visibility.Hidden;
            ItemMark.Visibility = Visibility.Hidden;
        }

        else if (ItemType == 2 || ItemType == 10) //养成
        {
            // Types 2 and 10 share the S frame; the final else gives the same frame to every
            // unmatched type, for example 3 or 9.
            ItemBackground.Source = new BitmapImage(new Uri("/Assets/Images/Static/s_level.png", UriKind.RelativeOrAbsolute));
            ItemBorder.Visibility = Visibility.Hidden;
            ItemMark.Visibility = Visibility.Hidden;
        }

        else if (ItemType == 4) //角色皮肤
        {
            // Skin types 4 and 5 leave ItemBackground unchanged and instead load a mark image
            // whose file name is built from the current AuthorizeManager language, e.g.
            // CharacterMark_ plus Lan plus .png.
            ItemMark.Source = new BitmapImage(new Uri("/Assets/Images/Static/CharacterMark_" + AuthorizeManager.Instance.Lan + ".png",
                UriKind.RelativeOrAbsolute));
            ItemBorder.Visibility = Visibility.Visible;
            ItemMark.Visibility = Visibility.Visible;
        }
        else if (ItemType == 5) //桌宠皮肤
        {
            ItemMark.Source = new BitmapImage(new Uri("/Assets/Images/Static/SkinMark_" + AuthorizeManager.Instance.Lan + ".png",
                UriKind.RelativeOrAbsolute));
            ItemBorder.Visibility = Visibility.Visible;
            ItemMark.Visibility = Visibility.Visible;
        }
        else if (ItemType == 6 || ItemType == 7 || ItemType == 8) //自定义
        {
            // Types 6, 7 and 8 reuse the o_level frame that type 1 uses for its highest rarity.
            ItemBackground.Source = new BitmapImage(new Uri("/Assets/Images/Static/o_level.png", UriKind.RelativeOrAbsolute));
            ItemBorder.Visibility = Visibility.Hidden;
            ItemMark.Visibility = Visibility.Hidden;
        }
        else
        {
            ItemBackground.Source = new BitmapImage(new Uri("/Assets/Images/Static/s_level.png", UriKind.RelativeOrAbsolute));
            ItemBorder.Visibility = Visibility.Hidden;
            ItemMark.Visibility = Visibility.Hidden;
        }

        // A count is shown only above one: Number 3 shows "3", while 1, 0 or a negative value
        // leaves the text empty.
        if (Number > 1)
        {
            ItemNumber.Text = Number.ToString();
        }
        else
        {
            ItemNumber.Text = string.Empty;
        }
        ItemNameText.Text = ItemName;
    }
    /// <summary>
    /// Item type code read by the Loaded handler; the default 0 reaches the final else branch.
    /// </summary>
    public int ItemType
    {
        get { return (int)GetValue(ItemTypeProperty); }
        set { SetValue(ItemTypeProperty, value); }
    }
    /// <summary>
    /// 道具type值
    /// </summary>
    public static readonly DependencyProperty ItemTypeProperty =
        DependencyProperty.Register("ItemType", typeof(int), typeof(PropItem), new PropertyMetadata(0));
    public string PicUrl
    {
        get { return (string)GetValue(PicUrlProperty); }
        set { SetValue(PicUrlProperty, value); }
    }
    /// <summary>
    /// 道具地址
    /// </summary>
    public static readonly DependencyProperty PicUrlProperty =
        DependencyProperty.Register("PicUrl", typeof(string), typeof(PropItem), new PropertyMetadata(string.Empty));
    /// <summary>
    /// Rarity level, consulted only when ItemType is 1.
    /// </summary>
    public int ItemLevel
    {
        get { return (int)GetValue(ItemLevelProperty); }
        set { SetValue(ItemLevelProperty, value); }
    }
    /// <summary>
    /// 稀有度等级 1.N 2.A 3.S 4.SS
    /// </summary>
    public static readonly DependencyProperty ItemLevelProperty =
        DependencyProperty.Register("ItemLevel", typeof(int), typeof(PropItem), new PropertyMetadata(0));
    public int Number
    {
        get { return (int)GetValue(NumberProperty); }
        set { SetValue(NumberProperty, value); }
    }
    /// <summary>
    /// 道具数量
    /// </summary>
    public static readonly DependencyProperty NumberProperty =
        DependencyProperty.Register("Number", typeof(int), typeof(PropItem), new PropertyMetadata(0));
    public string ItemName
    {
        get { return (string)GetValue(ItemNameProperty); }
        set { SetValue(ItemNameProperty, value); }
    }
    /// <summary>
    /// 道具名称
    /// </summary>
    public static readonly DependencyProperty ItemNameProperty =
        DependencyProperty.Register("ItemName", typeof(string), typeof(PropItem), new PropertyMetadata(string.Empty));
    /// <summary>
    /// Stored for binding but not read anywhere in this control.
    /// </summary>
    public int CharacterId
    {
        get { return (int)GetValue(CharacterIdProperty); }
        set { SetValue(CharacterIdProperty, value); }
    }
    /// <summary>
    /// CharacterId角色Id 不为0才有意义
    /// </summary>
    public static readonly DependencyProperty CharacterIdProperty =
        DependencyProperty.Register("CharacterId", typeof(int), typeof(PropItem), new PropertyMetadata(0));
    public int FigureId
    {
        get { return (int)GetValue(FigureIdProperty); }
        set { SetValue(FigureIdProperty, value); }
    }
    /// <summary>
    /// FigureId 桌宠、角色皮肤id 不为0才有意义
    /// </summary>
    public static readonly DependencyProperty FigureIdProperty =
        DependencyProperty.Register("FigureId", typeof(int), typeof(PropItem), new PropertyMetadata(0));
}
