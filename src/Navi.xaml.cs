/*
 * Lets the signed-in user open a classroom quiz or a quick question, choosing the path from
 * `Class1.userType`. Students and free users get content straight from `Class1`. Teachers first
 * pick a teaching class with `bindclass`. `LoadClassQuiz` then finds a quiz from that class whose
 * time window is open and stores it in `Class1.data_JB` before the quiz page opens. `MY_cla` and
 * `MY_clatxt` are shared by both handlers and must be filled by `bindclass` before a class is
 * chosen.
 */
using Newtonsoft.Json.Linq;
using System.Web;

namespace RENNEREL;

public partial class Navi : ContentPage
{
	/// <summary>
	/// Class ids from the class list, kept index-aligned with `MY_clatxt` so a chosen display name
	/// maps back to its id.
	/// </summary>
	List<string> MY_cla = new List<string>();
	List<string> MY_clatxt = new List<string>();
	/// <summary>
	/// `RefreshData` calls `Class1.INFO_LOGO` on each `OnAppearing` only while this flag is true.
	/// </summary>
	bool go_s = false;
    /// <summary>
    /// Question ids of the quiz being loaded, joined into one request by `LoadClassQuiz`.
    /// </summary>
    List<string> teacher_qu=new List<string>();
    public Navi()
	{
		InitializeComponent();

        // The phone number is the base text, and each user type below adds its school and role in
        // front of it.
        UserNameLable.Text ="："+ Class1.tel;
        if (Class1.userType == "schoolStudent")
        {
            UserNameLable.Text = Class1.userSchool + "学生" + UserNameLable.Text;
        }
        else if (Class1.userType == "schoolTeacher")
        {
            UserNameLable.Text = Class1.userSchool + "主讲教师" + UserNameLable.Text;
            LoadQuestion.Text = "课堂小测（学生视角）";
        }
        else if (Class1.userType == "authTeacher")
        {
            UserNameLable.Text = Class1.userSchool + "主讲教师" + UserNameLable.Text;
            LoadQuestion.Text = "课堂小测（学生视角）";
        }
        else 
        {
            UserNameLable.Text = "免费用户" + UserNameLable.Text;
        }
        // Button states are set in the `Loaded` handler, not here, so they are applied once the
        // page's controls are loaded.
        this.Loaded += Navi_Loaded;
    }
    private void Navi_Loaded(object sender, EventArgs e)
    {
        HideButtonsBasedOnConditions();
    }
    /// <summary>
    /// Students see their class in `MyType`. Teachers lose `MyType` and the quick-question button.
    /// Every other type is shown as a free user, with both the quick-question and quiz buttons
    /// disabled.
    /// </summary>
    private void HideButtonsBasedOnConditions()
    {
        //学生
        if (Class1.userType == "schoolStudent")
        MyType.Text = Class1.userClass;
        //老师
        else if (Class1.userType == "authTeacher" || Class1.userType == "schoolTeacher")
        {
            MyType.IsVisible = false;
            Quck.IsEnabled = false;
        }
        else
        {
            MyType.Text = "免费用户";
            Quck.IsEnabled = false;
            LoadQuestion.IsEnabled = false;
        }
    }
    /// <summary>
    /// Teachers load a quiz for a chosen class into `Class1.data_JB`, while other users call
    /// `Class1.GetQu`. Either way, success opens the `Test` page.
    /// </summary>
    private async void OnClickedQA(object sender, EventArgs e)//刷课堂小测
    {
        LoadingOverlay.IsVisible = true;
        // The whole page is disabled while requests run so repeated taps cannot start a second
        // load. Every exit path below hides the overlay and re-enables the page.
        this.IsEnabled = false;

        bool success = false;
        if (Class1.userType == "authTeacher" || Class1.userType == "schoolTeacher")
        {
            if (await bindclass())
            {
                string MY_CLS = "";
                // One class is used without asking. Several classes bring up a picker. Zero
                // classes is possible because `bindclass` returns true on an empty list.
                if (MY_cla.Count == 1)
                {
                    MY_CLS = MY_cla[0];
                }
                else if (MY_cla.Count > 1)
                {
                    string action = await DisplayActionSheet("请选择教学班", null,null,MY_clatxt.ToArray());
                    // The sheet has no cancel button, so dismissing it returns a value not in the
                    // list and `idx` is -1. If two classes share a name, `IndexOf` returns the
                    // first one's id.
                    int idx = Array.IndexOf(MY_clatxt.ToArray(), action);
                    if (idx < 0)
                    {
                        LoadingOverlay.IsVisible = false;
                        this.IsEnabled = true;
                        return;
                    }
                    MY_CLS = MY_cla[idx];
                }
                else
                {
                    await DisplayAlert("提示", "未发现有效教学班", "确定");
                    LoadingOverlay.IsVisible = false;
                    this.IsEnabled = true;
                    return;
                }
                if (await LoadClassQuiz(MY_CLS))
                {
                    success = true;
                }
                else
                {
                    await DisplayAlert("提示", "未发现有效小测", "确定");
                    LoadingOverlay.IsVisible = false;
                    this.IsEnabled = true;
                    return;
                }
            }
            else
            {
                await DisplayAlert("提示", "未发现有效教学班", "确定");
                LoadingOverlay.IsVisible = false;
                this.IsEnabled = true;
                return;
            }
                
        } 
        else { success = await Class1.GetQu(); }
        LoadingOverlay.IsVisible = false;
        this.IsEnabled = true;
        if (success)
        {
            // 重置答题状态
            Class1._userAnswerTexts = null;
            Class1._correctAnswerTexts = null;
            Class1.User_A = null;
            Class1.Sys_A = null;
            
            await Navigation.PushAsync(new Test());
        }
        else { await DisplayAlert("提示", "未发现课堂小测", "确定"); }

    }
    private async void OnClickedMo(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new OpenModel());
    }
    private void OnClickedhere(object sender, EventArgs e)
    {
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        RefreshData();
    }
    private void RefreshData()
    {
        if (go_s == true)
            Class1.INFO_LOGO(true);
    }
    private async void OnClickedLLM(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new AI_());
    }
    /// <summary>
    /// Teachers first load an open quiz for a chosen class, the same way `OnClickedQA` does. If
    /// that fails, the handler stops. Then `Class1.GetQuck` fetches the quick question for every
    /// user type, and a non-blank answer is submitted.
    /// </summary>
    private async void QuckAQ(object sender, EventArgs e)
    {
        LoadingOverlay.IsVisible = true;
        this.IsEnabled = false;
        if (Class1.userType == "authTeacher" || Class1.userType == "schoolTeacher")
        {
            if (await bindclass())
            {
                string MY_CLS = "";
                if (MY_cla.Count == 1)
                {
                    MY_CLS = MY_cla[0];
                }
                else if (MY_cla.Count > 1)
                {
                    string action = await DisplayActionSheet("请选择教学班", null, null, MY_clatxt.ToArray());
                    int idx = Array.IndexOf(MY_clatxt.ToArray(), action);
                    if (idx < 0)
                    {
                        LoadingOverlay.IsVisible = false;
                        this.IsEnabled = true;
                        return;
                    }
                    MY_CLS = MY_cla[idx];
                }
                else
                {
                    await DisplayAlert("提示", "未发现有效教学班", "确定");
                    LoadingOverlay.IsVisible = false;
                    this.IsEnabled = true;
                    return;
                }
                if (!await LoadClassQuiz(MY_CLS))
                {
                    await DisplayAlert("提示", "学生视角切换失败", "确定");
                    LoadingOverlay.IsVisible = false;
                    this.IsEnabled = true;
                    return;
                }
            }
            else
            {
                await DisplayAlert("提示", "未发现有效教学班", "确定");
                LoadingOverlay.IsVisible = false;
                this.IsEnabled = true;
                return;
            }
        }
        bool success = await Class1.GetQuck();
        LoadingOverlay.IsVisible = false;
        this.IsEnabled = true;
        // Reset whether or not the fetch succeeded.
        Class1.Num_pr = 0;
        if (success)
        {
            // The prompt limits input to 200 characters. Cancel or a blank answer submits nothing.
            string answer = await DisplayPromptAsync("快速问答", "请输入你的答案:","确定", "取消", null, 200);
            if (!string.IsNullOrWhiteSpace(answer))
            {
                try
                {
                    LoadingOverlay.IsVisible = true;
                    this.IsEnabled = false;
                    // The submit runs on a thread-pool thread so the UI can show the overlay. The
                    // `finally` block re-enables the page even if the submit throws.
                    await Task.Run(() => {Class1.SUBMIT_to(50, answer,answer);});
                }
                finally
                { 
                    LoadingOverlay.IsVisible = false;
                    this.IsEnabled = true;
                }
                    
            }
        }
        else { await DisplayAlert("提示", "未发现快问快答", "确定"); }
    }
    //刷教师设置的小测bindclass  LoadClassQuiz;
    private async Task<bool> bindclass() {
        // Both lists are cleared first so the results of a previous call never mix with this one.
        MY_cla.Clear();
        MY_clatxt.Clear();
        // Asks for page 1 with up to 500 rows of the teacher's classes.
        string str = await Class1.PostAsync(Class1.joinUserInfo("page=1&rows=500&file=0&name=" + HttpUtility.UrlEncode("")), "https://school.example/api/teacher/practice/class/list");
        // Only a body starting with `{` is parsed as JSON. Anything else counts as failure.
        if (str.IndexOf('{') == 0)
        {
            JObject data = JObject.Parse(str);
            if (data["code"]?.ToString() == "1")
            {
                for (int i = 0; i <= data["payLoad"]["data"].Count()-1; i++)
                { MY_clatxt.Add(data["payLoad"]["data"][i]["name"].ToString());MY_cla.Add(data["payLoad"]["data"][i]["numberId"].ToString()); }
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Searches the last seven days of the class's jobs, up to 500 per page. It takes the first job
    /// whose title marks it as a quiz and whose time window contains now. It stores that job as a
    /// single `QuizWork` in `Class1.data_JB` and returns true. If no job qualifies, it returns
    /// false.
    /// </summary>
    private async Task<bool> LoadClassQuiz(string CLS) {
        teacher_qu.Clear();
        // `data_JB` is emptied on every call, so after a success it holds only the quiz found
        // here.
        Class1.data_JB.Clear();
        string str = await Class1.PostAsync(Class1.joinUserInfo("theClass="+ CLS + "&filed=true&beginTime=" + Class1.ConvertDateTimeInt(System.DateTime.Now.AddDays(-7)) + "&endTime=" + Class1.ConvertDateTimeInt(System.DateTime.Now)+ "&page="+0+"&pageSize="+500), "https://school.example/api/teacher/practice/work/list");
        if (str.IndexOf('{') == 0)
        {
            JObject json = JObject.Parse(str);
            if (json["code"]?.ToString() == "1") //获取数据成功
            {
                int cct = (int)json["payLoad"]["total"];
                for(int i=0;i<cct;i++)
                {
                    string title = json["payLoad"]["jobs"][i]["title"].ToString();
                    //提取标题
                    string[] title_a = title.Split("：");
                    // The title must split on the full-width colon into exactly two parts, and the
                    // first part must equal the quiz marker. Other titles are skipped.
                    if (title_a.Length == 2)
                    {
                        if (title_a[0] == "小测")
                        {
                            //提取结束时间
                            string[] title_b = title_a[1].Split("N里N面N是N名N字N");
                            if (title_b.Length == 2)
                            {
                                //判断时间
                                string[] Tii = title_b[0].Split("-");
                                if (Tii.Length==2)
                                {
                                    // The times are read in the device's current culture. A time
                                    // that does not parse skips the job.
                                    if (System.DateTime.TryParse(Tii[0], out System.DateTime dtStart) && System.DateTime.TryParse(Tii[1], out System.DateTime dtEnd)
                                        && System.DateTime.Now > dtStart && System.DateTime.Now < dtEnd)
                                    {
                                        //获取题目
                                        int questionCount= (int)json["payLoad"]["jobs"][i]["questionCount"];
                                        if (questionCount >0)
                                        {
                                            // Only the ids of the qualifying job are kept.
                                            teacher_qu.Clear();
                                            for (int ii = 0; ii < questionCount; ii++) 
                                            {
                                                teacher_qu.Add(json["payLoad"]["jobs"][i]["questionIds"][ii].ToString());
                                            }
                                            //无题目名称的老师数据做兼容
                                            string[] Tii2 = title_b[1].Split("SCR");
                                            // Fetches the question bodies for all ids at once,
                                            // joined by commas. The loop below reads questions by
                                            // position, so the server must return at least questionCount
                                            // entries.
                                            string str2= await Class1.PostAsync(Class1.joinUserInfo("numberIds="+ string.Join(",", teacher_qu.ToArray())), "https://school.example/api/guest/practice/question/list");
                                            if (str2.IndexOf('{') == 0)
                                            {
                                                JObject json2 = JObject.Parse(str2);
                                                if (json2["code"]?.ToString() == "1")
                                                {
                                                    JArray questions=(JArray)json2["payLoad"];
                                                    // work is filled field by field. The list fields are
                                                    // created here, so data_JB gets fresh lists for each
                                                    // quiz.
                                                    Class1.QuizWork work = default;
                                                    work.N_prb= questionCount;
                                                    work.Title= title;
                                                    if (Tii2.Length == 1)
                                                    {
                                                        work.Name = "未命名小测";
                                                    }
                                                    else
                                                    {
                                                        work.Name = Tii2[0];
                                                    }
                                                    work.prbID =new List<int>();
                                                    work.content=new List<string>();
                                                    work.IS_DO =new List<bool>();
                                                    work.SCO=new List<double>();
                                                    work.MoDe = "0";
                                                    // `IS_DO` is created empty and not filled here.
                                                    // `SCO` gets a 0.0 score per question. `numberId`
                                                    // must parse as an int, or `int.Parse` throws.
                                                    for (int ht = 0; ht < questionCount; ht++)
                                                    { 
                                                        work.prbID.Add(int.Parse(questions[ht]["numberId"].ToString()));
                                                        work.content.Add(questions[ht]["content"].ToString());
                                                        work.SCO.Add(0.0);
                                                    }
                                                    Class1.data_JB.Add(work);
                                                    // Returns at the first qualifying job, leaving its
                                                    // ids in `teacher_qu`.
                                                    return true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                            continue;
                    }
                }
            }
        }
        // Reached only when no job qualified, so no ids from a rejected job remain.
        teacher_qu.Clear();
        return false;
    }
    /// <summary>
    /// Calls `Class1.INFO_LOGO` with true, the same call `RefreshData` makes when `go_s` is set.
    /// </summary>
    private void B_tea()
    {
        Class1.INFO_LOGO(true);
    }
}
