/*
 * Holds a mutable set of display flags and integer settings, plus a table of SkiaSharp colors in
 * static fields. Both constructors of the flag class assign every field. A new instance therefore
 * starts with every flag false and every integer zero, except the four flags passed to the
 * parameterized constructor. The color fields are public and not readonly, so assigning one
 * changes the color every later reader gets.
 */
using SkiaSharp;

namespace RENNEREL;

public class NQM_SHOW_CONTROL
{
    public int Mode;
    public int NOT_M_add;
    public Boolean Node_Label, Node_code, ELE_code, Load, Mass, Dimm, AI, AI_V, Big_EI_show, Clr, SMBL, DODG;
    public int Show_or_Not;
    public Boolean Sup_show;
    public Boolean Lock_SC;
    public int M_Value_dim;
    // Constructor that takes 4 bool parameters
    public NQM_SHOW_CONTROL(bool load, bool ai, bool dimm, bool nodeLabel)
    {
        // Only the four arguments vary. Every other field gets the same false or zero value as in
        // the parameterless constructor, so the two constructors differ just in Load, AI, Dimm and
        // Node_Label.
        Mode = 0;
        Load = load;
        AI = ai;
        Dimm = dimm;
        Node_Label = nodeLabel;
        Big_EI_show = false;
        Clr = false;
        SMBL = false;
        AI_V = false;
        DODG = false;
        Show_or_Not = 0;
        Sup_show = false;
        Lock_SC = false;
        M_Value_dim = 0;

        NOT_M_add = 0;
        Mass = false;

        Node_code = false;
        ELE_code = false;
    }

    // Parameterless constructor
    public NQM_SHOW_CONTROL()
    {
        // Every field ends up false or zero, which are the values the runtime already gives
        // unassigned fields.
        Mode = 0;

        NOT_M_add = 0;
        Node_Label = false;
        Node_code = false;
        ELE_code = false;
        Load = false;
        Mass = false;
        Dimm = false;
        AI = false;
        AI_V = false;
        Big_EI_show = false;
        Clr = false;
        SMBL = false;
        DODG = false;
        Show_or_Not = 0;
        Sup_show = false;
        Lock_SC = false;
        M_Value_dim = 0;
    }
}
public static class SKC
{
    /// <summary>
    /// The fourth SKColor argument is alpha out of 255, so these two colors draw about 84% opaque
    /// (215/255).
    /// </summary>
    public static SKColor C_ele_0 = new SKColor(255, 215, 16,215);
    public static SKColor C_ele_1 = new SKColor(239, 199, 00,215);
    public static SKColor C_RES = SKColors.Blue;
    public static SKColor C_DIM = SKColors.Green;
    public static SKColor C_SUP = SKColors.Black;
    public static SKColor C_HIN = SKColors.Black;
    public static SKColor C_M_fix = SKColors.Blue;
    /// <summary>
    /// Alpha 125 makes this color roughly half transparent (125/255 is about 49%), so whatever is
    /// drawn beneath it stays visible.
    /// </summary>
    public static SKColor C_M_nod = new SKColor(138,43,226,125);
    public static SKColor C_F_nod = SKColors.Blue;
    public static SKColor C_M_E = SKColors.DeepPink;
    public static SKColor C_q_E = SKColors.OrangeRed;
    public static SKColor C_TT_e = SKColors.Red;
    public static SKColor C_F_e = SKColors.MediumVioletRed;
    public static SKColor C_NQM_M1 = new SKColor(255, 182, 193, 150);
    public static SKColor C_NQM_M2 = SKColors.Pink;
    public static SKColor C_NQM_M3 = SKColors.Green;
    public static SKColor C_NQM_M4 = SKColors.Blue;
    public static SKColor C_NQM_M5 = SKColors.DeepPink;
    public static SKColor C_NQM_M6 = SKColors.CornflowerBlue;
    public static SKColor C_TXT_M = SKColors.Blue;
    public static SKColor C_TXT_T = SKColors.DeepPink;
    public static SKColor C_txt_A = SKColors.Red;
    public static SKColor C_txt_EIA = SKColors.Green;
    public static SKColor C_txt_V = SKColors.Red;
    public static SKColor c_txt_L = SKColors.Black;
    public static SKColor C_txt_RED = SKColors.Red;
    public static SKColor C_txt_black = SKColors.Black;
    public static SKColor C_txt_blue = SKColors.Blue;
    public static SKColor C_txt_GREEN = SKColors.Green;
    public static SKColor C_txt_DM = SKColors.DarkRed;
    /// <summary>
    /// Alpha 60 of 255, about 24%, leaves this dark red as a faint tint over what lies under it.
    /// </summary>
    public static SKColor c_FF_DM = new SKColor(139,00,00,60);
    public static SKColor C_NQ_LABEL = new SKColor(00,00,255,100);
    public static SKColor C_DEF = SKColors.Red;
    public static SKColor C_NO_DEF = SKColors.Black;
    public static SKColor C_Ball = new SKColor(200,100,100,255);
    /// <summary>
    /// Alpha 100, about 39% of 255, keeps this pale yellow translucent.
    /// </summary>
    public static SKColor Hatch_MNQ = new SKColor(255,255,156,100);
}
