/*
 * Lists the questions of one chapter as buttons and opens a question when one is clicked. The
 * chapter index is static state in Class1.Num_C_LLM, shared with other pages. PRE and NEX move
 * that index by one and rebuild the buttons. A click stores the question index in
 * Class1.Num_I_LLM, passes the question text to LLM.DEEP00, then pushes an LLMShow page.
 */
namespace RENNEREL;

public partial class LLM_IN : ContentPage
{
    /// <summary>
    /// Indexed by Class1.Num_C_LLM for the title, so it needs at least as many entries as
    /// Class1.Q_C_LLM has chapters, or NEX can go out of range.
    /// </summary>
    string[]chapterNames = {"绪论","几何组成分析","静定结构内力分析","静定结构位移计算","力法","位移法","力矩分配法","影响线","矩阵位移法","动力分析","稳定分析"};
    public LLM_IN()
    {
        InitializeComponent();

        NNam.Text = chapterNames[Class1.Num_C_LLM];
        for (int i = 0; i < Class1.Q_C_LLM[Class1.Num_C_LLM].Count; i++)
        {
            // The for-loop variable is shared across iterations, so a lambda that captured i would
            // see its final value. With three questions, every button would then pass 3, which is
            // past the end of the list.
            int currentIndex = i; // 捕获当前索引值
            var button = new Button
            {
                Text = Class1.Q_C_LLM[Class1.Num_C_LLM][i],
                FontSize = 16,
                TextColor = Colors.White,
                LineBreakMode = LineBreakMode.WordWrap
            };
            button.Margin = new Thickness(10);
            button.HorizontalOptions = LayoutOptions.Center;
            button.Clicked += (sender, e) => HandleButtonClick(currentIndex);
            INy.Children.Add(button);

        }
    }

    /// <summary>
    /// The overlay and IsEnabled = false block further clicks while the synchronous DEEP00 call and
    /// the navigation run. The finally block restores both even after an exception, which is
    /// reported in an alert instead of escaping this async void handler.
    /// </summary>
    private async void HandleButtonClick(int i)
    {
        try
        {
            LoadingOverlay.IsVisible = true;
            IsEnabled = false;
            Class1.Num_I_LLM = i;
            LLM.DEEP00(Class1.Q_C_LLM[Class1.Num_C_LLM][Class1.Num_I_LLM]);
            await Navigation.PushAsync(new LLMShow());
        }
        catch (Exception ex)
        {
            await DisplayAlert("错误", $"加载失败: {ex.Message}","确定");
        }
        finally
        {
            LoadingOverlay.IsVisible = false;
            IsEnabled = true;
        }
    }
    private void PRE(object sender, EventArgs e)
    {
        // At chapter 0 this does nothing, so the index never goes below zero.
        if (Class1.Num_C_LLM > 0)
        {
            // Old buttons are removed first, or the new chapter's buttons would be appended after
            // them.
            INy.Clear();
            Class1.Num_C_LLM--;
            NNam.Text = chapterNames[Class1.Num_C_LLM];
            for (int i = 0; i < Class1.Q_C_LLM[Class1.Num_C_LLM].Count; i++)
            {
                int currentIndex = i;
                var button = new Button
                {
                    Text = Class1.Q_C_LLM[Class1.Num_C_LLM][i],
                    FontSize = 16,
                    TextColor = Colors.White,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                button.Margin = new Thickness(10);
                button.HorizontalOptions = LayoutOptions.Center;
                button.Clicked += (s, args) => HandleButtonClick(currentIndex);
                INy.Children.Add(button);
            }
        }
    }
    private async void CCC(object sender, EventArgs e)
    {
        // Returns to the page that pushed this one.
        await Navigation.PopAsync();
    }
    private void NEX(object sender, EventArgs e)
    {
        // This is the upper bound check, for example with 11 chapters, index 10 stays put.
        if (Class1.Num_C_LLM < Class1.Q_C_LLM.Length - 1)
        {
            INy.Clear();
            Class1.Num_C_LLM++;
            NNam.Text = chapterNames[Class1.Num_C_LLM];
            for (int i = 0; i < Class1.Q_C_LLM[Class1.Num_C_LLM].Count; i++)
            {
                int currentIndex = i;
                var button = new Button
                {
                    Text = Class1.Q_C_LLM[Class1.Num_C_LLM][i],
                    FontSize = 16,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Colors.White
                };
                button.Margin = new Thickness(10);
                button.HorizontalOptions = LayoutOptions.Center;
                button.Clicked += (s,args) => HandleButtonClick(currentIndex);
                INy.Children.Add(button);
            }
        }
    }
}
