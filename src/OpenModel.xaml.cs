/*
 * Shows a set of model strings one at a time on a SkiaSharp canvas, lets the user step through
 * them and query Class1.GET_N_df, and switches between built-in models and models fetched from a
 * remote question bank. The constructor fills P.DAT_S and takes Now_Dat from it, and Nu_Mo indexes
 * Now_Dat. Every navigation or source change moves or resets Nu_Mo, updates T_show and invalidates
 * Show, and ons, when painting, hands Now_Dat[Nu_Mo] to Class1 and draws it. Switching to user
 * models first walks a category tree to collect category ids. It then posts one list request per
 * category, keeps strings whose first row passes a field-count test, and adds a button per
 * non-empty category that reloads Now_Dat from that category alone.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace RENNEREL;

public partial class OpenModel : ContentPage
{
    /// <summary>
    /// Zero-based index of the model on display in Now_Dat; labels show Nu_Mo+1, and Last/Next keep
    /// it within 0..Length-1.
    /// </summary>
    int Nu_Mo = 0;
    /// <summary>
    /// True while user models are shown or being loaded, false for built-in ones. MyModel reads it
    /// as a toggle, sets it to true before its first await, and sets it back to false when no model
    /// was accepted.
    /// </summary>
    bool IS_My_Mo = false;
    /// <summary>
    /// Collects accepted model strings during a load; copied into Now_Dat once the load ends.
    /// </summary>
    List<string> Now_Dat_S = new List<string>();
    /// <summary>
    /// The array actually browsed and drawn; replaced as a whole on each source switch and never
    /// edited in place.
    /// </summary>
    string[] Now_Dat;
    /// <summary>
    /// MY_cat holds category ids and MY_cattxt their display names, filled together by
    /// Get_ChildNodes so one index refers to one category in both.
    /// </summary>
    List<string> MY_cat = new List<string>(), MY_cattxt = new List<string>();
    /// <summary>
    /// Accepted-model count per category, appended in MY_cat order by MyModel; a category with zero
    /// gets no button.
    /// </summary>
    List<int> MY_catNum = new List<int>();
    /// <summary>
    /// Latch for Get_ChildNodes: false until the user-built-model node is met, then true for the
    /// rest of the walk; GetCat resets it before each walk.
    /// </summary>
    bool IS_ent = false;

    /// <summary>
    /// Refills entries 0 to 55 of P.DAT_S with built-in model strings each time the page is built,
    /// then takes Now_Dat from P.DAT_S so browsing starts on the built-in set at index 0.
    /// </summary>
    public OpenModel()
    {
        InitializeComponent();

        // Each string is one model: rows separated by \n, fields by commas. Some fields are
        // symbolic terms such as L, a, l, q, EI or FP instead of numbers, and a few contain spaces
        // ("L, 0"). First rows have six fields in entries 0 to 49 and five in entries 50 to 55;
        // the filter in MyModel tests exactly these counts.
        P.DAT_S[0] = "0,0,0,0,0,0\n13,10,4,0,0\n0,0\n" +
            "L,0\n2*L,0\n3*L,0\n4*L, 0\nL,-1*L\n2*L,-1*L\n3*L,-1*L\n0,-2*L\n4*L,-2*L\n" +
            "1,2,0,1\n2,3,0,1\n3,4,0,1\n4,5,0,1\n2,6,0,1\n3,7,0,1\n4,8,0,1\n6,10,0,1\n7,10,0,1\n8,10,0,1\n6,9,0,1\n7,9,0,1\n8,9,0,1\n" +
            "1,-1,-1,0\n5,0,-1,0\n9,-1,-1,0\n10,-1,-1,0";
        P.DAT_S[1] = "0,0,0,0,0,1\n8,9,4,0,0\n0,0\n0,-1.5\n1.5,-1.5\n1.5,0\n1.5,-2\n3,-2\n3,0\n4.5,-2\n4.5,0\n" +
            "1,2,1,-1\n2,3,0,1\n3,4,1,-1\n3,5,1,-1\n5,6,0,1\n6,7,1,-1\n6,8,0,1\n8,9,1,-1\n" +
            "1,-1,-1,-1\n4,0,-1,0\n7,-1,-1,0\n9,-1,-1,-1";
        P.DAT_S[2] = "0,0,0,0,0,1\n13,8,2,0,0\n0,1\n" +
            "1,0\n1,1\n2,0\n2,1\n3,1\n1,2\n2,2\n" +
            "1,2,0,1\n1,3,0,1\n1,7,0,1\n2,3,0,1\n2,4,0,1\n3,5,0,1\n4,5,0,1\n4,6,0,1\n5,6,0,1\n3,8,0,1\n5,7,0,1\n7,8,0,1\n6,8,0,1\n" +
            "1,-1,-1,0\n6,0,-1,0";
        P.DAT_S[3] = "0,0,0,0,0,1\n13,8,2,0,0\n0,0\n" +
            "1,0\n2,0\n3,0\n0.5,-0.5\n2.5,-0.5\n1,-1\n2,-1\n" +
            "1,2,0,1\n2,3,0,1\n3,4,0,1\n1,5,0,1\n5,2,0,1\n2,7,0,1\n7,3,0,1\n8,3,0,1\n3,6,0,1\n5,7,0,1\n7,8,0,1\n8,6,0,1\n6,4,0,1\n" +
            "1,-1,-1,0\n4,-1,-1,0";
        P.DAT_S[4] = "0,0,0,0,0,1\n13,8,0,0,0\n0,0\n" +
            "1,0\n2,0\n3,0\n2,1\n1,2\n0,3\n3,3\n" +
            "1,2,0,1\n2,3,0,1\n3,4,0,1\n4,5,0,1\n1,5,0,1\n2,6,0,1\n3,5,0,1\n5,6,0,1\n6,7,0,1\n6,8,0,1\n7,8,0,1\n1,7,0,1\n4,8,0,1";
        P.DAT_S[5] = "0,0,0,0,0,1\n3,5,3,0,0\n0,0\n" +
            "L, 0\nL, 0\n0,L\nL, L\n" +
            "1,2,1,1\n1,4,1,1\n3,5,1,1\n" +
            "4,-1,-1,-1\n5,-1,-1,-1\n" +
            "3,2,2,0";
        P.DAT_S[6] = "0,0,0,0,0,1\n3,4,3,0,0\n0,0\n" +
            "5,0\n10,0\n5,5\n" +
            "1,2,1,-1\n2,3,1,-1\n2,4,1,-1\n" +
            "1,-1,-1,-1\n3,-1,-1,-1\n4,-1,-1,-1 ";
        P.DAT_S[7] = "0,0,0,0,0,1\n5,9,6,0,0\n0,1\n" +
            "0,0\n1,0\n1,0\n1,0\n1,1\n2,0\n2,0\n2,1\n" +
            "1,2,1,1\n2,3,1,1\n5,7,1,1\n4,6,1,1\n8,9,1,1\n" +
            "1,-1,-1,0\n5,4,4,0\n3,4,4,0\n6,0,-1,0\n8,7,7,0\n9,-1,-1,-1";
        P.DAT_S[8] = "0,0,0,0,0,1\n8,6,3,0,0\n0,0\n" +
            "L, 0\n2*L,0\n0.5*L, 0.5*L\n1.5*L, 0.5*L\nL, L\n" +
            "1,2,0,1\n2,3,0,1\n1,4,0,1\n2,4,0,1\n5,2,0,1\n5,3,0,1\n4,6,0,1\n5,6,0,1\n" +
            "1,-1,-1,0\n3,0,-1,0\n6,0,-1,0";
        P.DAT_S[9] = "0,0,0,0,0,1\n2,3,3,0,0\n0,0\n" +
            "L, 0\n2*L,0\n" +
            "1,2,1,1\n2,3,1,1\n" +
            "1,-1,-1,0\n2,0,-1,0\n3,0,-1,0";
        P.DAT_S[10] = "0,0,0,0,0,1\n19,12,2,0,0\n0,0\n" +
            "1,0\n2,0\n3,0\n4,0\n5,0\n6,0\n7,0\n1,-2\n6,-2\n1,2\n6,2\n" +
            "1,2,0,1\n2,3,1,-1\n3,4,1,-1\n4,5,0,1\n5,6,1,-1\n6,7,1,-1\n7,8,0,1\n1,9,0,1\n2,9,0,1\n9,5,0,1\n1,11,0,1\n2,11,0,1\n3,11,0,1\n10,8,0,1\n10,7,0,1\n7,12,0,1\n8,12,0,1\n6,12,0,1\n4,10,0,1\n" +
            "11,-1,-1,0\n12,-1,-1,0";
        P.DAT_S[11] = "0,0,0,0,0,1\n12,14,6,0,0\n0,0\n" +
            "1.5,1\n2,1.5\n1.25,1.25\n-0.25,2\n1.5,2\n6,0\n4.5,1\n4,1.5\n4.75,1.25\n4.5,2\n6.25,2\n0,0\n6,0\n" +
            "1,2,1,-1\n2,3,1,-1\n4,5,0,1\n13,4,1,-1\n4,6,1,-1\n2,8,0,1\n3,9,0,1\n7,8,1,-1\n8,9,1,-1\n14,10,1,-1\n10,11,1,-1\n10,12,0,1\n" +
            "5,-1,-1,0\n6,-1,-1,0\n11,-1,-1,0\n12,-1,-1,0\n1,13,13,0\n7,14,14,0";
        P.DAT_S[12] = "0,0,10,0,0,1\n1,2,1,1,1\n0,0\n8,0\n1,2,1,-1\n1,-1,-1,-1\n2,3,20\n1,2,5,0.5,0.5\n4";
        P.DAT_S[13] = "0,0,10,0,0,0\n1,2,2,1,2\n0,0\nl,0\n1,2,1,-1\n1,-1,-1,0\n2,0,-1,0\n2,3,q*l*l\n1,2,q,0,0.5\n1,4,q*l,0.75\n4";
        P.DAT_S[14] = "0,0,10,0,0,1\n2,3,2,1,2\n0,0\n6,0\n8,0\n1,2,1,-1\n2,3,1,-1\n1,-1,-1,0\n2,0,-1,0\n1,3,-8\n1,2,2,0.5,0.5\n2,0,2\n4";
        P.DAT_S[15] = "0,0,10,0,0,1\n4,7,5,0,2\n0,0\n8,0\n8,0\n16,0\n16,0\n20,0\n28,0\n1,2,1,-1\n3,4,1,-1\n5,6,1,-1\n6,7,1,-1\n1,-1,-1,-1\n3,2,2,0\n5,4,4,0\n6,0,-1,0\n7,0,-1,0\n2,4,10,0.5\n4,0,2\n4";
        P.DAT_S[16] = "0,0,10,0,0,1\n4,7,5,0,2\n0,0\n3,0\n3,0\n6,0\n10,0\n10,0\n14,0\n1,2,1,-1\n3,4,1,-1\n4,5,1,-1\n6,7,1,-1\n1,-1,-1,-1\n3,2,0,2\n4,0,-1,0\n6,5,5,0\n7,0,-1,0\n3,0,12\n4,7,-40,0.5\n4";
        P.DAT_S[17] = "0,0,10,0,0,1\n4,6,4,0,2\n0,0\n4,0\n7,0\n7,0\n10,0\n12,0\n1,2,1,-1\n2,3,1,-1\n4,5,1,-1\n5,6,1,-1\n1,-1,0,-1\n2,0,-1,0\n4,3,3,0\n5,0,-1,0\n2,0,8\n4,0,8\n4";
        P.DAT_S[18] = "0,0,10,0,0,0\n4,5,1,3,0\n0,0\n" +
            "1*a,-1*a\n2*a,-1*a\n0,-2*a\n1*a,-2*a\n" +
            "2,3,1,-1\n4,5,1,-1\n1,4,1,-1\n2,5,1,-1\n" +
            "1,-1,-1,-1\n3,2,1*F\n4,3,-2*F*a\n5,1,-1*F\n8";
        P.DAT_S[19] = "0,0,10,0,0,1\n5,6,1,0,2\n4,0\n" +
            "0,-4\n4,-4\n8,-4\n4,-8\n8,-8\n" +
            "2,3,1,-1\n5,6,1,-1\n1,3,1,-1\n3,5,1,-1\n4,6,1,-1\n" +
            "1,-1,-1,-1\n1,0,4\n5,0,2\n3";
        P.DAT_S[20] = "0,0,10,0,0,0\n4,5,2,1,2\n2*l,0\n" +
            "1*l,-1*l\n2*l,-1*l\n0,-2*l\n1*l,-2*l\n" +
            "2,3,1,-1\n4,5,1,-1\n1,3,1,-1\n2,5,1,-1\n" +
            "1,0,-1,0\n4,-1,-1,0\n1,1,-.5*q*l\n2,0,1*q\n1,0,1*q\n4";
        P.DAT_S[21] = "0,0,10,0,0,1\n3,4,2,0,3\n0,0\n" +
            "8,0\n0,-4\n8,-4\n" +
            "3,4,1,-1\n1,3,1,-1\n2,4,1,-1\n" +
            "1,-1,-1,0\n2,0,-1,0\n3,0,-2\n1,0,8\n2,4,6,.5\n8";
        P.DAT_S[22] = "0,0,10,0,0,0\n4,6,3,1,1\n0,0\n" +
            "1*l,0\n0,-1*l\n1*l,-1*l\n0.5*l,-1*l\n0.5*l,-1*l\n" +
            "3,5,1,-1\n1,3,1,-1\n2,4,1,-1\n6,4,1,-1\n" +
            "1,-1,-1,0\n2,-1,-1,0\n6,5,5,0\n3,3,-0.25*q*l*l\n4,0,1*q\n3";
        P.DAT_S[23] = "0,0,10,0,0,0\n4,6,3,0,2\n0,0\n" +
            "1*l,-0.5*l\n0,-1*l\n1*l,-1*l\n0.5*l,-1*l\n0.5*l,-1*l\n" +
            "3,5,1,-1\n1,3,1,-1\n2,4,1,-1\n6,4,1,-1\n" +
            "1,-1,-1,0\n2,-1,-1,0\n6,5,5,0\n4,0,1*q\n1,0,1*q\n3";
        P.DAT_S[24] = "0,0,10,0,0,0\n7,10,5,0,3\n0,0\n" +
            "2,0\n2,0\n4,0\n0,2\n0,2\n4,2\n4,2\n0,4\n4,4\n" +
            "1,2,1,-1\n3,4,1,-1\n1,5,1,-1\n4,7,1,-1\n6,9,1,-1\n8,10,1,-1\n9,10,1,-1\n" +
            "3,2,2,0\n6,5,5,0\n8,7,7,0\n9,-1,-1,0\n10,0,-1,0\n1,7,M,1\n4,7,M,1\n7,7,-1*M,0.5\n3";
        P.DAT_S[25] = "0,0,10,0,0,1\n6,9,5,1,2\n2,0\n" +
            "6,0\n10,0\n2,-3\n6,-4\n10,-4\n6,-4\n8,-4\n8,-4\n" +
            "4,7,1,-1\n5,8,1,-1\n" +
            "1,4,1,-1\n2,5,1,-1\n3,6,1,-1\n9,6,1,-1\n" +
            "1,0,-1,0\n2,0,-1,-1\n3,-1,-1,0\n7,5,5,0\n9,8,8,0\n6,3,12\n3,0,2\n2,0,4\n3";
        P.DAT_S[26] = "0,0,10,0,0,0\n7,11,7,0,4\n0,0\n" +
            "1*a,0\n2*a,0\n3*a,0\n0,-1*a\n1*a,-1*a\n2*a,-1*a\n3*a,-1*a\n" +
            "1*a,-1*a\n3*a,-1*a\n1*a,-1*a\n" +
            "5,11,1,-1\n6,7,1,-1\n7,8,1,-1\n1,5,1,-1\n2,9,1,-1\n3,7,1,-1\n4,10,1,-1\n" +
            "1,-1,-1,0\n2,-1,0,0\n3,-1,0,-1\n4,-1,0,0\n9,6,6,0\n10,8,8,0\n11,6,6,0\n" +
            "3,0,q\n2,0,q\n1,0,q\n4,0,q\n3";
        P.DAT_S[27] = "11,4,4,0,0,1\n0,2\n0,0\n16,0\n8,-4\n" +
            "1,2,10,0,1\n2,5,40,0.5\n" +
            "5,2,-2,-2,-4,-5,-6,-7,-8\n6,3,5,10,15,20,25,30\n7,3,10,20,30,40,50,60\n7,4,0.25,0.5,0.75\n1,1";
        P.DAT_S[28] = "0,0,10,0,0,1\n9,6,2,2,0\n0,0\n4,0\n0,4\n4,4\n0,8\n4,8\n1,2,0,1\n3,4,0,1\n5,6,0,1\n1,3,0,1\n2,4,0,1\n3,5,0,1\n4,6,0,1\n1,6,0,1\n5,4,0,1\n5,-1,-1,0\n6,0,-1,0\n2,1,12\n4,1,12\n1";
        P.DAT_S[29] = "0,0,10,0,0,0\n15,9,2,3,0\n0,0\na,0\n2*a,0\n3*a,0\n0,0.5*a\n0,a\na,a\n2*a,a\n3*a,a\n1,2,0,1\n2,3,0,1\n3,4,0,1\n6,7,0,1\n7,8,0,1\n8,9,0,1\n1,5,0,1\n5,6,0,1\n5,2,0,1\n5,7,0,1\n2,8,0,1\n2,9,0,1\n2,7,0,1\n3,8,0,1\n4,9,0,1\n7,0,-1,0\n9,-1,-1,0\n1,2,20\n2,2,20\n3,2,20\n1";
        P.DAT_S[30] = "0,0,10,0,0,0\n13,8,2,4,0\n0,0\n2,0\n4,0\n6,0\n0,2\n2,2\n4,2\n6,2\n1,2,0,1\n2,3,0,1\n3,4,0,1\n5,6,0,1\n6,7,0,1\n7,8,0,1\n1,5,0,1\n2,6,0,1\n3,7,0,1\n4,8,0,1\n1,7,0,1\n2,7,0,1\n2,8,0,1\n8,0,-1,0\n5,-1,-1,0\n1,2,60\n2,2,120\n3,2,120\n4,2,60\n1";
        P.DAT_S[31] = "0,0,0,0,0,0\n13,8,2,2,0\n0,0\n3*a,0\n2*a,a\na,2*a\n0,3*a\na,3*a\n2*a,3*a\n3*a,3*a\n1,2,0,1\n5,6,0,1\n6,7,0,1\n7,8,0,1\n1,5,0,1\n4,6,0,1\n3,7,0,1\n2,8,0,1\n1,4,0,1\n3,8,0,1\n5,4,0,1\n4,3,0,1\n3,2,0,1\n5,-1,-1,0\n8,0,-1,0\n6,2,20\n7,2,20\n7,9";
        P.DAT_S[32] = "0,0,0,0,0,0\n12,8,3,2,0\n0,0\na,0\n2*a,0\n-1*a,a\n0,a\na,a\n2*a,a\n3*a,a\n1,2,0,1\n2,3,0,1\n4,5,0,1\n5,6,0,1\n6,7,0,1\n7,8,0,1\n1,4,0,1\n1,5,0,1\n1,6,0,1\n2,6,0,1\n3,7,0,1\n3,8,0,1\n4,0,-1,0\n6,0,-1,0\n8,-1,-1,0\n5,2,20\n7,2,10\n7,9";
        P.DAT_S[33] = "0,0,0,0,0,0\n9,6,3,1,0\n0,0\n-1*a,a\na,a\n-1*a,2*a\n0,2*a\na,2*a\n1,2,0,EA\n1,3,0,EA\n2,4,0,EA\n2,5,0,EA\n4,5,0,EA\n2,3,0,EA\n3,5,0,EA\n3,6,0,EA\n5,6,0,EA\n1,0,-1,0\n4,0,-1,0\n6,-1,-1,0\n5,2,50\n7,1,4";
        P.DAT_S[34] = "0,0,0,0,0,0\n12,7,2,1,0\n0,0\n2*a,0\n4*a,0\n2*a,2*a\n2*a,3*a\n0,4*a\n4*a,4*a\n6,7,0,EA\n1,2,0,EA\n2,3,0,EA\n1,6,0,EA\n1,4,0,EA\n2,6,0,EA\n2,7,0,EA\n3,4,0,EA\n4,5,0,EA\n5,6,0,EA\n3,7,0,EA\n5,7,0,EA\n6,-1,-1,0\n7,-1,-1,0\n3,1,FP\n7,1";
        P.DAT_S[35] = "0,0,0,0,0,0\n1,2,2,1,0\n0,0\n" +
            "0,-1*l\n" +
            "1,2,EI,-1\n1,-1,-1,0,0,0,0\n2,-1,0,0,0,0,0\n2,2,1*FP";
        P.DAT_S[36] = "0,0,0,0,0,0\n16,17,2,1,0\n0,0\n" +
            "0,-1*l\n0,-.5*l\n0,-.75*l\n0,-.25*l\n0,-.875*l\n0,-.625*l\n0,-.375*l\n0,-.125*l\n0,-.9375*l\n0,-.8125*l\n0,-.6875*l\n0,-.5625*l\n0,-.4375*l\n0,-.3125*l\n0,-.1875*l\n0,-.0625*l\n" +
            "1,17,EI,-1\n3,13,EI,-1\n4,11,EI,-1\n5,15,EI,-1\n6,10,EI,-1\n7,12,EI,-1\n8,14,EI,-1\n9,16,EI,-1\n10,2,EI,-1\n11,6,EI,-1\n12,4,EI,-1\n13,7,EI,-1\n14,3,EI,-1\n15,8,EI,-1\n16,5,EI,-1\n17,9,EI,-1\n" +
            "1,-1,-1,0,0,0,0\n2,-1,0,0,0,0,0\n2,2,1*FP";
        P.DAT_S[37] = "0,0,0,0,0,0\n3,4,2,2,0\n0,0\n" +
            "1*l,0\n0,-1*l\n1*l,-1*l\n" +
            "1,3,EI,-1\n2,4,EI,-1\n1,2,EI,-1\n" +
            "1,-1,-1,0,0,0,0\n2,-1,-1,0,0,0,0\n3,2,1*FP\n4,2,1*FP";
        P.DAT_S[38] = "0,0,0,0,0,0\n5,6,4,0,1\n0,0\n" +
            "L,0\n0,L\nL,L\n0,2*L\nL,2*L\n" +
            "1,3,EI,-1\n2,4,EI,-1\n3,4,2*EI,-1\n3,5,EI,-1\n4,6,EI,-1\n" +
            "1,-1,0,0\n2,0,-1,0\n5,0,-1,0\n6,-1,0,0\n3,0,q";
        P.DAT_S[39] = "0,0,0,0,0,1\n4,6,3,0,1\n0,0\n" +
            "4,0\n4,0\n8,0\n0,5\n8,5\n" +
            "1,2,EI,-1\n3,4,EI,-1\n1,5,EI,-1\n4,6,EI,-1\n" +
            "3,2,2,0\n5,-1,-1,-1\n6,-1,-1,-1\n3,0,-8";
        P.DAT_S[40] = "0,0,0,0,0,1\n2,3,3,0,2\n0,0\n6,0\n12,0\n" +
            "1,2,EI,-1\n2,3,EI,-1\n1,-1,-1,0\n2,0,-1,0\n3,0,-1,0\n1,0,4\n2,4,8,0.5";
        P.DAT_S[41] = "0,0,0,0,0,0\n2,3,2,1,0\n0,0\nL,0\n2*L,0\n" +
            "1,2,2*EI,-1\n2,3,EI,-1\n1,-1,-1,-1\n3,0,-1,0\n2,2,F";
        P.DAT_S[42] = "0,0,0,0,0,0\n2,3,2,1,0\n0,0\nL,0\n1.5*L,0\n" +
            "1,2,EI,-1\n2,3,EI,-1\n1,-1,-1,-1\n2,0,-1,0\n3,2,FP";
        P.DAT_S[43] = "0,0,0,0,0,0\n3,4,2,0,1\n0,0\nL,0\nL,L\n2*L,L\n" +
            "1,2,EI,-1\n2,3,EI,-1\n3,4,EI,-1\n1,-1,0,-1\n4,-1,-1,0\n3,0,q";
        P.DAT_S[44] = "0,0,0,0,0,1\n4,6,5,1,2\n0,0\n" +
            "4,0\n6,0\n6,0\n8,0\n12,0\n" +
            "1,2,EI,-1\n2,3,EI,-1\n4,5,EI,-1\n5,6,EI,-1\n" +
            "1,-1,-1,0\n2,0,-1,0\n4,3,3,0\n5,0,-1,0\n6,0,-1,0\n3,2,10\n1,0,8\n4,0,8";
        P.DAT_S[45] = "0,0,0,0,0,1\n3,4,2,0,1\n0,0\n" +
            "4,0\n6,0\n0,4\n" +
            "1,2,2*EI,-1\n2,3,EI,-1\n1,4,EI,-1\n" +
            "4,-1,-1,-1\n2,0,-1,0\n2,0,10";
        P.DAT_S[46] = "0,0,0,0,0,1\n6,9,5,0,1\n0,0\n" +
            "4,0\n4,0\n6,0\n6,0\n8,0\n" +
            "0,4\n4,4\n8,4\n" +
            "1,2,EI,-1\n3,4,EI,-1\n5,6,EI,-1\n1,7,EI,-1\n2,8,EI,-1\n6,9,EI,-1\n" +
            "7,-1,-1,0\n8,-1,-1,0\n9,-1,-1,0\n3,2,2,0\n5,4,4,0\n6,0,10";
        P.DAT_S[47] = "0,0,0,0,0,0\n27,20,5,3,0\n" +
            "-2*l,1.5*l\n-1*l,1.5*l\n0,1.5*l\n1*l,1.5*l\n2*l,1.5*l\n" +
            "-2*l,.5*l\n-1*l,.5*l\n0,.5*l\n1*l,.5*l\n2*l,.5*l\n" +
            "-2*l,-.5*l\n-1*l,-.5*l\n0,-.5*l\n1*l,-.5*l\n2*l,-.5*l\n" +
            "-2*l,-1.5*l\n-1*l,-1.5*l\n0,-1.5*l\n1*l,-1.5*l\n2*l,-1.5*l\n" +
            "6,7,3*EI,-1\n7,8,3*EI,-1\n8,9,3*EI,-1\n9,10,3*EI,-1\n" +
            "11,12,3*EI,-1\n12,13,3*EI,-1\n13,14,3*EI,-1\n14,15,3*EI,-1\n" +
            "16,17,3*EI,-1\n17,18,3*EI,-1\n18,19,3*EI,-1\n19,20,3*EI,-1\n" +
            "1,6,EI,-1\n2,7,2*EI,-1\n3,8,2*EI,-1\n4,9,2*EI,-1\n5,10,EI,-1\n" +
            "6,11,EI,-1\n7,12,2*EI,-1\n8,13,2*EI,-1\n9,14,2*EI,-1\n10,15,EI,-1\n" +
            "11,16,EI,-1\n12,17,2*EI,-1\n13,18,2*EI,-1\n14,19,2*EI,-1\n15,20,EI,-1\n" +
            "1,-1,-1,-1,0,0,0\n2,-1,-1,-1,0,0,0\n3,-1,-1,-1,0,0,0\n4,-1,-1,-1,0,0,0\n5,-1,-1,-1,0,0,0\n" +
            "16,1,2*FP\n11,1,2*FP\n6,1,2*FP";
        P.DAT_S[48] = "0,0,0,0,0,0\n4,5,4,2,1\n" +
            "-1.75*l,0\n-.75*l,0\n.25*l,0\n1.25*l,0\n1.75*l,0\n" +
            "1,2,EI,-1\n2,3,EI,-1\n3,4,EI,-1\n4,5,EI,-1\n" +
            "1,-1,0,-1,0,0,0\n2,0,-1,0,0,0,0\n3,0,-1,0,0,0,0\n4,0,-1,0,0,0,0\n" +
            "3,3,6*q*l*l\n5,2,3*q*l\n1,0,2*q";
        P.DAT_S[49] = "0,0,0,0,0,0\n7,10,4,0,4\n-1*l,.5*l\n0,.5*l\n1*l,.5*l\n-1*l,-.5*l\n0,-.5*l\n1*l,-.5*l\n0,-.5*l\n0,.5*l\n0,-.5*l\n0,.5*l\n" +
            "4,5,EI,-1\n9,6,EI,-1\n1,4,EI,-1\n8,7,EI,-1\n3,6,EI,-1\n1,2,EI,-1\n10,3,EI,-1\n7,5,5,0,0,0,0\n8,2,2,0,0,0,0\n9,5,5,0,0,0,0\n10,2,2,0,0,0,0\n1,0,1*FP/l\n2,0,1*FP/l\n6,0,-1*FP/l\n7,0,-1*FP/l";
        P.DAT_S[50] = "3,4,2,0,0\n0,0\n4,0\n6,0\n6,-3,m\n1,2,EI,-1\n2,3,EI,-1\n3,4,EI,-1\n1,-1,-1,0\n2,0,-2,0,0,0.28125,0";
        P.DAT_S[51] = "4,5,3,0,0\n0,0\n2,0,1000\n4,0\n6,0,1000\n8,0\n1,2,40000000,-1\n2,3,40000000,-1\n3,4,40000000,-1\n4,5,40000000,-1\n1,-1,-1,0\n3,0,-1,0\n5,0,-1,0";
        P.DAT_S[52] = "4,5,2,0,0\n0,0\n0.5*L,0,m\nL,0\n2*L,0\nL,L\n1,2,EI,-1\n2,3,EI,-1\n3,4,-1,-1,1,1\n3,5,EI,-1\n1,-1,-1,-1\n5,-1,-1,0";
        P.DAT_S[53] = "4,5,2,0,0\n0,6\n0,3,1\n0,0\n3,0,1\n6,0\n1,2,1,-1\n2,3,1,-1\n3,4,1,-1\n4,5,1,-1\n1,-1,-1,0\n5,0,-1,0";
        P.DAT_S[54] = "1,2,1,1,0\n0,0\n1*l,0,m\n1,2,EI,-1\n1,-1,-1,-1\n2,2,1*F";
        P.DAT_S[55] = "12,10,2,4,0\n0,0\n8,0\n0,-4\n8,-4\n0,-8\n8,-8\n0,-12\n8,-12\n0,-16\n8,-16\n" +
            "3,4,-1,-1,1,1\n5,6,-1,-1,1,1\n7,8,-1,-1,1,1\n9,10,-1,-1,1,1\n" +
            "1,3,EI,-1\n2,4,EI,-1\n3,5,EI,-1\n4,6,EI,-1\n5,7,EI,-1\n6,8,EI,-1\n7,9,EI,-1\n8,10,EI,-1\n" +
            "1,-1,-1,-1\n2,-1,-1,-1\n9,1,150\n7,1,150\n5,1,150\n3,1,150";
        Now_Dat = P.DAT_S.ToArray();
        T_show.Text = $"模型展示1/{Now_Dat.Length}";
    }
    /// <summary>
    /// Paint handler: clears to white, scales the canvas, asks Class1 to load Now_Dat[Nu_Mo] and
    /// then draws. It reads only Nu_Mo and Now_Dat, so changes made by the other handlers take
    /// effect on the next repaint.
    /// </summary>
    void ons(object sender, SKPaintSurfaceEventArgs e)
    {   //重新刷新
        var canvas = e.Surface.Canvas;
        canvas.Clear(SKColors.White);
        int w = e.Info.Width;
        int h = e.Info.Height;
        //初始化画布
        float S = 400;
        // The canvas is scaled by h/400 on both axes, so a logical height of 400 fills the view
        // and the width spans 400*w/h units. Example: w=1200, h=800 gives sx=2 and P.S_W=600.
        P.S_H = 400f;
        P.S_W = 400f * w / h;
        float sx = h / S;
        canvas.Scale(sx);
        //画图
        try
        {
            // The index is evaluated inside the try. If Now_Dat is empty (a category with no
            // accepted models) or loading throws, the handler returns and leaves only the white
            // canvas.
            Class1.OPen_txt_file(Now_Dat[Nu_Mo]);
        }
        catch (Exception)
        {
            return;
        }
        // plot_area is outside any try, so its exceptions propagate. Errors from Plot_BG are
        // written to the console, and whatever was drawn before them stays on the frame.
        P.plot_area(canvas);
        try
        {
            P.Plot_BG(canvas, 1, 1, 1, 1);
        }
        catch (Exception ex)
        {
            System.Console.WriteLine($"绘图错误: {ex}");
        }
    }
    /// <summary>
    /// Moves back one model; at index 0 it only shows an alert saying this is already the first
    /// model.
    /// </summary>
    private void Last(object sender, EventArgs e)
    {
        if (Nu_Mo > 0)
        {
            Nu_Mo--;
            T_show.Text=($"模型展示{Nu_Mo+1}/{Now_Dat.Length}");
            Show.InvalidateSurface();
        }
        else
        {
            DisplayAlert("提示", "已经是第一个模型", "确定");
        }
    }

    /// <summary>
    /// Moves forward one model. With an empty Now_Dat the test becomes 0 &lt; -1, which fails, so
    /// only the last-model alert appears.
    /// </summary>
    private void Next(object sender, EventArgs e)
    {
        if (Nu_Mo < Now_Dat.Length - 1)
        {
            Nu_Mo++;
            T_show.Text=($"模型展示{Nu_Mo+1}/{Now_Dat.Length}");
            Show.InvalidateSurface();
        }
        else
        {
            DisplayAlert("提示", "已经是最后一个模型", "确定");
        }
    }

    /// <summary>
    /// Shows GET_N_df(0) as the system's computed degrees of freedom. The three query handlers
    /// differ only in the argument passed and in how the integer is labelled.
    /// </summary>
    private void CalNOF(object sender, EventArgs e)
    {
        int NOD=Class1.GET_N_df(0);
        DisplayAlert("分析结果", $"体系计算自由度={NOD}", "确定");
    }
    /// <summary>
    /// Argument 1; the result is labelled as the number of redundant constraints.
    /// </summary>
    private void CalNOF_D(object sender, EventArgs e)
    {
        int NOD =Class1.GET_N_df(1);
        DisplayAlert("分析结果", $"体系多余约束数={NOD}", "确定");
    }

    private void CalNOF_S(object sender, EventArgs e)
    {
        int NOD =Class1.GET_N_df(2);
        string NODD;
        // Only an exact 0 is reported as geometrically invariant; any other value, negative
        // included, is reported as geometrically variable.
        if (NOD == 0)
        {
            NODD = "体系几何不变";
        }
        else
        {
            NODD= "体系几何可变" ;
        }
        DisplayAlert("分析结果", NODD, "确定");
    }
    /// <summary>
    /// Toggles the source. From built-in models it disables the page behind a loading overlay and
    /// builds the category list with GetCat. It then posts a list request for each category in
    /// MY_cat order and appends each category's accepted count to MY_catNum. From user models it
    /// restores the built-in set and removes the category buttons.
    /// </summary>
    async void MyModel(object sender, EventArgs e)
    {
        if (IS_My_Mo==false)
        {
            IS_My_Mo = true;
            LoadingOverlay.IsVisible = true;
            this.IsEnabled = false;
            
            await GetCat();
            MY_catNum.Clear();
            // Replaced rather than cleared, so models from all categories end up in one array in
            // category order.
            Now_Dat_S = new List<string>();
            for (int j = 0; j <= MY_cat.Count - 1; j++)
            {
                //构造POST参数
                string parameter = $"keywords=&category={MY_cat[j]}";
                int Nu_p = 0;
                // The body is parsed only when its first character is '{' and its code field is
                // "1"; otherwise the category contributes zero models.
                var responseMsg = await Class1.PostAsync(Class1.joinUserInfo(parameter), "https://stm.example/api/guest/practice/question/list");
                if (responseMsg.IndexOf("{") == 0)
                {
                    JObject jo = (JObject)JsonConvert.DeserializeObject(responseMsg);
                    if (jo["code"].ToString() == "1")
                    {
                        JArray jr = (JArray)jo["payLoad"];
                        for (int i = 0; i < jr.Count; i++)
                        {
                            try
                            {
                                // Only the first row of content is tested: split on CRLF or LF,
                                // then on commas. It passes with six fields and a third field of
                                // exactly "0", or with five fields. Among the built-in strings,
                                // entry 0 ("0,0,0,0,0,0") and entry 50 ("3,4,2,0,0") would pass,
                                // while entry 12 ("0,0,10,0,0,1") would not.
                                string[] pr = jr[i]["content"].ToString().Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None)[0].Split(',');
                                if ((pr.Length == 6 && pr[2] == "0") || pr.Length == 5)
                                {
                                    Now_Dat_S.Add(jr[i]["content"].ToString());
                                    Nu_p += 1;
                                }
                            }
                            catch (Exception)
                            {
                                string[] pr = jr[i]["content"].ToString().Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None)[0].Split(',');
                                if ((pr.Length == 6 && pr[2] != "20002" && pr[2] != "20003" && pr[2] != "20001") || (pr.Length == 1 && pr[0] != "20002" && pr[0] != "20003" && pr[0] != "20001"))
                                {
                                    continue;
                                }
                                if (pr.Length == 1)
                                {
                                    if (Convert.ToDouble(pr[0]) > 0)
                                    {
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                else if (pr.Length == 6)
                                {
                                    if (Convert.ToDouble(pr[2]) > 0)
                                    {
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                if (pr.Length == 1)
                                {
                                    if (Convert.ToDouble(pr[0]) > 0)
                                    {
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                else if (pr.Length == 6)
                                {
                                    double Cs=Convert.ToDouble(pr[2]);
                                }
                            }
                        }
                    }
                }
                // Appended after every category, even one with no accepted model, so MY_catNum[j]
                // matches MY_cat[j] when buttons are built.
                MY_catNum.Add(Nu_p);
            }
            LoadingOverlay.IsVisible = false;
            this.IsEnabled = true;
            // When no model was accepted from any category, the array in view is left unchanged,
            // a notice is shown and the button loads again on the next press.
            if (Now_Dat_S.Count == 0)
            {
                IS_My_Mo = false;
                await DisplayAlert("系统提示", "未读取到SMIA存贮于用户自建模型的数据", "确定");
            }
            else
            {
                // Loading succeeded: browsing restarts at the first gathered model, and
                // Model_change is relabelled with the name of the built-in set that the next press
                // returns to.
                Now_Dat=Now_Dat_S.ToArray();
                IS_My_Mo = true;
                Nu_Mo = 0;
                Model_change.Text = "系统模型";
                // Pairs of id and name are kept only for categories with at least one accepted
                // model. StyleId carries the id that CategoryButton_Clicked sends back in its
                // request.
                var Ca = new List<(string, string)>();
                for (int i1 = 0; i1 <= MY_cat.Count - 1; i1++)
                {
                    if (MY_catNum[i1] > 0)
                    {
                        Ca.Add((MY_cat[i1], MY_cattxt[i1]));
                    }
                }
                foreach ((string, string) ii in Ca)
                {
                    var button = new Button
                    {
                        Text = ii.Item2,
                        StyleId = ii.Item1,
                        BackgroundColor = (Color)Application.Current.Resources["Secondary"],
                        TextColor = (Color)Application.Current.Resources["SecondaryDarkText"],
                        CornerRadius = 8,
                        Padding = new Thickness(4, 0),
                        Margin = new Thickness(5),
                        FontSize = 12
                    };
                    button.Clicked += CategoryButton_Clicked;
                    Cat.Children.Add(button);
                }
            }
        }
        else
        {
            // Rereads P.DAT_S and removes every category button, so the buttons are rebuilt on the
            // next user-model load.
            Now_Dat =P.DAT_S.ToArray();
            IS_My_Mo = false;
            Nu_Mo = 0;
            Model_change.Text = "我的模型";
            Cat.Children.Clear();
        }
        // Runs after every branch, including the empty-load case, where Now_Dat and Nu_Mo keep
        // their previous values.
        T_show.Text = $"模型展示{Nu_Mo+1}/{Now_Dat.Length}";
        Show.InvalidateSurface();
    }
    /// <summary>
    /// Reloads Now_Dat from the single category whose id is in the button's StyleId, using the same
    /// request and first-row test as MyModel. Unlike MyModel, it replaces Now_Dat even when nothing
    /// passed, leaving an empty array; ons then returns early on the failed index and shows a blank
    /// canvas.
    /// </summary>
    async void CategoryButton_Clicked(object sender, EventArgs e)
    {
        if (sender is Button clickedButton)
        {
            string StyleId = clickedButton.StyleId;
            string buttonText = clickedButton.Text;
            LoadingOverlay.IsVisible = true;
            this.IsEnabled = false;
            string parameter = $"keywords=&category={StyleId}";
            // Cleared here, so the result holds only this category's models.
            Now_Dat_S.Clear();
            var responseMsg = await Class1.PostAsync(Class1.joinUserInfo(parameter), "https://stm.example/api/guest/practice/question/list");
            if (responseMsg.IndexOf("{") == 0)
            {
                JObject jo = (JObject)JsonConvert.DeserializeObject(responseMsg);
                if (jo["code"].ToString() == "1")
                {
                    JArray jr = (JArray)jo["payLoad"];
                    for (int i = 0; i < jr.Count; i++)
                    {
                        try
                        {
                            string[] pr = jr[i]["content"].ToString().Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None)[0].Split(',');
                            // Same acceptance rule as MyModel: six fields with a third field of
                            // "0", or five fields in the first row.
                            if ((pr.Length == 6 && pr[2] == "0") || pr.Length == 5)
                            {
                                Now_Dat_S.Add(jr[i]["content"].ToString());
                            }
                        }
                        catch (Exception)
                        {
                            string[] pr = jr[i]["content"].ToString().Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None)[0].Split(',');
                            if ((pr.Length == 6 && pr[2] != "20002" && pr[2] != "20003" && pr[2] != "20001") || (pr.Length == 1 && pr[0] != "20002" && pr[0] != "20003" && pr[0] != "20001"))
                            {
                                continue;
                            }
                            if (pr.Length == 1)
                            {
                                if (Convert.ToDouble(pr[0]) > 0)
                                {
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else if (pr.Length == 6)
                            {
                                if (Convert.ToDouble(pr[2]) > 0)
                                {
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            if (pr.Length == 1)
                            {
                                if (Convert.ToDouble(pr[0]) > 0)
                                {
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else if (pr.Length == 6)
                            {
                                double Cs = Convert.ToDouble(pr[2]);
                            }
                        }
                    }
                }
            }
            LoadingOverlay.IsVisible = false;
            this.IsEnabled = true;
            Now_Dat = Now_Dat_S.ToArray();
            IS_My_Mo = true;
            // Every category switch restarts at the first model of the new set.
            Nu_Mo = 0;
            T_show.Text = $"模型展示1/{Now_Dat.Length}";
            Show.InvalidateSurface();
        }
    }
    /// <summary>
    /// Posts one request for the category tree with a large row count and, on code "1", rebuilds
    /// MY_cat and MY_cattxt from the children of the first payload node. Get_ChildNodes adds the
    /// user-built-model node first, so entry 0 is the top of the collected part. That entry's name
    /// is then replaced with the main-directory label.
    /// </summary>
    async Task GetCat()
    {
        IS_ent = false;
        //构造POST参数
        string parameter = $"page=1&rows=50000";
        var responseMsg = await Class1.PostAsync(Class1.joinUserInfo(parameter), "https://stm.example/api/teacher/category/tree");
        if (responseMsg.IndexOf("{") == 0)
        {
            JObject jo = (JObject)JsonConvert.DeserializeObject(responseMsg);
            if (jo["code"].ToString() == "1")
            {
                MY_cat.Clear(); MY_cattxt.Clear();
                // Only the children of payLoad[0] are walked; later payload entries are not
                // visited.
                Get_ChildNodes((JArray)jo["payLoad"][0]["children"], "全部类别");
            }
            if(MY_cat.Count>0)
            {
                MY_cattxt[0] = "主目录";
            }
        }
    }
    /// <summary>
    /// Depth-first, pre-order walk. A node is collected when its text is the user-built-model label
    /// or IS_ent is already set, and the latch then stays on for the rest of the walk, including
    /// later siblings and nodes at outer levels. Example: children [A, user-built{X, Y}, B] give
    /// user-built, X, Y, B; A is left out because the latch was still off.
    /// </summary>
    void Get_ChildNodes(JArray jlist, string node)
    {
        for (int i = 0; i < jlist.Count; i++)
        {
            if (jlist[i]["text"].ToString() == "用户自建模型" || IS_ent==true)
            {
                // A node named the system hidden bank is skipped together with its whole subtree,
                // since the walk recurses only into collected nodes.
                if(jlist[i]["text"].ToString()!="系统隐藏题库")
                {
                    string nod = jlist[i]["id"].ToString();
                    string typ = jlist[i]["text"].ToString();
                    // Id and name are appended together, keeping the two lists the same length and
                    // aligned.
                    MY_cat.Add(nod);
                    MY_cattxt.Add(typ);
                    IS_ent = true;
                    if (((JArray)jlist[i]["children"]).Count > 0)
                    {
                        Get_ChildNodes((JArray)jlist[i]["children"], typ);
                    }
                }
            }
        }
    }
}
