using RENNEREL.Phone;
using Xunit;

namespace RENNEREL.Tests;

public class PhoneTests
{
    [Fact]
    public void AppStartsOnTheSignInPage()
    {
        var host = Host.Start();
        Assert.IsType<MainPage>(host.CurrentPage);
        var screen = host.Screen();
        Assert.Contains("(手机号)", screen);
        Assert.Contains("(密码)", screen);
        Assert.Contains("[登录]", screen);
    }
}
