// Sign-in through MainPage: Navi's header and buttons by user type, and the refused sign-ins.
using RENNEREL.Phone;
using Xunit;

namespace RENNEREL.Tests;

public class SignInTests
{
    /// <summary>Types the phone number and password into MainPage, taps 登录 and waits for Navi or an alert.</summary>
    internal static async Task SignIn(Host h, string tel, string password = "123456")
    {
        h.Type("Tel", tel);
        h.Type("Pwd", password);
        int shown = h.Dialogs.Count;
        await h.Tap("登录");
        await h.WaitFor(() => h.CurrentPage is not MainPage || h.Dialogs.Count > shown);
        await h.Settle();
    }

    /// <summary>The phone, started against the server stand-in and signed in as tel.</summary>
    internal static async Task<Host> SignedIn(string tel)
    {
        TestServer.Start();
        var h = Host.Start();
        await SignIn(h, tel);
        return h;
    }

    [Fact]
    public async Task Navi_ShowsHeaderAndButtonsOfTheUserType()
    {
        var h = await SignedIn("13800000001");
        Assert.IsType<Navi>(h.CurrentPage);
        Assert.Contains("示例大学学生：13800000001", h.Screen());
        Assert.Contains("土木2301班", h.Screen());
        Assert.Contains("[📝课堂小测]\n", h.Screen());
        Assert.Contains("[⚡快问快答]\n", h.Screen());

        await h.Back();
        await SignIn(h, "13800000010");
        Assert.Contains("示例大学主讲教师：13800000010", h.Screen());
        Assert.Contains("[课堂小测（学生视角）]\n", h.Screen());
        Assert.Contains("[⚡快问快答] (disabled)", h.Screen());

        await h.Back();
        await SignIn(h, "13800000020");
        Assert.Contains("免费用户：13800000020", h.Screen());
        Assert.Contains("[📝课堂小测] (disabled)", h.Screen());
        Assert.Contains("[⚡快问快答] (disabled)", h.Screen());
    }

    [Fact]
    public async Task SignIn_EmptyPhoneOrWrongPassword_AlertsAndStays()
    {
        TestServer.Start();
        var h = Host.Start();
        await SignIn(h, "");
        Assert.Contains("提示|请输入手机号|确定", h.Dialogs);
        await SignIn(h, "13800000001", "wrong");
        Assert.Contains("提示|登录失败|确定", h.Dialogs);
        Assert.IsType<MainPage>(h.CurrentPage);
    }
}
