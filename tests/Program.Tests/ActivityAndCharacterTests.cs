using System.Text.Json;
using PetService.Http.Activity;
using PetService.Http.Character;
using PetService.Http.TaskList;
using PetService.Http.UnreadStatus;
using PetService.Http.Volc;
using Xunit;

namespace Program.Tests;

/// <summary>
/// The "http" collection runs these tests one after another. Each LoopbackServer repoints the
/// shared HttpManager.Instance, so parallel runs would send requests to another test's server.
/// </summary>
[Collection("http")]
public class ActivityAndCharacterTests
{
    [Fact]
    public async Task GetActivityPush_fills_the_activity_and_site_message_queues()
    {
        // attribute_info is a JSON string nested inside the JSON, so it is decoded separately
        // further down.
        using var server = new LoopbackServer().Reply("""
            {"code":0,"msg":"","data":{
              "activity_list":[{"activity_id":7,"activity_img":"a.png","activity_items":[{"activity_btn_type":2,"activity_btn_id":3,"do_able":true,"package_info":{"price_type":1}}]}],
              "site_message_list":[{"site_id":11,"activity_type":2,"attribute_info":"{\"activity_close_width\":30,\"activity_detailbtnvis\":\"1\"}",
                                    "resource_update_info":{"item_type":7,"item_id":5,"is_official":true}}]}}
            """);

        var res = await ActivitiesInfoRequest.GetActivityPushAsync();

        Assert.Equal(("GET", ActivityHttpUrl.GetActivityPushAPI), (server.Requests[0].Method, server.Requests[0].Path));
        var activity = Assert.Single(res.Data.ActivityList);
        Assert.Equal((7, "a.png"), (activity.ActivityId, activity.ActivityImg));
        var item = Assert.Single(activity.ActivityItems);
        Assert.Equal((2, 3, true, 1), (item.ActivityBtnType, item.ActivityBtnId, item.DoAble, item.PackageInfo.PriceType));
        var site = Assert.Single(res.Data.SiteMessageList);
        // Compared as text so the check holds for the value 2 whatever type ActivityType has.
        Assert.Equal("2", site.ActivityType.ToString());
        // item_type 7 must read as ResourceUpdateInfoItemType.Pass; renumbering that enum breaks
        // this check.
        Assert.Equal((int)ResourceUpdateInfoItemType.Pass, site.ResourceUpdateInfo.ItemType);
        // The nested string carries a number and a string flag ("1"), not a bool.
        var props = JsonSerializer.Deserialize<Activityproperties>(site.AttributeInfo);
        Assert.Equal((30d, "1"), (props.ActivityCloseWidth, props.ActivityDetailbtnvis));
    }

    [Fact]
    public async Task DiamondToCoins_lists_packages_and_posts_the_exchange()
    {
        // Replies are served in queue order, so the package list must be requested before the
        // exchange.
        using var server = new LoopbackServer()
            .Reply("""{"code":0,"data":{"diamond_to_coins_list":[{"diamond_to_coins_package_id":4,"coins":100,"give_coins":10,"current_price":"6","can_buy":true,"is_buy_limit":false}]}}""")
            .Reply("""{"code":0,"data":null}""");

        var list = await GetPackageInfo.GetDiamondToCoinsPackageINfoAsync();
        var res = await GetPackageInfo.DiamondToCoinsAsync(new DiamondToCoinsInfo { DiamondToCoinId = 4, Number = 3 });

        var pack = Assert.Single(list.Data.DiamondToCoinsList);
        // current_price arrives and stays a string ("6"), unlike the numeric coin fields.
        Assert.Equal((4, 100, 10, "6", true, false), (pack.DiamondToCoinsPackageId, pack.Coins, pack.GiveCoins, pack.CurrentPrce, pack.CanBuy, pack.IsBuyLimit));
        Assert.Equal(0, res.ErrorCode);
        // Index 1 is the exchange, because the list request took the first reply.
        Assert.Equal(("POST", ActivityHttpUrl.DiamondToCoinsAPI), (server.Requests[1].Method, server.Requests[1].Path));
        var body = JsonDocument.Parse(server.Requests[1].Body).RootElement;
        Assert.Equal((4, 3), (body.GetProperty("diamond_to_coin_id").GetInt32(), body.GetProperty("number").GetInt32()));
    }

