/*
 * Adds one button per chapter title when the page is built; a click stores that button's index in
 * Class1.Num_C_LLM, then pushes an LLM_IN page.
 */
namespace RENNEREL;

public partial class Chapter_LLM : ContentPage
{
    public Chapter_LLM()
    {
        InitializeComponent();

        string[] chapterNames = {
            "绪论", "几何组成分析", "静定结构内力分析", "静定结构位移计算",
            "力法", "位移法", "力矩分配法", "影响线", "矩阵位移法", "动力分析", "稳定分析"
        };

        for (int i = 0; i < chapterNames.Length; i++)
        {
            // Copies the loop variable so each handler keeps its own index; for example, the third
            // button passes 2.
            int currentIndex = i;
            var btn = new Button
            {
                Text = chapterNames[i] ?? "",
                FontSize = 16,
                TextColor = Colors.White,
                Margin = new Thickness(6),
                HorizontalOptions = LayoutOptions.Center
            };
            btn.Clicked += (sender, e) => HandleButtonClick(currentIndex);
            CLLMLayout.Children.Add(btn);
        }

    }

    private async void HandleButtonClick(int i)
    {
        Class1.Num_C_LLM = i;
        // Loop indices start at 0, so every button passes this check.
        if (i > -1) {await Navigation.PushAsync(new LLM_IN());}
    }

}
