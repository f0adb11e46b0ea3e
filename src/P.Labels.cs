/*
 * Draws a short label string on a SkiaSharp canvas, giving each character a numeric style code
 * that TEXT_TO_PLOT turns into glyph outlines. Draw_st first builds an array of style/glyph pairs.
 * For strings starting with '#' the pairs are read directly from the string; otherwise context
 * rules derive them character by character. It then walks the pairs twice: once to measure total
 * width into a path that is never drawn, and once to draw from an origin shifted by the alignment.
 * Marker characters add horizontal lines above the text, an optional frame or fill goes behind it,
 * and the drawn width is left in the shared PLOT_W.
 */
using SkiaSharp;

#pragma warning disable 8602, 8600, 8603, 8625, 8618

namespace RENNEREL
{
    public static partial class P
    {
        /// <summary>
        /// Draws A with glyph height H. align 0/1/2 puts P at the left edge, centre or right edge
        /// of the measured width, V_algn 0/1/2 picks the vertical offset, and WRT 1–3 picks a
        /// background. Every path returns SKRect.Empty, so callers get the width only from PLOT_W.
        /// </summary>
        public static SKRect Draw_st(SKCanvas canvas, SKPaint drawbrush, float H, int align, int V_algn, string A, SKPoint P, int WRT = 0)
        {
            int pos;
            int count;
            int sep;
            string ch;
            SKPaint linePaint;
            float offsetX;
            float offsetY;
            float width;
            float rootStartX;
            float barEndX;
            // Pairs are stored from index 1 on: an odd index holds a style code and the next even
            // index holds its glyph, while index 0 stays null. In the character form, n pairs give
            // a length of 2n+1.
            string[] tokens;
            SKPath measurePath;
            SKPath textPath;
            SKPath linePath;
            // rootIndex, barEndIndex and markIndex hold the style-slot index of the pair where a
            // line starts or ends. Pairs begin at index 1, so the initial 0 never matches a pair
            // and means none.
            int rootIndex;
            int barEndIndex;
            int markIndex;
            SKPoint origin;
            SKPoint rootStart;
            SKPoint rootEnd;
            SKPoint markStart;
            SKPoint markEnd;
            SKPath extraPath;
            if (string.IsNullOrEmpty(A))
            {
                // Nothing is drawn and PLOT_W keeps its previous value.
                return SKRect.Empty;
            }
            linePaint = new() { Color = drawbrush.Color, IsStroke = true };
            count = A.Length;
            width = 0;
            rootStartX = 0;
            barEndX = 0;
            // The single null slot makes the first appended pair land at indices 1 and 2.
            tokens = new string[1];
            measurePath = new ();
            textPath = new ();
            linePath = new ();
            rootIndex = 0;
            barEndIndex = 0;
            markIndex = 0;
            origin = new ();
            rootStart = new ();
            rootEnd = new ();
            markStart = new ();
            markEnd = new ();
            // Right alignment first moves X left by 0.4·H and later subtracts the full width. With
            // P.X = 200, H = 10 and width 50, X becomes 196 and then 146, so the text spans 146 to
            // 196.
            if (align == 2)
            {
                P.X -= 0.4f * H;
            }
            if (V_algn != 2)
            {
                // This is only a pre-shift; the larger offsetY added after measuring gives the net
                // vertical placement.
                if (V_algn == 1)
                {
                    P.Y -= 0.6f * H;
                }
                else if (V_algn == 0)
                {
                    P.Y -= 0.7f * H;
                }
            }
            // The line endpoints copy the anchor after the vertical pre-shift but before
            // offsetX/offsetY. Their Y is completed later by adding offsetY, and their X values
            // are overwritten during the drawing pass.
            rootStart = P;
            rootEnd = P;
            markStart = P;
            markEnd = P;
            // In token form, every character after '#' is copied into tokens[1..count-1], so
            // characters alternate style code, glyph. For example, "#2x0y" gives the pairs (2,x)
            // and (0,y), and each code is a single character.
            if (A[0] == '#')
            {
                tokens = new string[count];
                for (pos = 2; pos <= count; pos++)
                {
                    tokens[pos - 1] = A[pos - 1].ToString();
                }
                for (pos = 1; pos <= tokens.Length - 1; pos++)
                {
                    // The first "$" is removed by shifting later entries one place left and
                    // shrinking the array. markIndex keeps the index where it stood, so the mark
                    // falls on whatever entry moved into that slot. Later '$' characters stay as
                    // ordinary entries.
                    if (tokens[pos] == "$")
                    {
                        markIndex = pos;
                        for (int shift = pos; shift <= tokens.Length - 2; shift++)
                        {
                            tokens[shift] = tokens[shift + 1];
                        }
                        Array.Resize(ref tokens, tokens.Length - 1);
                        break;
                    }
                }
            }
            else
            {
                // pos is 1-based: A[pos - 1] is the current character and A[pos] the next. Rules
                // that look back read tokens[Length-1] as the previous glyph and tokens[Length-2]
                // as its style. Before any pair exists, tokens[Length-1] is the null slot 0.
                for (pos = 1; pos <= count; pos++)
                {
                    ch = A[pos - 1].ToString();
                    // "{#size#symbol}" forces a style code for one glyph. A size that fails to
                    // parse, or lies outside (-1, 8), or an empty symbol, falls through to L0, and
                    // the '{' is then styled as a plain character.
                    if (ch == "{" && pos < count)
                    {
                        // The scan takes the first '}' after the '{'. If no second '#' is found
                        // before it, the scan moves on to any later '}'.
                        for (int close = pos + 1; close <= count; close++)
                        {
                            if (A[close - 1] == '}')
                            {
                                // A '}' right after the '{' or a character other than '#' after
                                // the '{' ends the scan, and control reaches L0.
                                if (close < pos + 2 || A[pos] != '#')
                                {
                                    break;
                                }
                                // sep starts at pos + 3, so the size text has at least one
                                // character; sep is the 1-based position of the second '#'.
                                for (sep = pos + 3; sep <= close; sep += 1)
                                {
                                    if (A[sep - 1] == '#')
                                    {
                                        // Worked example: for "{#2#x}" with pos = 1, close = 6 and
                                        // sep = 4, so sizeText = Substring(2, 1) = "2" and symbol
                                        // = Substring(4, 1) = "x".
                                        string sizeText = A.Substring(pos + 1, sep - (pos + 1) - 1);
                                        float size;
                                        // sep + 1 == close means nothing stands between the second
                                        // '#' and the '}'. The parsed float only gates the form;
                                        // the size text itself, e.g. "2.5", is stored as the style
                                        // code.
                                        if (!float.TryParse(sizeText, out size) || !(size > -1) || !(size < 8) || sep + 1 == close)
                                        {
                                            goto L0;
                                        }
                                        // Only the first character of the symbol is kept, so
                                        // "{#2#xyz}" yields just "x".
                                        string symbol = A.Substring(sep, close - sep - 1);
                                        Array.Resize(ref tokens, tokens.Length + 2);
                                        tokens[tokens.Length - 2] = sizeText;
                                        tokens[tokens.Length - 1] = symbol[0].ToString();
                                        // Setting pos to close lets the loop's pos++ step past the
                                        // '}'. goto L1 skips every per-character rule.
                                        pos = close;
                                        goto L1;
                                    }
                                }
                            }
                        }
                    }
                L0:
                    if (ch == "a" && pos <= count - 3 && A[pos] == 'L' && A[pos + 1] == 'p' && A[pos + 2] == 'H')
                    {
                        Array.Resize(ref tokens, tokens.Length + 2);
                        tokens[tokens.Length - 2] = "3";
                        tokens[tokens.Length - 1] = ch;
                        pos += 3;
                    }
                    else
                    {
                        // With Class1.Unit_flag set, an N or m that is not first and not right
                        // after 'F' gets style 0, like digits. Otherwise, for example "FN", N
                        // falls to the later rules, where it gets 5.
                        if (Class1.Unit_flag)
                        {
                            if (ch == "N" || ch == "m")
                            {
                                if (pos > 1 && A[pos - 2] != 'F')
                                {
                                    Array.Resize(ref tokens, tokens.Length + 2);
                                    tokens[tokens.Length - 2] = "0";
                                    tokens[tokens.Length - 1] = ch;
                                    // tokens.Length > 4 ensures a pair precedes the one just
                                    // added. If that pair's glyph is "k", its style is also set to
                                    // 0, so "kN" gives (0,k)(0,N) rather than (2,k)(0,N).
                                    if (tokens.Length > 4 && tokens[tokens.Length - 3] == "k")
                                    {
                                        tokens[tokens.Length - 4] = "0";
                                    }
                                    continue;
                                }
                            }
                        }
                        // Digits, minus, point and square brackets get style 0.
                        if (ch[0] >= '0' && ch[0] <= '9' || ch == "-" || ch == "." || ch == "[" || ch == "]")
                        {
                            Array.Resize(ref tokens, tokens.Length + 2);
                            tokens[tokens.Length - 2] = "0";
                            tokens[tokens.Length - 1] = ch;
                        }
                        else if (ch == "^" && pos < count)
                        {
                            // '^' consumes the next character and styles it 7. A '^' at the very
                            // end of the string has nothing to raise and is drawn as a plain glyph.
                            pos++;
                            ch = A[pos - 1].ToString();
                            Array.Resize(ref tokens, tokens.Length + 2);
                            tokens[tokens.Length - 2] = "7";
                            tokens[tokens.Length - 1] = ch;
                        }
                        else if (ch == "/")
                        {
                            Array.Resize(ref tokens, tokens.Length + 2);
                            tokens[tokens.Length - 2] = "2";
                            tokens[tokens.Length - 1] = ch;
                        }
                        else if (ch == "√")
                        {
                            Array.Resize(ref tokens, tokens.Length + 2);
                            tokens[tokens.Length - 2] = "0";
                            tokens[tokens.Length - 1] = ch;
                            // rootIndex is the style slot of the '√' pair, and the root line
                            // starts 0.2·H right of that pair's left edge. If '√' appears more
                            // than once, the last one is used.
                            rootIndex = tokens.Length - 2;
                        }
                        else if (ch == "~")
                        {
                            // '~' adds no glyph; it records the style slot of the pair before it,
                            // and the root line ends at that pair's right edge. A leading '~'
                            // gives -1, which matches no pair.
                            barEndIndex = tokens.Length - 2;
                        }
                        else if (ch == "$")
                        {
                            // '$' adds no glyph; it marks the pair written just before it (the
                            // index of that pair's style slot), which the mark line is drawn over.
                            markIndex = tokens.Length - 2;
                        }
                        else
                        {
                            // 左 or 右 after an uppercase glyph gets style 5, otherwise 1. As the
                            // first character it reaches the final branch and gets 1 as a
                            // non-letter.
                            if (ch == "左" || ch == "右")
                            {
                                if (tokens.Length > 1)
                                {
                                    if (tokens[tokens.Length - 1][0] >= 'A' && tokens[tokens.Length - 1][0] <= 'Z')
                                    {
                                        Array.Resize(ref tokens, tokens.Length + 2);
                                        tokens[tokens.Length - 2] = "5";
                                        tokens[tokens.Length - 1] = ch;
                                        continue;
                                    }
                                    Array.Resize(ref tokens, tokens.Length + 2);
                                    tokens[tokens.Length - 2] = "1";
                                    tokens[tokens.Length - 1] = ch;
                                    continue;
                                }
                            }
                            if (ch == "(" || ch == ")")
                            {
                                Array.Resize(ref tokens, tokens.Length + 2);
                                tokens[tokens.Length - 2] = "0";
                                tokens[tokens.Length - 1] = ch;
                            }
                            else if (ch == "φ" || ch == "Δ" || ch == "μ")
                            {
                                Array.Resize(ref tokens, tokens.Length + 2);
                                tokens[tokens.Length - 2] = "2";
                                tokens[tokens.Length - 1] = ch;
                            }
                            else if (ch == "j")
                            {
                                // A 'j' after "移" gets 3. The Length > 3 branch needs a full
                                // earlier pair, because it reads the glyph two places back and may
                                // rewrite that glyph's style at Length - 4.
                                if (tokens[tokens.Length - 1] == "移")
                                {
                                    Array.Resize(ref tokens, tokens.Length + 2);
                                    tokens[tokens.Length - 2] = "3";
                                    tokens[tokens.Length - 1] = ch;
                                }
                                else if (tokens.Length > 3)
                                {
                                    // Trace for "dij": "d" gives (2,d) and "i" gives (2,i). Then
                                    // "j" rewrites these to (3,d)(4,i) and appends (4,j).
                                    if (tokens[tokens.Length - 1] == "i" && tokens[tokens.Length - 3] == "d")
                                    {
                                        tokens[tokens.Length - 4] = "3";
                                        tokens[tokens.Length - 2] = "4";
                                        Array.Resize(ref tokens, tokens.Length + 2);
                                        tokens[tokens.Length - 2] = "4";
                                        tokens[tokens.Length - 1] = ch;
                                    }
                                    else if (tokens[tokens.Length - 1] == "i" && tokens[tokens.Length - 3] == "k")
                                    {
                                        tokens[tokens.Length - 2] = "4";
                                        Array.Resize(ref tokens, tokens.Length + 2);
                                        tokens[tokens.Length - 2] = "4";
                                        tokens[tokens.Length - 1] = ch;
                                    }
                                    else
                                    {
                                        Array.Resize(ref tokens, tokens.Length + 2);
                                        tokens[tokens.Length - 2] = "2";
                                        tokens[tokens.Length - 1] = ch;
                                    }
                                }
                                else
                                {
                                    Array.Resize(ref tokens, tokens.Length + 2);
                                    tokens[tokens.Length - 2] = "2";
                                    tokens[tokens.Length - 1] = ch;
                                }
                            }
                            else if (ch == "i")
                            {
                                // Length 3 means exactly one pair exists, so "ji" at the start
                                // turns the j to 4 and gives i 4.
                                if (tokens.Length > 1 && tokens.Length <= 3)
                                {
                                    if (tokens[tokens.Length - 1] == "j")
                                    {
                                        tokens[tokens.Length - 2] = "4";
                                        Array.Resize(ref tokens, tokens.Length + 2);
                                        tokens[tokens.Length - 2] = "4";
                                        tokens[tokens.Length - 1] = ch;
                                    }
                                    else
                                    {
                                        Array.Resize(ref tokens, tokens.Length + 2);
                                        tokens[tokens.Length - 2] = "2";
                                        tokens[tokens.Length - 1] = ch;
                                    }
                                }
                                else if (tokens.Length > 3)
                                {
                                    // "dii" or "dji" set d to 3, the middle letter to 4 and the
                                    // new i to 4. The next block does the same after "k" but
                                    // leaves k alone, and anything else gives 2.
                                    if (tokens[tokens.Length - 1] == "i" || (tokens[tokens.Length - 1] == "j"))
                                    {
                                        if (tokens[tokens.Length - 3] == "d")
                                        {
                                            tokens[tokens.Length - 4] = "3";
                                            tokens[tokens.Length - 2] = "4";
                                            Array.Resize(ref tokens, tokens.Length + 2);
                                            tokens[tokens.Length - 2] = "4";
                                            tokens[tokens.Length - 1] = ch;
                                            continue;
                                        }
                                    }
                                    if (tokens[tokens.Length - 1] == "i" || (tokens[tokens.Length - 1] == "j"))
                                    {
                                        if (tokens[tokens.Length - 3] == "k")
                                        {
                                            tokens[tokens.Length - 2] = "4";
                                            Array.Resize(ref tokens, tokens.Length + 2);
                                            tokens[tokens.Length - 2] = "4";
                                            tokens[tokens.Length - 1] = ch;
                                            continue;
                                        }
                                    }
                                    Array.Resize(ref tokens, tokens.Length + 2);
                                    tokens[tokens.Length - 2] = "2";
                                    tokens[tokens.Length - 1] = ch;
                                }
                                else
                                {
                                    // Here i is the first character and gets 2.
                                    Array.Resize(ref tokens, tokens.Length + 2);
                                    tokens[tokens.Length - 2] = "2";
                                    tokens[tokens.Length - 1] = ch;
                                }
                            }
                            else if (ch == "C" || ch == "c")
                            {
                                if (tokens.Length > 3)
                                {
                                    // A 'C' or 'c' directly after "Ay" gets 4; the A and y keep
                                    // their styles.
                                    if (tokens[tokens.Length - 1] == "y" && tokens[tokens.Length - 3] == "A")
                                    {
                                        Array.Resize(ref tokens, tokens.Length + 2);
                                        tokens[tokens.Length - 2] = "4";
                                        tokens[tokens.Length - 1] = ch;
                                    }
                                    else
                                    {
                                        Array.Resize(ref tokens, tokens.Length + 2);
                                        tokens[tokens.Length - 2] = "2";
                                        tokens[tokens.Length - 1] = ch;
                                    }
                                }
                                else
                                {
                                    Array.Resize(ref tokens, tokens.Length + 2);
                                    tokens[tokens.Length - 2] = "2";
                                    tokens[tokens.Length - 1] = ch;
                                }
                            }
                            else if (ch == "S")
                            {
                                if (tokens.Length > 1)
                                {
                                    // An 'S' directly after "=" gets 3, otherwise 2.
                                    if (tokens[tokens.Length - 1] == "=")
                                    {
                                        Array.Resize(ref tokens, tokens.Length + 2);
                                        tokens[tokens.Length - 2] = "3";
                                        tokens[tokens.Length - 1] = ch;
                                    }
                                    else
                                    {
                                        Array.Resize(ref tokens, tokens.Length + 2);
                                        tokens[tokens.Length - 2] = "2";
                                        tokens[tokens.Length - 1] = ch;
                                    }
                                }
                                else
                                {
                                    Array.Resize(ref tokens, tokens.Length + 2);
                                    tokens[tokens.Length - 2] = "2";
                                    tokens[tokens.Length - 1] = ch;
                                }
                            }
                            else if (ch == "D" && tokens.Length > 1)
                            {
                                // D rules are checked in order. After "移" it gets 3, and after a
                                // pair styled 5, 4 or 3 it gets 4. After an uppercase glyph it
                                // gets 2, after a character in the listed set 2, and after
                                // anything else 3. So "aD" and "1D" give D 3, while "AD" gives 2.
                                if (tokens[tokens.Length - 1] == "移")
                                {
                                    Array.Resize(ref tokens, tokens.Length + 2);
                                    tokens[tokens.Length - 2] = "3";
                                    tokens[tokens.Length - 1] = ch;
                                }
                                else if (tokens[tokens.Length - 2] == "5")
                                {
                                    Array.Resize(ref tokens, tokens.Length + 2);
                                    tokens[tokens.Length - 2] = "4";
                                    tokens[tokens.Length - 1] = ch;
                                }
                                else if (tokens[tokens.Length - 2] == "4")
                                {
                                    Array.Resize(ref tokens, tokens.Length + 2);
                                    tokens[tokens.Length - 2] = "4";
                                    tokens[tokens.Length - 1] = ch;
                                }
                                else if (tokens[tokens.Length - 2] == "3")
                                {
                                    Array.Resize(ref tokens, tokens.Length + 2);
                                    tokens[tokens.Length - 2] = "4";
                                    tokens[tokens.Length - 1] = ch;
                                }
                                else if (tokens[tokens.Length - 1][0] >= 'A' && tokens[tokens.Length - 1][0] <= 'Z')
                                {
                                    Array.Resize(ref tokens, tokens.Length + 2);
                                    tokens[tokens.Length - 2] = "2";
                                    tokens[tokens.Length - 1] = ch;
                                }
                                else if (tokens[tokens.Length - 1] != "端" && tokens[tokens.Length - 1] != "座" && tokens[tokens.Length - 1] != "点" && tokens[tokens.Length - 1] != "杆" && tokens[tokens.Length - 1] != "件" && tokens[tokens.Length - 1] != "铰" && tokens[tokens.Length - 1] != "面")
                                {
                                    Array.Resize(ref tokens, tokens.Length + 2);
                                    tokens[tokens.Length - 2] = "3";
                                    tokens[tokens.Length - 1] = ch;
                                }
                                else
                                {
                                    Array.Resize(ref tokens, tokens.Length + 2);
                                    tokens[tokens.Length - 2] = "2";
                                    tokens[tokens.Length - 1] = ch;
                                }
                            }
                            else if (ch == "D")
                            {
                                // A D as the first character gets 2.
                                Array.Resize(ref tokens, tokens.Length + 2);
                                tokens[tokens.Length - 2] = "2";
                                tokens[tokens.Length - 1] = ch;
                            }
                            else if (ch == "P" && tokens.Length > 1)
                            {
                                // A P after "F" gets 5. A P at the start falls to the final branch
                                // and gets 2 as a letter.
                                if (tokens[tokens.Length - 1] == "F")
                                {
                                    Array.Resize(ref tokens, tokens.Length + 2);
                                    tokens[tokens.Length - 2] = "5";
                                    tokens[tokens.Length - 1] = ch;
                                }
                                else
                                {
                                    Array.Resize(ref tokens, tokens.Length + 2);
                                    tokens[tokens.Length - 2] = "2";
                                    tokens[tokens.Length - 1] = ch;
                                }
                            }
                            else
                            {
                                if (ch == "I" || ch == "A")
                                {
                                    // For "EI" or "EA", E's style is forced to 2, replacing
                                    // whatever chain style it had, and the new letter also gets 2.
                                    if (tokens.Length > 1 && tokens[tokens.Length - 1] == "E")
                                    {
                                        tokens[tokens.Length - 2] = "2";
                                        Array.Resize(ref tokens, tokens.Length + 2);
                                        tokens[tokens.Length - 2] = "2";
                                        tokens[tokens.Length - 1] = ch;
                                        continue;
                                    }
                                }
                                // A Q or N after "F" gets 5, elsewhere 2. As the first character
                                // it reaches the letter rule below and gets 2.
                                if (ch == "Q" || ch == "N")
                                {
                                    if (tokens.Length > 1)
                                    {
                                        if (tokens[tokens.Length - 1] == "F")
                                        {
                                            Array.Resize(ref tokens, tokens.Length + 2);
                                            tokens[tokens.Length - 2] = "5";
                                            tokens[tokens.Length - 1] = ch;
                                            continue;
                                        }
                                        Array.Resize(ref tokens, tokens.Length + 2);
                                        tokens[tokens.Length - 2] = "2";
                                        tokens[tokens.Length - 1] = ch;
                                        continue;
                                    }
                                }
                                // Uppercase letters continue a chain: after a pair styled 5 or 4,
                                // or after a D styled 3, they get 4. So "FQR" gives F 2, Q 5, R 4.
                                // An uppercase equal to the first element of Class1.PARA_CHAR
                                // skips these rules and gets 2, as does any uppercase when
                                // PARA_CHAR is null.
                                if (ch[0] >= 'A' && ch[0] <= 'Z' && tokens.Length > 1 && Class1.PARA_CHAR != null && ch != Class1.PARA_CHAR[0].ToString())
                                {
                                    if (tokens[tokens.Length - 2] == "5")
                                    {
                                        Array.Resize(ref tokens, tokens.Length + 2);
                                        tokens[tokens.Length - 2] = "4";
                                        tokens[tokens.Length - 1] = ch;
                                        continue;
                                    }
                                    if (tokens[tokens.Length - 2] == "4")
                                    {
                                        Array.Resize(ref tokens, tokens.Length + 2);
                                        tokens[tokens.Length - 2] = "4";
                                        tokens[tokens.Length - 1] = ch;
                                        continue;
                                    }
                                    if (tokens[tokens.Length - 1] == "D" && tokens[tokens.Length - 2] == "3")
                                    {
                                        Array.Resize(ref tokens, tokens.Length + 2);
                                        tokens[tokens.Length - 2] = "4";
                                        tokens[tokens.Length - 1] = ch;
                                        continue;
                                    }
                                    Array.Resize(ref tokens, tokens.Length + 2);
                                    tokens[tokens.Length - 2] = "2";
                                    tokens[tokens.Length - 1] = ch;
                                    continue;
                                }
                                // Remaining letters get 2; any other character, such as a space,
                                // other punctuation or other scripts, gets 1.
                                if (ch[0] >= 'A' && ch[0] <= 'Z' || ch[0] >= 'a' && ch[0] <= 'z')
                                {
                                    Array.Resize(ref tokens, tokens.Length + 2);
                                    tokens[tokens.Length - 2] = "2";
                                    tokens[tokens.Length - 1] = ch;
                                }
                                else
                                {
                                    Array.Resize(ref tokens, tokens.Length + 2);
                                    tokens[tokens.Length - 2] = "1";
                                    tokens[tokens.Length - 1] = ch;
                                }
                            }
                        }
                    }
                // Target for the brace form, which has already appended its pair and advanced pos.
                L1:;
                }
            }

            // Measuring pass. Each glyph is passed its neighbours' styles, with "-1" standing for
            // no neighbour at either end. This pass only accumulates width into a path that is
            // never drawn. A last style code with no glyph after it (token form) is skipped.
            for (pos = 1; pos < tokens.Length - 1; pos += 2)
            {
                origin = P;
                origin.X += width;
                // tokens.Length - 1 > 3 means at least two pairs, so the first pair can pass
                // tokens[3] as its next style. A lone pair passes "-1" on both sides. The style is
                // passed twice: once as the code to draw and once as the middle of the neighbour
                // triple.
                if (pos == 1 && tokens.Length - 1 > 3)
                {
                    TEXT_TO_PLOT(tokens[pos], tokens[pos + 1], measurePath, H, ref width, origin, "-1", tokens[pos], tokens[pos + 2]);
                }
                else if (pos == 1 && tokens.Length - 1 <= 3)
                {
                    TEXT_TO_PLOT(tokens[pos], tokens[pos + 1], measurePath, H, ref width, origin, "-1", tokens[pos], "-1");
                }
                else if (pos == tokens.Length - 2)
                {
                    TEXT_TO_PLOT(tokens[pos], tokens[pos + 1], measurePath, H, ref width, origin, tokens[pos - 2], tokens[pos], "-1");
                }
                else
                {
                    TEXT_TO_PLOT(tokens[pos], tokens[pos + 1], measurePath, H, ref width, origin, tokens[pos - 2], tokens[pos], tokens[pos + 2]);
                }
            }
            // Horizontal offsets come from the measured width. With align 1 and width 60, offsetX
            // is -30, centring the text on P.X. An align outside 0–2 leaves offsetX at 0.
            offsetX = 0;
            offsetY = 0;
            switch (align)
            {
                case 0:
                    offsetX = 0;
                    break;
                case 1:
                    offsetX = -0.5f * width;
                    break;
                case 2:
                    offsetX = -width;
                    break;
            }
            // Combined with the pre-shift, V_algn 0 nets +0.8·H (−0.7 + 1.5), V_algn 1 nets +0.4·H
            // and V_algn 2 nets 0. With H = 10 and P.Y = 100, V_algn 0 puts the drawing origin Y
            // at 108. Other values give offsetY 0.
            switch (V_algn)
            {
                case 0:
                    offsetY = 1.5f * H;
                    break;
                case 1:
                    offsetY = 1 * H;
                    break;
                case 2:
                    offsetY = 0;
                    break;
            }
            P.X += offsetX;
            P.Y += offsetY;
            // The drawing pass rebuilds the advances from zero and makes the same neighbour
            // choices as the measuring pass. That keeps the drawn width equal to the width used
            // for the alignment offset.
            width = 0;
            for (pos = 1; pos < tokens.Length - 1; pos += 2)
            {
                origin = P;
                origin.X += width;
                // The root line's start is taken from the pair's left edge, before the pair is
                // plotted.
                if (pos == rootIndex)
                {
                    rootStartX = origin.X;
                }

                if (pos == markIndex)
                {
                    // The mark starts 0.2·H right of the marked pair's left edge and ends 0.2·H
                    // past its right edge, so it spans one pair shifted right. With H = 10 and a
                    // pair from x = 120 to 130, the line runs from 122 to 132.
                    markStart.X = origin.X + 0.2f * H;
                }

                if (pos == 1 && tokens.Length - 1 > 3)
                {
                    TEXT_TO_PLOT(tokens[pos], tokens[pos + 1], textPath, H, ref width, origin, "-1", tokens[pos], tokens[pos + 2]);
                }
                else if (pos == 1 && tokens.Length - 1 <= 3)
                {
                    TEXT_TO_PLOT(tokens[pos], tokens[pos + 1], textPath, H, ref width, origin, "-1", tokens[pos], "-1");
                }
                else if (pos == tokens.Length - 2)
                {
                    TEXT_TO_PLOT(tokens[pos], tokens[pos + 1], textPath, H, ref width, origin, tokens[pos - 2], tokens[pos], "-1");
                }
                else
                {
                    TEXT_TO_PLOT(tokens[pos], tokens[pos + 1], textPath, H, ref width, origin, tokens[pos - 2], tokens[pos], tokens[pos + 2]);
                }
                if (pos == barEndIndex)
                {
                    // barEndX is the right edge of the pair before the '~', read after plotting.
                    // If no '~' matched, it keeps its initial 0.
                    barEndX = P.X + width;
                }
                if (pos == markIndex)
                {
                    markEnd.X = P.X + width + 0.2f*H;
                }
            }
            // The root bar sits 1.95·H above the adjusted anchor, and the mark line 1.75·H above
            // it. Each starts its own contour on the one path, so neither links to the other.
            if (rootIndex > 0)
            {
                rootStart.X = rootStartX + 0.2f * H;
                rootEnd.X = barEndX;
                // rootStart.Y holds the pre-shifted anchor; adding offsetY brings it to the
                // drawing origin before lifting it by 1.95·H. With H = 10, V_algn 0 and P.Y = 100,
                // that gives 93 + 15 − 19.5 = 88.5.
                rootStart.Y += offsetY - 1.95f * H;
                rootEnd.Y += offsetY - 1.95f * H;
                linePath.MoveTo(rootStart.X, rootStart.Y);
                linePath.LineTo(rootEnd.X, rootEnd.Y);
            }
            if (markIndex > 0)
            {
                // Same arithmetic with 1.75·H: with H = 10, V_algn 0 and P.Y = 100, the mark sits
                // at 93 + 15 − 17.5 = 90.5.
                markStart.Y += offsetY - 1.75f * H;
                markEnd.Y += offsetY - 1.75f * H;
                linePath.MoveTo(markStart.X, markStart.Y);
                linePath.LineTo(markEnd.X, markEnd.Y);
            }
            extraPath = new();
            SKPath skPath;
            SKRect rectangle; 
            // Backgrounds use the text path's bounds padded by 2 units on each side and are drawn
            // before the text, so the glyphs sit on top. WRT values outside 1–3 draw no
            // background.
            switch (WRT)
            {
                case 1:
                    skPath = new();
                    skPath.AddPath(textPath);
                    rectangle = skPath.Bounds;
                    rectangle = new(rectangle.Left - 2f, rectangle.Top - 2f, rectangle.Right + 2f, rectangle.Bottom + 2f);
                    // The WRT 1 frame is a black stroke 0.25 wide with a dash pattern of 4 on, 4
                    // off.
                    using (var dash = SKPathEffect.CreateDash(new float[] { 4f, 4f }, 0))
                    using (var framePaint = new SKPaint { Color = SKColors.Black, IsStroke = true, StrokeWidth = 0.25f, PathEffect = dash })
                        canvas.DrawRect(rectangle, framePaint);
                    skPath.Dispose();
                    break;
                case 2:
                    skPath = new();
                    skPath.AddPath(textPath);
                    rectangle = skPath.Bounds;
                    rectangle = new(rectangle.Left - 2f, rectangle.Top - 2f, rectangle.Right + 2f, rectangle.Bottom + 2f);
                    // WRT 2 fills with sky blue at alpha 100 of 255.
                    using (var fillPaint = new SKPaint { Color = SKColors.SkyBlue.WithAlpha(100), IsStroke = false })
                        canvas.DrawRect(rectangle, fillPaint);
                    skPath.Dispose();
                    break;
                case 3:
                    skPath = new();
                    skPath.AddPath(textPath);
                    rectangle = skPath.Bounds;
                    rectangle = new(rectangle.Left - 2f, rectangle.Top - 2f, rectangle.Right + 2f, rectangle.Bottom + 2f);
                    // WRT 3 fills with bCr at alpha 180.
                    using (var fillPaint = new SKPaint { Color = bCr.WithAlpha(180), IsStroke = false })
                        canvas.DrawRect(rectangle, fillPaint);
                    skPath.Dispose();
                    break;
            }
            // linePaint copies only the brush colour and strokes, so the bars use the default
            // stroke width whatever the text brush has.
            canvas.DrawPath(textPath, drawbrush);
            canvas.DrawPath(linePath, linePaint);
            using (var extraPaint = new SKPaint { Color = SKColors.Blue, StrokeWidth = 0.25f })
                canvas.DrawPath(extraPath, extraPaint);

            // PLOT_W gets the summed advances from the drawing pass. It excludes the 0.4·H
            // right-align pre-shift, the line extensions and any background padding.
            PLOT_W = width;

            // Only objects created here are disposed; the canvas and drawbrush belong to the
            // caller.
            textPath.Dispose();
            measurePath.Dispose();
            linePath.Dispose();
            linePaint.Dispose();
            extraPath.Dispose();
            return SKRect.Empty;
        }

    }

}