    [Fact]
    public async Task Character_info_and_buy()
    {
        using var server = new LoopbackServer()
            .Reply("""
                {"code":0,"data":{"character_id":9,"intimacy_level":3,
                  "figure_list":[{"id":21,"desktop_l2d_info":{"id":5,"en_nick_name":"neko","resource_package_md5":"abc","windows_x":10,"scale":0.5,"category":1}}],
                  "character_detail":{"character_id":9,"nickname":"Neko","character_catalog":1,"using_figure_id":21,"intimacy_value":40,
                                      "figure_list":[{"id":21,"operate_text":"summer"}]}}}
                """)
            .Reply("""{"code":0,"data":{}}""");

        var info = await CharacterRequest.GetCharacterInfoAsync(9, 21);
        var buy = await CharacterRequest.BuyCharacterCmdRequest(1, 9, 21);

        // The query string is matched literally, so character_id must stay ahead of figure_id.
        Assert.Equal(("GET", CharacterHttpUrl.GetCharacterInfoAPI, "?character_id=9&figure_id=21"), (server.Requests[0].Method, server.Requests[0].Path, server.Requests[0].Query));
        var d = info.Data;
        // The top-level data has no intimacy_value, so IntimacyValue must stay null; only the
        // detail carries 40.
        Assert.Equal((9L, 3, (int?)null), (d.CharacterId, d.IntimacyLevel, d.IntimacyValue));
        var l2d = d.figureList[0].desktopL2DInfo;
        Assert.Equal((5, "neko", "abc", 10, 0.5, 1), (l2d.Id, l2d.NickNameEn, l2d.ResourcePackageMD5, l2d.WindowsX, l2d.Scale, l2d.Category));
        var c = d.CharacterDetail;
        // character_catalog 1 must map to CharacterCatalogType.Official.
        Assert.Equal((9L, "Neko", CharacterCatalogType.Official, 40), (c.CharacterId, c.Nickname, c.CharacterCatalog, c.IntimacyValue));
        // The figure text is found through UsingFigureId (21), not by list position.
        Assert.Equal("summer", c.figureList.First(f => f.Id == c.UsingFigureId).OperateText);

        Assert.Equal(0, buy.ErrorCode);
        Assert.Equal(("POST", CharacterHttpUrl.BuyCharacterAPI), (server.Requests[1].Method, server.Requests[1].Path));
        var body = JsonDocument.Parse(server.Requests[1].Body).RootElement;
        Assert.Equal((1, 9, 21), (body.GetProperty("pay_type").GetInt32(), body.GetProperty("character_id").GetInt32(), body.GetProperty("figure_id").GetInt32()));
    }

    [Fact]
    public async Task Finish_task_unread_status_and_storage_keys()
    {
        // Three replies are consumed in the order of the three calls below.
        using var server = new LoopbackServer()
            .Reply("""{"code":0,"data":{"coins":5}}""")
            .Reply("""{"code":0,"data":{"character_flag":true,"task_flag":false}}""")
            .Reply("""{"code":0,"data":{"endpoint":"tos.example","region":"r1","ak":"A","sk":"S","security_token":"T","im_storage_bucket":"im","duration":3600}}""");

        var finish = await TaskListRequest.FinishTaskGetCoins(12);
        var unread = await UnreadStatusRequest.GetUnreadStatusAsync();
        var keys = await TosRequest.GetTosKeys();

        Assert.Equal(0, finish.ErrorCode);
        Assert.Equal(("POST", TaskListHttpUrl.FinishTaskGetCoinsAPI), (server.Requests[0].Method, server.Requests[0].Path));
        Assert.Equal(12, JsonDocument.Parse(server.Requests[0].Body).RootElement.GetProperty("user_task_id").GetInt32());

        Assert.Equal(("GET", UnreadStatusHttpUrl.GetUnreadStatusAPI), (server.Requests[1].Method, server.Requests[1].Path));
        Assert.Equal((true, false), (unread.Data.CharacterFlag, unread.Data.TaskFlag));

        Assert.Equal(("GET", TosHttpUrl.GetTosKeysAPI), (server.Requests[2].Method, server.Requests[2].Path));
        var k = keys.Data;
        Assert.Equal(("tos.example", "r1", "A", "S", "T", "im", 3600), (k.EndPoint, k.Region, k.AK, k.SK, k.SecurityToken, k.IMStorageBucket, k.Duration));
    }

    [Fact]
    public async Task Buying_a_package_with_coins_posts_it_and_reads_the_rewards()
    {
        // popup_data is a JSON string ("[]") that the response keeps unparsed.
        using var server = new LoopbackServer().Reply("""{"code":0,"msg":"","data":{"popup_data":"[]"}}""");

        var res = await ActivitiesInfoRequest.GetPackageByVirtualCurrencyAsync(new GlobalOrderInfoRequest { PayPackageId = 2, ItemId = 11, ItemType = 1, PayFrom = "ColdStart" });

        Assert.Equal((0, "[]"), (res.ErrorCode, res.Data.PopupData));
        var body = JsonDocument.Parse(server.Requests[0].Body).RootElement;
        Assert.Equal((2, 11, 1, "ColdStart"), (body.GetProperty("pay_package_id").GetInt32(), body.GetProperty("item_id").GetInt32(), body.GetProperty("item_type").GetInt32(), body.GetProperty("pay_from").GetString()));
    }
}
