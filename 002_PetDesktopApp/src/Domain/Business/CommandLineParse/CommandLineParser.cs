using PetDesktopApp.Helper.Log;

namespace PetDesktopApp.Domain.Business.CommandLineParse;

/// <summary>
/// 启动参数: steamlogin, autoStartOnBoot, --from=来源, --target=base64(UTF-8)
/// </summary>
public class CommandLineParser
{
    /// <summary>
    /// 参数不对时记录日志并退出程序
    /// </summary>
    internal async Task<bool> Parse(StartupEventArgs e)
    {
        // Any unknown or malformed argument ends the app, not just that argument.
        if (await Parse(e.Args))
        {
            return true;
        }
        LogUtil.LogError($"unknown command line: {string.Join(" ", e.Args)}");
        Application.Current.Shutdown();
        return false;
    }

    /// <summary>
    /// 每个参数都认识且格式正确时返回 true，启动继续
    /// </summary>
    public Task<bool> Parse(string[] args)
    {
        // No arguments counts as valid, since All over an empty array is true.
        return Task.FromResult(args.All(IsValid));
    }

    private static bool IsValid(string arg)
    {
        arg = arg.Trim();
        // Exact, case-sensitive match after trimming.
        if (arg == "steamlogin" || arg == "autoStartOnBoot")
        {
            return true;
        }
        // The prefix is case-insensitive and needs a non-empty value.
        if (arg.StartsWith("--from=", StringComparison.OrdinalIgnoreCase))
        {
            return arg.Length > "--from=".Length;
        }
        // The prefix is case-sensitive here. The buffer is as long as the text, which always fits
        // the decoded bytes.
        if (arg.StartsWith("--target="))
        {
            var value = arg.Substring("--target=".Length);
            return value.Length > 0 && Convert.TryFromBase64String(value, new byte[value.Length], out _);
        }
        return false;
    }
}
