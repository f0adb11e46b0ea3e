using Newtonsoft.Json.Linq;
using System.Web;

namespace RENNEREL;

public partial class MainPage : ContentPage
{
	public MainPage()
	{
		InitializeComponent();
	}

    /// <summary>
    /// Signs in through the school server; the reply's payLoad fills the user fields of Class1 that
    /// Navi reads, then Navi is pushed. An empty phone number or a refused sign-in stays here.
    /// </summary>
    private async void OnLogin(object sender, EventArgs e)
    {
        if (string.IsNullOrWhiteSpace(Tel.Text))
        {
            await DisplayAlert("提示", "请输入手机号", "确定");
            return;
        }
        string str = await Class1.PostAsync("tel=" + HttpUtility.UrlEncode(Tel.Text.Trim()) + "&password=" + HttpUtility.UrlEncode(Pwd.Text ?? ""), "https://school.example/api/user/login");
        if (str.IndexOf('{') == 0)
        {
            JObject data = JObject.Parse(str);
            if (data["code"]?.ToString() == "1")
            {
                Class1.tel = Tel.Text.Trim();
                Class1.User_from(data["payLoad"]);
                Class1.token = data["payLoad"]["token"]?.ToString() ?? "";
                await Navigation.PushAsync(new Navi());
                return;
            }
        }
        await DisplayAlert("提示", "登录失败", "确定");
    }
}
