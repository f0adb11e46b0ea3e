using Microsoft.Maui.Controls;
using RENNEREL.Phone;
using SkiaSharp;
using Xunit;

namespace RENNEREL.Tests;

public class ModelTests
{
    [Fact]
    public async Task EverySampleDrawsOnTheModelPage()
    {
        var host = Host.Start();
        var log = new StringWriter();
        var stdout = Console.Out;
        Console.SetOut(log);
        try
        {
            await host.CurrentPage.Navigation.PushAsync(new OpenModel());
            await host.Settle();
            await host.Tap("上一个");
            Assert.Contains("提示|已经是第一个模型|确定", host.Dialogs);
            for (int i = 1; i <= 56; i++)
            {
                if (i > 1) await host.Tap("下一个");
                Assert.Contains($"模型展示{i}/56", host.Screen());
                Assert.Equal(i, host.Pngs.Count);
                using var png = SKBitmap.Decode(host.Pngs[^1]);
                // Members are drawn in blue (P.eCr): a model that failed to parse leaves the canvas white.
                Assert.True(png.Pixels.Count(c => c == SKColors.Blue) > 100, $"sample {i}");
                Assert.Equal(i - 1 == 27 ? 11 : 0, Class1.Type_STR);
            }
        }
        finally { Console.SetOut(stdout); }
        Assert.DoesNotContain("绘图错误", log.ToString());
    }

    [Fact]
    public void DrawingHelpersGiveAnglesRootsAndSupportDirections()
    {
        // A point level with (or straight below) the circle centre whose cosine (sine) is not exactly ±1.
        float a = -1, b = -1;
        P.sico_alph_arc(0f, 0.9999998f, ref a);
        P.sico_alph_arc(-0.9999998f, 0f, ref b);
        Assert.Equal((0f, 270f), (a, b));
        // √3 squares to 2.9999999999999996.
        int[] sq = new int[3];
        Assert.True(P.Dec_SQRT(Math.Sqrt(3), ref sq));
        Assert.Equal(new[] { 1, 1, 3 }, sq);
        // A roller on the right edge at the end of an inclined member points along +x.
        Model("0,0,0,0,0,0\n1,2,2,0,0\n0,0\n4,-3\n1,2,1,1\n1,-1,-1,-1\n2,-1,0,0");
        int t = 0, ori = 0; double si = 1, co = 0;
        P.FIND_SUP_attri(2, ref t, ref si, ref co, ref ori);
        Assert.Equal((0.0, 1.0), (si, co));
    }

    [Fact]
    public void ArcLoadsLinksAndSpringSupportsDrawTheirSymbols()
    {
        // An arc load swept clockwise (negative sweep) still gets its arrows.
        using (var bmp = new SKBitmap(200, 200))
        using (var c = new SKCanvas(bmp))
        {
            c.Clear(SKColors.White);
            P.draw_q_R(c, 100, 100, 50, 90, -90, 10, 0);
            Assert.True(bmp.Pixels.Count(p => p == SKColors.Red) > 50);
        }
        // Node 3 (at 200, 200) shares only node 2's y: a vertical link, its hinges above and below the node.
        using (var bmp = Model("0,0,0,0,0,0\n2,4,3,0,0\n0,0\n4,0\n4,0\n8,0\n1,2,1,1\n3,4,1,1\n1,-1,-1,-1\n4,-1,-1,-1\n3,0,2,0"))
            Assert.Contains(Enumerable.Range(206, 6), y => IsRed(bmp.GetPixel(200, y)));
        // A horizontal spring at node 2 (330, 200): its ground is a wall 16 to the right, hatched on its right.
        using (var bmp = Model("0,0,0,0,0,0\n1,2,2,0,0\n0,0\n4,0\n1,2,1,1\n1,-1,-1,-1\n2,-2,0,0,1,0,0"))
        {
            Assert.True(Ink(bmp, 350, 185, 351, 215) > 0);
            Assert.Equal(0, Ink(bmp, 355, 0, 400, 400));
        }
        // A vertical spring at node 2: its ground 16 below the node, hatched below.
        using (var bmp = Model("0,0,0,0,0,0\n1,2,2,0,0\n0,0\n4,0\n1,2,1,1\n1,-1,-1,-1\n2,0,-2,0,0,1,0"))
            Assert.True(Ink(bmp, 318, 218, 325, 223) > 0);
    }

