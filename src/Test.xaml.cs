/*
 * Shows one button per problem of the loaded set and opens the chosen problem. The constructor
 * allocates the shared answer arrays on first use, sizing them to the problem count, and pulls the
 * display title from a marked span of the set's title. A click records the index in Class1.Num_pr,
 * loads that problem's content and pushes the WorkQ page.
 */
using System.Text.RegularExpressions;

namespace RENNEREL
{
    public partial class Test : ContentPage
    {
        public Test()
        {
            InitializeComponent();

            if(Class1.User_A==null)
                Class1.User_A=new string[Class1.data_JB[0].N_prb];
            if (Class1.Sys_A == null)
                Class1.Sys_A = new string[Class1.data_JB[0].N_prb];

            string title = Class1.data_JB[0].Title;
            // The lazy (.*?) keeps only the text up to the first "SCR" after the fixed prefix;
            // without a match a default heading is shown.
            string PATTERN = @"N里N面N是N名N字N(.*?)SCR";
            Match match = Regex.Match(title, PATTERN);

            if (match.Success)
            {
                // 获取第一个括号内的内容
                LabelTitle.Text = match.Groups[1].Value;
            }
            else
            {
                LabelTitle.Text = "课堂小测"; // 或者其他默认值
            }
            for (int i = 0; i < Class1.data_JB[0].N_prb; i++)
            {
                // A lambda capturing i itself would read the loop variable after the loop ended,
                // so every button would report N_prb.
                int currentIndex = i; // 捕获当前索引的副本

                Button button = new Button
                {
                    Text = $"第{i + 1}题",
                    FontSize = 18, // 调整字体大小以适应按钮大小
                    TextColor = Microsoft.Maui.Graphics.Colors.White,
                    Margin = new Thickness(10),
                    HorizontalOptions = LayoutOptions.Center // 水平居中按钮
                };

                button.Clicked += (sender, e) => HandleButtonClick(currentIndex);

                TestLayout.Children.Add(button);
            }
        }

        private async void HandleButtonClick(int i)
        {
            // Num_pr is stored before the check, so a negative index is still recorded while
            // nothing is opened or navigated.
            Class1.Num_pr = i;
            if (i > -1)
            {
                Class1.OPen_txt_file(Class1.data_JB[0].content[i].ToString());

                await Navigation.PushAsync(new WorkQ());
            }
        }


    }
}
