namespace PetDesktopApp.Views.Set
{
    /// <summary>
    /// Give your props a wash or put on a new outfit to freshen up their look.
    /// </summary>
    public class PropPage
    {

    }
    /// <summary>
    /// FAQ
    /// </summary>
    public class FAQPage
    {

    }
    /// <summary>
    /// Feedback
    /// </summary>
    public class FeedbackWeb
    {

    }
    /// <summary>
    /// Chat Log
    /// </summary>
    public class ChatPage
    {

    }

    //Character Store
    public class CharactorStore
    {

    }
    //achievement
    public class Achievement
    {

    }
    //Game Library
    public class GameLibrary
    {

    }
    //Activity
    public class ActivityPage
    {

    }
    /// <summary>
    /// 档案
    /// </summary>
    public class ArchivePage
    { 
    
    }
    /// <summary>
    /// 背包
    /// </summary>
    public class BackpackPage 
    { 

    }
    /// <summary>
    /// 主线故事
    /// </summary>
    public class mainStory
    { 
    
    
    }
    /// <summary>
    /// 挑战任务
    /// </summary>
    public class challenge
    { 
    
    }
    /// <summary>
    /// 每日任务
    /// </summary>
    public class daily
    { 
    
    }
    /// <summary>
    /// 每周任务
    /// </summary>
    public class weekly
    { 
    
    }
    /// <summary>
    /// 每期任务
    /// </summary>
    public class periodic
    { 
    
    }    
    /// <summary>
    /// 基础任务
    /// </summary>
    public class basic
    { 
    
    
    }
    /// <summary>
    /// 通行证页面
    /// </summary>
    public class PassPage
    { 
    
    }
    /// <summary>
    /// 会员页面
    /// </summary>
    public class MembershipPage
    { 
    
    }
    /// <summary>
    /// 限时特卖页面
    /// </summary>
    public class LimitedTimeSalePage
    { 
    
    }
    /// <summary>
    /// 礼物包页面
    /// </summary>
    public class GiftPackPage
    { 
    
    }
    /// <summary>
    /// 豆币页面
    /// </summary>
    public class DoubiPage
    { 
    
    }

    /// <summary>
    /// Like every class in this file, it is empty, so anything that uses it relies only on the type
    /// itself.
    /// </summary>
    public class DeepSeekPage
    { 
    
    }
}