    [Fact]
    public void JointMomentLabelsFollowTheirMember()
    {
        // A moment at a truss node, where no member with EI ≠ 0 meets.
        Model("0,0,0,0,0,0\n2,3,2,1,0\n0,0\n4,0\n2,-3\n1,3,0,1\n2,3,0,1\n1,-1,-1,0\n2,0,-1,0\n3,3,10").Dispose();
        // A moment at the top of a column (node 2 at 200, 70): the label is turned along the column, to its left.
        using (var bmp = Model("0,0,0,0,0,0\n1,2,1,1,0\n0,0\n0,-4\n1,2,1,1\n1,-1,-1,0\n2,3,10"))
            Assert.Equal((true, false), (RedLeftOf(bmp, 183), RedRightOf(bmp, 216)));
        // A moment at a fixed column foot (node 1 at 200, 330): the label sits 32 left of the point 10 below it.
        using (var bmp = Model("0,0,0,0,0,0\n1,2,1,1,0\n0,0\n0,-4\n1,2,1,1\n1,-1,-1,-1\n1,3,10"))
            Assert.True(RedLeftOf(bmp, 180));
    }

    static SKBitmap Model(string text)
    {
        Class1.OPen_txt_file(text);
        var bmp = new SKBitmap(400, 400);
        using var c = new SKCanvas(bmp);
        c.Clear(SKColors.White);
        P.S_W = P.S_H = 400;
        P.plot_area(c);
        P.Plot_BG(c, 1, 1, 1, 1);
        return bmp;
    }

    static bool IsRed(SKColor p) => p.Red > 200 && p.Green < 100 && p.Blue < 100;
    static bool RedLeftOf(SKBitmap bmp, int x) => Enumerable.Range(0, x).Any(i => Enumerable.Range(0, 400).Any(y => IsRed(bmp.GetPixel(i, y))));
    static bool RedRightOf(SKBitmap bmp, int x) => Enumerable.Range(x, 400 - x).Any(i => Enumerable.Range(0, 400).Any(y => IsRed(bmp.GetPixel(i, y))));

    [Fact]
    public void SymbolicTokensGiveCoefficientSymbolAndPowerOfLength()
    {
        Class1.OPen_txt_file("0,0,10,0,0,0\n1,2,2,1,2\n0,0\n2*l,0\n1,2,1,-1\n1,-1,-1,0\n2,0,-1,0\n2,3,q*l*l\n1,0,1*q/l\n1,4,-.5*q*l,0.75\n4");
        Assert.Equal(2f, Class1.P_XY[2].X);
        Assert.Equal(2, Class1.Ele[1].L);
        Assert.Equal(new[] { "", "l", "", "", "q" }, Class1.PARA_CHAR);
        Assert.Equal("ql^2", Label(Class1.Pnod[1].P, Class1.Pnod[1].about_L));
        Assert.Equal("q/l", Label(Class1.Pele[1].q, Class1.Pele[1].about_L));
        Assert.Equal((-0.5, 1, 0.75), (Class1.Pele[2].q, Class1.Pele[2].about_L, Class1.Pele[2].L1));

        Class1.OPen_txt_file("0,0,10,0,0,1\n1,2,1,0,1\n0,0\n8,0\n1,2,1,-1\n1,-1,-1,-1\n1,0,4");
        Assert.Equal(new[] { "", "", "", "", "" }, Class1.PARA_CHAR);
        Assert.Equal("4", Label(Class1.Pele[1].q, Class1.Pele[1].about_L));
    }

    static string Label(double v, int lo)
    {
        string s = "";
        P.Plot_load_char(v, ref s, ref lo);
        return s;
    }

    [Fact]
    public void TieLinesShareDisplacementNumbers()
    {
        // Nodes 2 and 3 share x and y (a hinge), node 1 is tied forward to node 4, node 5 is fixed.
        Class1.OPen_txt_file("0,0,0,0,0,0\n3,5,3,0,0\n0,0\n1,0\n1,0\n0,0\n1,1\n4,2,1,-1\n1,2,1,-1\n3,5,1,-1\n1,4,4,0\n3,2,2,0\n5,-1,-1,-1");
        int[,] c = Class1.CODE_DISP_NOD;
        Assert.Equal((c[1, 2], c[2, 2]), (c[1, 3], c[2, 3]));
        Assert.NotEqual(c[3, 2], c[3, 3]);
        Assert.Equal((c[1, 4], c[2, 4]), (c[1, 1], c[2, 1]));
        Assert.Equal((0, 0, 0), (c[1, 5], c[2, 5], c[3, 5]));
        Assert.Equal(15 - 3 - 4, Enumerable.Range(1, 5).SelectMany(n => new[] { c[1, n], c[2, n], c[3, n] }).Where(v => v > 0).Distinct().Count());
    }

