/*
 * Steps through a set of questions one at a time, keeping each answer in shared static arrays on
 * Class1 indexed by Class1.Num_pr. InitializeQuestion builds the current question by adding rows
 * to MainGrid: either a text entry with a submit button, or a group of radio buttons. It then
 * refreshes the Skia canvas. Submitting stores the user's answer and the expected answer, sends a
 * score for school students, then calls NextQuestion, which loads the next content, removes the
 * added rows and rebuilds. After the last question a summary alert is shown and the page is
 * popped.
 */
namespace RENNEREL;

using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using System.Text;
using Microsoft.Maui.Controls;
using System;
using System.Linq;
using System.Threading.Tasks;


public partial class WorkQ : ContentPage
{

    /// <summary>
    /// Number of row definitions declared in the page markup. ClearDynamicControls removes every
    /// row from this index on, so rows added for a question must come after these.
    /// </summary>
    private const int FixedRowCount = 4;

    public WorkQ()
    {

        InitializeComponent();
        // User_A is allocated once and sized from the first job's problem count, so answers
        // outlive the page while the array stays set.
        if (Class1.User_A == null)
        {
            Class1.User_A = new string[Class1.data_JB[0].N_prb];
        }


        // Needs Class1.SOLUTION and Method_Solution to be loaded for the current question, since
        // the input type and canvas visibility are read from them.
        InitializeQuestion();

    }


    private bool No_dim = true;



    // 包含底部输入区域
    private void InitializeQuestion()
    {
        // 确保所有数组已初始化
        if (Class1._userAnswerTexts == null)
            Class1._userAnswerTexts = new string[Class1.data_JB[0].N_prb];
        if (Class1._correctAnswerTexts == null)
            Class1._correctAnswerTexts = new string[Class1.data_JB[0].N_prb];

        // Shows a one-based position, e.g. Num_pr 0 of 5 problems gives "1/5".
        TypeLab.Text = $"{Class1.Num_pr + 1}/{Class1.data_JB[0].N_prb}";
        Tit.Text = Class1.Text_tr(Class1.Title[2]);

        // 动态添加底部输入区域
        if (Class1.Method_Solution == 20001 || Class1.Method_Solution == 20004 || Class1.Method_Solution == 10004)
        {
            // Any code not listed here or below adds no input control, so only the canvas shows.
            AddBottomInputArea(); // 独立布局方法
        }
        else if (Class1.Method_Solution == 20002 || Class1.Method_Solution == 20003)
        {
            LoadRadioButtons();
        }
        UpdateSkiaDisplay();
    }

    /// <summary>
    /// The entry takes the star column and the button the auto column. The grid goes into a new
    /// auto row at the bottom of MainGrid, where ClearDynamicControls can remove it. The entry is
    /// prefilled from _userAnswerTexts, so going back shows the text entered earlier.
    /// </summary>
    private void AddBottomInputArea()
    {
        // 记录系统答案
        Class1.Sys_A[Class1.Num_pr] = Class1.SOLUTION.Answer;

        var inputGrid = new Grid
        {
            Margin = new Thickness(10),
            HorizontalOptions = LayoutOptions.Fill,
            ColumnDefinitions =
        {
            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
            new ColumnDefinition { Width = GridLength.Auto }
        }
        };

        var entry = new Entry
        {
            Text = Class1._userAnswerTexts?.ElementAtOrDefault(Class1.Num_pr) ?? string.Empty,
            FontSize = 18,
            TextColor = Colors.Black,
            HorizontalOptions = LayoutOptions.Fill
        };

        var submitButton = new Button
        {
            Text = "提交",
            FontSize = 18
        };
        submitButton.Clicked += async (s, e) =>
        {
            var TX = entry.Text?.Trim() ?? string.Empty;
            // Blank or whitespace-only input is refused because SubmitAnswer treats an empty
            // string as a radio button submission.
            if (TX == "")
            {
                await DisplayAlert("提示", "需要输入内容再提交", "确定");
                return;
            }
            await SubmitAnswer(TX, null);
        };

        inputGrid.Add(entry, 0, 0);
        inputGrid.Add(submitButton, 1, 0);

        MainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        MainGrid.Add(inputGrid, 0, MainGrid.RowDefinitions.Count - 1);
        entry.Focus();
    }

