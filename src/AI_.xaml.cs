/*
 * Page with two buttons that share state through static Class1 fields. One calls Class1.Get_Qa,
 * sorts each Q_LLM entry by its label before "@@@" into one of eleven chapter lists in Q_C_LLM,
 * then opens Chapter_LLM. The other may ask for a tutor, stores its index, then opens LLM_Free.
 */
namespace RENNEREL;

public partial class AI_ : ContentPage
{
	public AI_()
	{
		InitializeComponent();
	}

    private async void OnLLM_IN(object sender, EventArgs e)
    {
		Class1.Get_Qa();
        // Every list is replaced on each tap, so pressing again does not add entries twice.
        for (int i = 0; i < Class1.Q_C_LLM.Length; i++)
        {
            Class1.Q_C_LLM[i] = new List<string>();
        }
        for (int i = 0; i < Class1.Q_LLM.Length; i++)
        {
            // Only the first two pieces are used: "力法@@@abc" puts "abc" in list 4, and a label
            // matching no branch is dropped.
            string[] temp = Class1.Q_LLM[i].Split("@@@");
            if (temp[0] == "绪论")
            {
                Class1.Q_C_LLM[0].Add(temp[1]);
            }
            else if (temp[0] == "几何组成分析")
            {
                Class1.Q_C_LLM[1].Add(temp[1]);
            }
            else if (temp[0] == "静定结构内力分析")
            {
                Class1.Q_C_LLM[2].Add(temp[1]);
            }
            else if (temp[0] == "静定结构位移计算")
            {
                Class1.Q_C_LLM[3].Add(temp[1]);
            }
            else if (temp[0] == "力法")
            {
                Class1.Q_C_LLM[4].Add(temp[1]);
            }
            else if (temp[0] == "位移法")
            {
                Class1.Q_C_LLM[5].Add(temp[1]);
            }
            else if (temp[0] == "力矩分配法")
            {
                Class1.Q_C_LLM[6].Add(temp[1]);
            }
            else if (temp[0] == "影响线")
            {
                Class1.Q_C_LLM[7].Add(temp[1]);
            }
            else if (temp[0] == "矩阵位移法")
            {
                Class1.Q_C_LLM[8].Add(temp[1]);
            }
            else if (temp[0] == "动力分析")
            {
                Class1.Q_C_LLM[9].Add(temp[1]);
            }
            else if (temp[0] == "稳定分析")
            {
                Class1.Q_C_LLM[10].Add(temp[1]);
            }
        }
        await Navigation.PushAsync(new Chapter_LLM());
    }

    private async void OnLLM_USER(object sender, EventArgs e)
    {
        // For this fixed number the picker is skipped and the earlier _selectedCourseIndex is
        // kept.
        if (Class1.tel != "13900000000")
        {
            var cs = await DisplayActionSheet("请选择专业导师", null, null, Class1._courseNames);
            // Array.IndexOf gives -1 for a result not found in _courseNames.
            Class1._selectedCourseIndex = Array.IndexOf(Class1._courseNames, cs);
        }
        await Navigation.PushAsync(new LLM_Free());
    }
}