    [Fact]
    public void FiveFieldModelsAndQuestionsWithoutMembersParse()
    {
        Class1.OPen_txt_file("3,4,2,0,0\n0,0\n4,0\n6,0\n6,-3,m\n1,2,EI,-1\n2,3,EI,-1\n3,4,EI,-1\n1,-1,-1,0\n2,0,-2,0,0,0.28125,0");
        Assert.Equal((3, 4, 2, true, 0), (Class1.N_ele, Class1.N_nod, Class1.N_s, Class1.IS_DYN, Class1.Type_STR));
        Assert.Equal((2, 0, -2, 0), (Class1.Sn[0, 2], Class1.Sn[1, 2], Class1.Sn[2, 2], Class1.Sn[3, 2]));
        Assert.Equal(new SKPoint(6, -3), Class1.P_XY[4]);

        Class1.OPen_txt_file("0,0,20002,0,0,0\n0,0,0,0,0\n判断题\n正确@错误@0");
        Assert.Equal((0, 0, 20002, false), (Class1.N_ele, Class1.N_nod, Class1.Method_Solution, Class1.IS_DYN));
    }

    [Fact]
    public void ArchIsTheParabolaThroughItsSpringingsAndCrown()
    {
        Class1.OPen_txt_file("11,4,4,0,0,1\n0,2\n0,0\n16,0\n8,-4\n1,2,10,0,1\n2,5,40,0.5\n5,2,-2\n1,1");
        Assert.Equal((3, 2, 2, 0, 2), (Class1.N_nod, Class1.N_ele, Class1.N_s, Class1.N_P_nod, Class1.N_P_ele));
        Assert.Equal((1, 3, 3, 2), (Class1.Ele[1].II, Class1.Ele[1].JJ, Class1.Ele[2].II, Class1.Ele[2].JJ));
        Assert.Equal((5, 40, 0.5), (Class1.Pele[2].Typ, Class1.Pele[2].q, Class1.Pele[2].L1));
        Assert.Equal(0, Class1.ARC_type);
        foreach (var p in Class1.P_XY.Skip(1))
            Assert.Equal(p.Y, Class1.ARC_abc[1] * p.X * p.X + Class1.ARC_abc[2] * p.X + Class1.ARC_abc[3], 6);
    }

    static SKBitmap DrawLabel(string a, int wrt = 0)
    {
        var bmp = new SKBitmap(200, 100);
        using var canvas = new SKCanvas(bmp);
        using var paint = new SKPaint { Color = SKColors.Black };
        canvas.Clear(SKColors.White);
        P.Draw_st(canvas, paint, 12, 0, 1, a, new SKPoint(100, 60), wrt);
        return bmp;
    }

    static int Ink(SKBitmap b, int x0, int y0, int x1, int y1) =>
        Enumerable.Range(x0, x1 - x0).Sum(x => Enumerable.Range(y0, y1 - y0).Count(y => b.GetPixel(x, y) != SKColors.White));

    [Fact]
    public void RootBarMarkLineAndFrameAreStrokedInPlace()
    {
        // "√2~FP/2" is what OUTPUT_SQR gives for √2/2·FP; "M$" is M with a bar. Drawn at (100, 60), left-aligned.
        foreach (var a in new[] { "√2~FP/2", "M$" })
        {
            using var b = DrawLabel(a);
            Assert.Equal(0, Ink(b, 0, 0, 98, 100));
            Assert.True(Ink(b, 100, 36, 140, 47) > 0, a);
        }
        // Frame mode 1 outlines the text (dashed); a filled box would add some 100 pixels around an X.
        using var framed = DrawLabel("X", 1);
        using var plain = DrawLabel("X");
        Assert.InRange(Ink(framed, 0, 0, 200, 100) - Ink(plain, 0, 0, 200, 100), 1, 60);
    }

    [Fact]
    public void BracedSymbolTrailingCaretAndUnpairedTokenDraw()
    {
        using var braced = DrawLabel("{#2#X}");
        using var plain = DrawLabel("X");
        Assert.Equal(plain.Pixels, braced.Pixels);
        foreach (var a in new[] { "{#2#}", "l^", "#2Z5" })
        {
            using var b = DrawLabel(a);
            Assert.True(Ink(b, 98, 40, 200, 80) > 0, a);
        }
    }
}