    // FillInTheBlankQuestion
    private void AddEntryControl()
    {
        var entry = new Entry
        {
            Text = Class1.Text_tr(Class1.Title[2]),
            FontSize = 18,
            TextColor = Colors.Black,
            Margin = new Thickness(10),
            HorizontalOptions = LayoutOptions.Center
        };

        // 使用统一的方法添加控件
        AddDynamicControl(entry);
    }
    /// <summary>
    /// Stops OnRadioButtonChecked from submitting while a submission is running, and while
    /// RestoreRadioButtonState checks a button from code.
    /// </summary>
    private bool _isProcessing;
    // ChoiceQuestion 更新处理
    private void LoadRadioButtons()
    {

        // Answer holds '@'-separated options whose last part is the correct option index as text.
        // For example "A@B@C@D@2" stores Sys_A "2", which matches the ClassId of the third button.
        var temp = Class1.SOLUTION.Answer.Split("@");

        Class1.Sys_A[Class1.Num_pr] = temp[temp.Length - 1];
        // Code 20003 gives four buttons (indices 0 to 3) and 20002 gives two (0 and 1). Answer
        // needs more parts than lastOption + 1 or temp[i] throws.
        int lastOption = Class1.Method_Solution == 20003 ? 3 : 1;
        for (int i = 0; i <= lastOption; i++)
        {
            // ClassId holds the option index as a string. That string is what User_A stores and
            // what is compared with the last part of Answer.
            var radioButton = new RadioButton
            {
                Content = temp[i],
                GroupName = $"DynamicGroup",
                Margin = new Thickness(5),
                ClassId = i.ToString()
            };
            radioButton.CheckedChanged += OnRadioButtonChecked;
            AddDynamicControl(radioButton);
        }
        // 恢复用户答案状态
        RestoreRadioButtonState();
    }

