using PetDesktopApp.Helper.EventBus;
using System.Text.Json;
using PetDesktopApp.Helper.ServerPush;
using PetService.Http.Setting;
using Prism.Events;
using Prism.Ioc;
using Prism.Unity;
using Xunit;

namespace Program.Tests;

/// <summary>
/// Shares the "container" collection because ContainerLocator.Container is static.
/// </summary>
[Collection("container")]
public class ServerPushTests
{
    private readonly EventAggregator events = new();

    public ServerPushTests()
    {
        // A fresh aggregator per test keeps subscriptions from carrying over between tests.
        var container = new UnityContainerExtension();
        container.RegisterInstance<IEventAggregator>(events);
        ContainerLocator.Container = container;
    }

    [Fact]
    public void Game_cv_event_hands_on_the_message()
    {
        string got = null;
        events.GetEvent<GameCvEvent>().Subscribe(m => got = m);
        const string msg = "{\"cmd\":\"game_cv_event\",\"payload\":{\"cv_id\":2}}";

        ServerPusher.OnServerMessagePush(msg, false);

        Assert.Equal(msg, got);
    }

    [Fact]
    public void Malformed_message_publishes_nothing()
    {
        int count = 0;
        events.GetEvent<GameCvEvent>().Subscribe(_ => count++);
        events.GetEvent<PaySuccessMsg>().Subscribe(_ => count++);

        // Truncated JSON and a payload that doesn't fit pay_success must both be dropped without
        // publishing.
        ServerPusher.OnServerMessagePush("{\"cmd\":\"game_cv_event\"", false);
        ServerPusher.OnServerMessagePush("{\"cmd\":\"pay_success\",\"payload\":{\"order_type\":\"one\"}}", false);

        Assert.Equal(0, count);
    }

    [Fact]
    public void Pay_success_goods_parse_as_rewards_with_their_pictures()
    {
        // the shape ServerPusher hands on for pay_success: [{"type": 1, "goods": [...]}]
        const string json = "[{\"type\":1,\"goods\":[{\"item_type\":1,\"item_name\":\"Gem\",\"item_img\":\"https://img.test/gem.png\",\"number\":3}]}]";

        var reward = Assert.Single(JsonSerializer.Deserialize<List<GetRewardInfo>>(json));

        Assert.Equal(1, reward.RewardType);
        Assert.Equal("https://img.test/gem.png", Assert.Single(reward.GoodsList).PicUrl);
    }
}