    /// <summary>
    /// Each control gets its own new auto row, so controls stack below the fixed rows in the order
    /// they are added.
    /// </summary>
    private void AddDynamicControl(View control)
    {
        // 添加新行并放入控件
        MainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        MainGrid.Add(control, 0, MainGrid.RowDefinitions.Count - 1);
    }
    private async void OnRadioButtonChecked(object? sender, CheckedChangedEventArgs e)
    {
        // CheckedChanged also fires for the button being unchecked, with Value false, so only the
        // newly checked button submits.
        if (_isProcessing || e.Value != true) return;

        _isProcessing = true;
        try
        {
            if (sender is RadioButton rb)
            {
                // Passing an empty string selects the radio button branch of SubmitAnswer.
                await SubmitAnswer("", rb);
            }
        }
        finally
        {
            _isProcessing = false;
        }
    }
    // 统一选项
    private async Task SubmitAnswer(string TX, RadioButton? selectedRb)
    {
        // The overlay and IsEnabled false block more input while saving. The finally block
        // re-enables the page even if saving throws, before any navigation.
        try
        {
            LoadingOverlay.IsVisible = true;
            IsEnabled = false;

            if (TX == "")
            {
                string[] temp = Class1.SOLUTION.Answer.Split('@');

                // The option text is kept for the summary, while User_A gets the ClassId index
                // used for scoring.
                Class1._userAnswerTexts[Class1.Num_pr] = selectedRb!.Content!.ToString()!;
                // The last part is parsed as an index into the options, e.g. "2" picks temp[2].
                Class1._correctAnswerTexts[Class1.Num_pr] = temp[int.Parse(temp.Last())];

                Class1.User_A[Class1.Num_pr] = selectedRb!.ClassId!;
                // 判断用户选择是否正确
                var temp1 = Class1.SOLUTION.Answer.Split("@");
                string correctAnswer = temp1[temp1.Length - 1];
                bool isCorrect = selectedRb!.ClassId == correctAnswer;
                int score = isCorrect ? 100 : 0;

                // Only the "schoolStudent" user type sends a score. Task.Run moves SUBMIT_to off
                // the calling thread.
                if (Class1.userType == "schoolStudent")
                {
                    // 异步提交成绩
                    await Task.Run(() =>
                    {
                        Class1.SUBMIT_to(score, Tit.Text + "正确答案：" + correctAnswer + "\n" + "用户判断" + (isCorrect ? "正确" : "错误"), Class1._userAnswerTexts[Class1.Num_pr]);
                    });
                }

            }
            else
            {
                Class1._userAnswerTexts[Class1.Num_pr] = TX;
                Class1._correctAnswerTexts[Class1.Num_pr] = Class1.SOLUTION.Answer;
                Class1.User_A[Class1.Num_pr] = TX;
                // 判断用户选择是否正确
                bool isCorrect = false;
                int score = 0;
                // Exact, case-sensitive match. The input was trimmed by the caller, but the stored
                // answer is not.
                if (TX == Class1.SOLUTION.Answer)
                {
                    isCorrect = true;
                    score = 100;
                }
                else
                {
                    isCorrect = false;
                    score = 0;
                }

                if (Class1.userType == "schoolStudent")
                {
                    // 异步提交成绩
                    await Task.Run(() =>
                    {
                        Class1.SUBMIT_to(score, Tit.Text + "正确答案：" + Class1.SOLUTION.Answer + "\n" + "用户判断" + (isCorrect ? "正确" : "错误"), Class1._userAnswerTexts[Class1.Num_pr]);
                    });
                }

            }


        }
        finally
        {
            LoadingOverlay.IsVisible = false;
            IsEnabled = true;
        }
        // Runs after finally, so the page is enabled again before the next question is built.
        if (Class1.Num_pr < Class1.data_JB[0].N_prb - 1)
        {

            await NextQuestion();

        }
        else
        {
            var b = new StringBuilder();
            b.AppendLine("📊 作业结果")
             .AppendLine("----------------------------");

            int correctCount = 0; // 正确计数器

            for (int i = 0; i < Class1.data_JB[0].N_prb; i++)
            {
                bool isAnswered = !string.IsNullOrEmpty(Class1.User_A[i]);
                // Choice questions compare option indexes and text questions compare full answer
                // strings, since User_A and Sys_A are filled the same way per type.
                bool isCorrect = Class1.User_A[i] == Class1.Sys_A[i];
                if (isCorrect) correctCount++;

                b.AppendLine($"🔹 第{i + 1}题")
                 .AppendLine($"   你的答案：{(isAnswered ? Class1._userAnswerTexts[i] : "❌ 未作答")}")
                 .AppendLine($"   正确答案：{Class1._correctAnswerTexts[i]}")
                 .AppendLine("----------------------------");
            }

            // Wrong is total minus correct, so unanswered questions count as wrong.
            b.AppendLine($"✅ 正确：{correctCount} ❌ 错误：{Class1.data_JB[0].N_prb - correctCount}");

            await this.DisplayAlert("作业完成", b.ToString(), "确定");
            await Navigation.PopAsync();
        }
    }

    // 优化题目切换
    private async Task NextQuestion()
    {
        // 保存当前答案
        if (Class1.User_A[Class1.Num_pr] == null)
        {
            // Recovers the answer from a checked button when nothing was stored for this question.
            var selected = MainGrid.Children.OfType<RadioButton>().FirstOrDefault(r => r.IsChecked);
            if (selected != null)
                Class1.User_A[Class1.Num_pr] = selected.ClassId;
        }

        // 切换题目
        Class1.Num_pr++;
        // OPen_txt_file must run before InitializeQuestion, which reads the state it loads for the
        // new index.
        Class1.OPen_txt_file(Class1.data_JB[0].content[Class1.Num_pr].ToString());

        // 清理控件
        ClearDynamicControls();

        InitializeQuestion();

    }


    // Next按钮单击处理
    private async void Next(object sender, EventArgs e)
    {


        if (Class1.Num_pr < Class1.data_JB[0].N_prb - 1)
        {
            await NextQuestion();
        }
        else
        {
            await DisplayAlert("提示", "已经是最后一小题", "确定");
        }

    }

    // PRE按钮单击处理
    private void PRE(object sender, EventArgs e)
    {
        if (Class1.Num_pr > 0)
        {
            // Going back rebuilds by index. Earlier answers come back through the entry prefill or
            // RestoreRadioButtonState.
            LoadQuestion(Class1.Num_pr - 1);
        }
        else
        {
            DisplayAlert("提示", "已经是第一小题", "确定");
        }
    }
    private void LoadQuestion(int questionIndex)
    {
        Class1.Num_pr = questionIndex;
        Class1.OPen_txt_file(Class1.data_JB[0].content[questionIndex].ToString());

        // 清理控件
        ClearDynamicControls();
        InitializeQuestion();
    }
    private void RestoreRadioButtonState()
    {
        if (Class1.User_A?[Class1.Num_pr] != null)
        {
            var answer = Class1.User_A[Class1.Num_pr];
            bool wasProcessing = _isProcessing;
            // The flag is set so that setting IsChecked does not submit again, and afterwards it
            // is put back to its previous value rather than to false.
            _isProcessing = true;
            try
            {
                foreach (var child in MainGrid.Children.OfType<RadioButton>())
                {
                    if (child.ClassId == answer)
                    {
                        child.IsChecked = true;
                        break;
                    }
                }
            }
            finally
            {
                _isProcessing = wasProcessing;
            }
        }
    }
    private void ClearDynamicControls()
    {
        // 清理超出固定行数的控件
        while (MainGrid.RowDefinitions.Count > FixedRowCount)
        {
            // Removing at the same index repeatedly trims all rows after the fixed ones.
            MainGrid.RowDefinitions.RemoveAt(FixedRowCount);
        }

        // 移除动态控件
        var toRemove = MainGrid.Children
            .Where(c => c != TypeLab && c != Tit && c != Show && !(c is HorizontalStackLayout))
            .ToList();

        // TypeLab, Tit, Show and any HorizontalStackLayout are kept. Every other child is removed,
        // whatever row it sits in.
        foreach (var child in toRemove)
        {
            MainGrid.Children.Remove(child);
        }
    }

    // 更新显示控件
    private void UpdateSkiaDisplay()
    {
        // 仅在画布可见时更新
        Show.IsVisible = Class1.N_ele == 0 ? (Class1.Method_Solution >= 20001 && Class1.Method_Solution <= 20004 && Class1.SOLUTION.Type == 1 && Class1.SOLUTION.DorF != 0 && Class1.SOLUTION.SYM != null) : true;
        // With N_ele 0, the canvas shows only for codes 20001 to 20004 with SOLUTION.Type 1, a
        // nonzero DorF and a non-null SYM. Otherwise it always shows.
        if (Show.IsVisible)
        {
            Show.InvalidateSurface();
        }
    }

    private async void Back(object sender, EventArgs e)
    {

        await Navigation.PopAsync();
    }

    // 复用原有绘图方法
    private void ons(object sender, SKPaintSurfaceEventArgs e)
    {
        var canvas = e.Surface.Canvas;
        canvas.Clear(SKColors.White);

        // Branches on N_ele the same way the visibility test does.
        if (Class1.N_ele == 0)
        {
            DrawBitmapImage(canvas, e.Info);
        }
        else
        {
            DrawVectorGraphics(canvas, e.Info);
        }
    }

    private void DrawBitmapImage(SKCanvas canvas, SKImageInfo info)
    {
        if (Class1.SOLUTION.SYM == null) return;

        // SYM is passed through DCMP and the result is Base64-decoded into image bytes.
        byte[] imageBytes = Convert.FromBase64String(Class1.DCMP(Class1.SOLUTION.SYM));
        using var bitmap = SKBitmap.Decode(imageBytes);
        // The smaller ratio fits the whole bitmap, centred. For example, an 800x400 canvas and a
        // 200x200 bitmap give scale 2, drawn 400x400 from x 200 to 600.
        float scale = Math.Min(
            (float)info.Width / bitmap.Width,
            (float)info.Height / bitmap.Height);

        canvas.DrawBitmap(
            bitmap,
            new SKRect(
                (info.Width - bitmap.Width * scale) / 2,
                (info.Height - bitmap.Height * scale) / 2,
                (info.Width + bitmap.Width * scale) / 2,
                (info.Height + bitmap.Height * scale) / 2)
        );
    }
    private void DrawVectorGraphics(SKCanvas canvas, SKImageInfo info)
    {
        // 400 drawing units span the canvas height, and the width is set in the same units. For
        // example, 1000x500 pixels gives scale 1.25 and S_W 800.
        float scale = info.Height / 400f;
        canvas.Scale(scale);
        P.S_H = 400;
        P.S_W = 400f * info.Width / info.Height;

        P.plot_area(canvas);
        P.Plot_BG(canvas, 1, 1, 1, 1);
    }




}
