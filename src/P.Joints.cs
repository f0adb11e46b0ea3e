/*
 * Classifies the nodes of a model whose nodes each carry three displacement codes, draws joint
 * symbols for them on a SkiaSharp canvas, and computes the scale and offset that turn model
 * coordinates into screen points. plot_area fits the model's bounding box into the view with 70
 * pixels kept free on each side. Modify_ABOUT_SCA then centres the model, records the screen
 * bounds and calls Form_PPP_from_XY to fill PPP, the screen points that plot_joint draws at.
 * plot_joint groups coincident nodes through MorS and tags each node by counts of its codes in
 * NMAT. It stores the result in IS_joint and in each element's jnt_endxy, then draws node symbols
 * in one pass and element-end symbols in a second. Node and element arrays are 1-based, with slot
 * 0 unused.
 */
using SkiaSharp;
using static RENNEREL.Class1;


namespace RENNEREL
{
    public static partial class P
    {
        /// <summary>
        /// Rebuilds IS_joint, MorS and every element's jnt_endxy on each call. With Tr false the
        /// classification still runs and fills IS_joint, but no drawing call is made, since every
        /// draw is guarded by Tr. IS_joint and jnt_endxy share one code set: 1 pairs with
        /// draw_joint, 2 and 3 with draw_Ori_joint (false and true), 4 and 5 with draw_1bar_joint
        /// (true and false), and 9 marks the case where all three code counts are 1.
        /// </summary>
        public static void plot_joint(SKCanvas G, bool Tr = true)
        {
            // 原点记录（用于偏移计算）
            double OX = 0, OY = 0;
            // 每个节点所连接的单元数
            int[] numNode = new int[N_nod + 1];
            // 内存空间申请
            IS_joint = new int[N_nod + 1];
            // 检索所有单元，重置偏移量
            for (int i = 1; i <= N_ele; i++)
            {
                Ele[i].jnt_endxy = new int[2];
            }
            // 创建节点引用源数组，符合fem++规定
            MorS = new int[N_nod + 1];
            // 符合双重循环内，外层的索引
            for (int i = 1; i <= N_nod - 1; i++)
            {
                // 符合双重循环内，内层的索引
                for (int j = i + 1; j <= N_nod; j++)
                {
                    // 寻找似是统一节点
                    if (Math.Abs(P_XY[i].X - P_XY[j].X) < eps && Math.Abs(P_XY[i].Y - P_XY[j].Y) < eps && MorS[j] == 0)
                    {
                        // 小序号的节点作为主节点
                        MorS[i] = i;

                        // 符合fem++规定，始终一致的序号的节点为主节点
                        MorS[j] = i;
                    }
                }
            }
            // At this point MorS groups nodes whose X and Y both differ by less than eps. The
            // lowest index i of a group has MorS[i] = i, later members hold i, and a node matched
            // to no partner keeps 0. Because a master is always smaller than its slaves, MorS[k]
            // <= k holds for every k.
            S_N_C();
            // 一维数组--->二维数组[,]--->SKPoint[]
            int[] NMAT = new int[3 * N_nod + 1];
            // NMAT lays the code table out node by node, three entries each, so CODE_DISP_NOD[c,
            // j] lands at c + 3(j - 1). For node 2, code 3 this gives index 6; index 0 stays
            // unused.
            for (int j = 1; j <= N_nod; j++)
            {
                for (int i = 1; i <= 3; i++)
                {
                    NMAT[i + (j - 1) * 3] = CODE_DISP_NOD[i, j];
                }
            }
            for (int i = 1; i <= N_nod; i++)
            {
                // GET_ele_node returns 1-based arrays, so Length - 1 is the entry count. This
                // mode-1 count is what the group tests below compare against 1.
                numNode[i] = GET_ele_node(i, 1).Length - 1;
            }
            // 根据以上循环出来的变量开始配置每一个节点
            for (int m = 1; m <= N_nod; m++)
            {
                // Members of a coincident group take this branch. c counts the group members whose
                // numNode is above 1 and selects one of three handlings: c > 1, c == 0, or c == 1
                // (the final else).
                if (MorS[m] > 0)
                {
                    int c = 0;
                    for (int k = 1; k <= N_nod; k++)
                    {
                        // 主从归类一致
                        if (MorS[k] == MorS[m] && numNode[k] > 1)
                        {
                            // 当前节点数量增加
                            c++;
                        }
                    }
                    // 如果主从归类一致的节点数大于1
                    if (c > 1)
                    {
                        // atemp gathers the third code of m and of every later member of its
                        // group. The joint is drawn only when PS_array leaves that length
                        // unchanged.
                        int[] atemp = new int[1];
                        int b = 0;
                        // 初始化第一个节点移动量
                        atemp[0] = CODE_DISP_NOD[3, m];
                        // 保留其他
                        for (int k = m + 1; k <= N_nod; k++)
                        {
                            if (MorS[k] == MorS[m])
                            {
                                b++;
                                Array.Resize(ref atemp, b + 1);
                                atemp[b] = CODE_DISP_NOD[3, k];
                            }
                        }
                        // 找出相同的类型
                        if (atemp.Length - 1 == PS_array(ref atemp).Length - 1)
                        {
                            // The left-hand length in the test above is read before PS_array runs,
                            // because C# evaluates operands left to right, so a resized atemp
                            // cannot change it. The loop below tags m and, when m is a master, all
                            // its slaves; for a slave m, no k has MorS[k] == m.
                            if (Tr) draw_joint(G, PPP[m]);
                            IS_joint[m] = 1;
                            for (int k = 1; k <= N_nod; k++)
                            {
                                // 在符合节点统一的情境下，判断哪几个节点为同一类
                                if (MorS[k] == m)
                                {
                                    IS_joint[k] = 1;
                                }
                            }
                        }
                    }
                    // 如果主从归类一致的节点数等于0
                    else if (c == 0)
                    {
                        // No member of the group has more than one mode-1 entry. The branch is
                        // picked by the GET_N_ARRAY counts of m's three codes, and the first match
                        // wins. All three at 1 gives 9. Codes 3 and 2 at 1 with code 1 above 1
                        // gives 4. Codes 3 and 1 at 1 with code 2 above 1 gives 5. Next comes code
                        // 3 at 1, then code 1 at 1 (tag 2), then code 2 at 1 (tag 3).
                        int[] atemp;
                        atemp = GET_ele_node(m, 0);
                        // ●
                        if (GET_N_ARRAY(CODE_DISP_NOD[3, m], NMAT).Length - 1 == 1 && GET_N_ARRAY(CODE_DISP_NOD[2, m], NMAT).Length - 1 == 1 && GET_N_ARRAY(CODE_DISP_NOD[1, m], NMAT).Length - 1 == 1)
                        {
                            // 将节点类型标记为9
                            for (int k = 1; k <= N_nod; k++)
                            {
                                if (MorS[k] == m)
                                {
                                    IS_joint[k] = 9;
                                }
                            }
                            // Tag 9 is set for the group whatever the view, but the gap symbol is
                            // drawn only when Flag_deformation is 0.
                            if (Flag_deformation == 0)
                            {
                                if (Tr) draw_1GAP_joint(G, m);
                            }
                        }
                        // ——
                        else if (GET_N_ARRAY(CODE_DISP_NOD[3, m], NMAT).Length - 1 == 1 && GET_N_ARRAY(CODE_DISP_NOD[2, m], NMAT).Length - 1 == 1 && GET_N_ARRAY(CODE_DISP_NOD[1, m], NMAT).Length - 1 > 1)
                        {
                            // Because MorS[k] <= k, a k >= m with MorS[k] == m exists only when m
                            // is a master, and the first such k is m itself. A master is therefore
                            // tagged 4 and jumps to E060 without drawing, while a slave falls
                            // through to Offset and draws its own symbol.
                            for (int k = m; k <= N_nod; k++)
                            {
                                if (MorS[k] == m)
                                {
                                    IS_joint[k] = 4;
                                    goto E060;
                                }
                            }
                            int Ni = 0;
                            int Nj = 0;
                            // Offset fills Ni and Nj for m, which the draw call then uses. The
                            // bool is true here and in the 5 and 3 branches, and false in the 2
                            // branch.
                            Offset(m, ref Ni, ref Nj, true);
                            // ●
                            if (Flag_deformation == 0)
                            {
                                if (Tr) draw_1bar_joint(G, Ni, Nj, true);
                            }
                        }
                        // —
                        else if (GET_N_ARRAY(CODE_DISP_NOD[3, m], NMAT).Length - 1 == 1 && GET_N_ARRAY(CODE_DISP_NOD[1, m], NMAT).Length - 1 == 1 && GET_N_ARRAY(CODE_DISP_NOD[2, m], NMAT).Length - 1 > 1)
                        {
                            // Same master-versus-slave split as the 4 branch: a master is tagged 5
                            // and skips drawing, and a slave draws with false.
                            for (int k = m; k <= N_nod; k++)
                            {
                                if (MorS[k] == m)
                                {
                                    IS_joint[k] = 5;
                                    goto E060;
                                }
                            }
                            int Ni = 0;
                            int Nj = 0;
                            Offset(m, ref Ni, ref Nj, true);
                            // ●
                            if (Flag_deformation == 0)
                            {
                                if (Tr) draw_1bar_joint(G, Ni, Nj, false);
                            }
                        }// |
                        else if (GET_N_ARRAY(CODE_DISP_NOD[3, m], NMAT).Length - 1 == 1)
                        {
                            // Only the rotation code has a count of 1 here. If an Sn entry sits at
                            // another node of m's group with Sn[3, i] == -1, the mark moves to an
                            // end of the first mode-1 element as end code 1, and the node dot is
                            // skipped.
                            for (int i = 1; i <= N_s; i++)
                            {
                                if (MorS[Sn[0, i]] == MorS[m] && Sn[0, i] != m && Sn[3, i] == -1)
                                {
                                    if (Ele[GET_ele_node(m, 1)[1]].II == m)
                                    {
                                        Ele[GET_ele_node(m, 1)[1]].jnt_endxy[0] = 1;
                                    }
                                    else
                                    {
                                        Ele[GET_ele_node(m, 1)[1]].jnt_endxy[1] = 1;
                                    }
                                    goto E060;
                                }
                            }
                            // Otherwise a dot is drawn at the node, and m with its slaves is
                            // tagged 1. A slave m matches nothing in this loop, so it is not
                            // tagged here.
                            if (Tr) draw_joint(G, PPP[m]);
                            for (int k = m; k <= N_nod; k++)
                            {
                                if (MorS[k] == m)
                                {
                                    IS_joint[k] = 1;
                                }
                            }
                            // 带弹塑性接头那个 ●
                            if (Tr && Joi[m].ela > 0)
                            {
                                draw_Elastic(PPP[m].X, PPP[m].Y, G, m);
                            }
                        }

                        // |
                        else if (GET_N_ARRAY(CODE_DISP_NOD[1, m], NMAT).Length - 1 == 1)
                        {
                            // Master-versus-slave split as in the 4 branch: a master is tagged 2
                            // and skips drawing, and a slave draws through Offset with false.
                            for (int k = m; k <= N_nod; k++)
                            {
                                if (MorS[k] == m)
                                {
                                    IS_joint[k] = 2;
                                    goto E060;
                                }
                            }
                            int Ni = 0;
                            int Nj = 0;
                            Offset(m, ref Ni, ref Nj, false);
                            // ‖
                            if (Flag_deformation == 0)
                            {
                                if (Tr) draw_Ori_joint(G, Ni, Nj, false);
                            }
                        }
                        // −
                        else if (GET_N_ARRAY(CODE_DISP_NOD[2, m], NMAT).Length - 1 == 1)
                        {
                            // For a master, the first iteration (k = m) jumps to E060 before
                            // anything is tagged. For a slave, every member of the group from m
                            // onward that is not the master, m included, is set to 3, and the node
                            // then draws.
                            for (int k = m; k <= N_nod; k++)
                            {
                                if (MorS[k] == m && MorS[k] == k)
                                {
                                    goto E060;
                                }

                                // 同节点类型转换（归一化）
                                if (MorS[k] == MorS[m] && MorS[k] != k)
                                {
                                    IS_joint[k] = 3;
                                }
                            }
                            int Ni = 0;
                            int Nj = 0;
                            Offset(m, ref Ni, ref Nj, true);
                            if (Flag_deformation == 0)
                            {
                                if (Tr) draw_Ori_joint(G, Ni, Nj, true);
                            }
                            //  = =
                        }
                    }
                    else
                    {
                        for (int k = m; k <= N_nod; k++)
                        {
                            if (MorS[k] == MorS[m] && numNode[k] == 1)
                            {
                                int[] ele = GET_ele_node(k, 3);
                                // -
                                if (GET_N_DOF(k, 3, NMAT) == 1 && GET_N_DOF(k, 1, NMAT) == 1 && GET_N_DOF(k, 2, NMAT) == 1)
                                {
                                    if (Ele[ele[1]].II == k)
                                    {
                                        Ele[ele[1]].jnt_endxy[0] = 9;
                                    }
                                    else if (Ele[ele[1]].JJ == k)
                                    {
                                        Ele[ele[1]].jnt_endxy[1] = 9;
                                    }
                                }
                                // −
                                else if (GET_N_DOF(k, 3, NMAT) == 1 && GET_N_DOF(k, 1, NMAT) > 1 && GET_N_DOF(k, 2, NMAT) > 1)
                                {
                                    if (Ele[ele[1]].II == k)
                                    {
                                        Ele[ele[1]].jnt_endxy[0] = 1;
                                    }
                                    else if (Ele[ele[1]].JJ == k)
                                    {
                                        Ele[ele[1]].jnt_endxy[1] = 1;
                                    }
                                }
                                // –
                                else if (GET_N_DOF(k, 3, NMAT) == 1 && GET_N_DOF(k, 1, NMAT) == 1 && GET_N_DOF(k, 2, NMAT) > 1)
                                {
                                    if (Ele[ele[1]].II == k)
                                    {
                                        Ele[ele[1]].jnt_endxy[0] = 5;
                                    }
                                    else if (Ele[ele[1]].JJ == k)
                                    {
                                        Ele[ele[1]].jnt_endxy[1] = 5;
                                    }
                                }
                                // |
                                else if (GET_N_DOF(k, 3, NMAT) == 1 && GET_N_DOF(k, 1, NMAT) > 1 && GET_N_DOF(k, 2, NMAT) == 1)
                                {
                                    if (Ele[ele[1]].II == k)
                                    {
                                        Ele[ele[1]].jnt_endxy[0] = 4;
                                    }
                                    else if (Ele[ele[1]].JJ == k)
                                    {
                                        Ele[ele[1]].jnt_endxy[1] = 4;
                                    }
                                }
                                // ‖
                                else if (GET_N_DOF(k, 3, NMAT) > 1 && GET_N_DOF(k, 1, NMAT) > 1 && GET_N_DOF(k, 2, NMAT) == 1)
                                {
                                    if (Ele[ele[1]].II == k)
                                    {
                                        Ele[ele[1]].jnt_endxy[0] = 3;
                                    }
                                    else if (Ele[ele[1]].JJ == k)
                                    {
                                        Ele[ele[1]].jnt_endxy[1] = 3;
                                    }
                                }
                                // =
                                else if (GET_N_DOF(k, 3, NMAT) > 1 && GET_N_DOF(k, 1, NMAT) == 1 && GET_N_DOF(k, 2, NMAT) > 1)
                                {
                                    if (Ele[ele[1]].II == k)
                                    {
                                        Ele[ele[1]].jnt_endxy[0] = 2;
                                    }
                                    else if (Ele[ele[1]].JJ == k)
                                    {
                                        Ele[ele[1]].jnt_endxy[1] = 2;
                                    }
                                }
                                //  是否存在无节点连接且无自由度符号
                                else if (GET_N_DOF(k, 3, NMAT) == 1 && GET_N_DOF(k, 1, NMAT) == 1 && GET_N_DOF(k, 2, NMAT) == 1)
                                {
                                    if (Ele[ele[1]].II == k)
                                    {
                                        Ele[ele[1]].jnt_endxy[0] = 6;
                                    }
                                    else if (Ele[ele[1]].JJ == k)
                                    {
                                        Ele[ele[1]].jnt_endxy[1] = 6;
                                    }
                                }
                            }
                        }
                    }
                }
                // 如果主从排序中根本不存在的节点序号
                else if (MorS[m] == 0)
                {
                    // Node with no coincident partner. When mode 0 returns more than one entry and
                    // mode 1 returns at most one, a dot is drawn at the node. When mode 1 returns
                    // more than one, end code 1 goes on each mode-2 element ending at m instead.
                    // With one mode-0 entry or fewer, nothing is recorded.
                    int[] ele = GET_ele_node(m, 1);
                    int[] jj = GET_ele_node(m, 0);
                    int[] ele2 = GET_ele_node(m, 2);
                    if (jj.Length - 1 > 1 && ele.Length - 1 == 0)
                    {
                        IS_joint[m] = 1;
                        if (Tr) draw_joint(G, PPP[m]);
                    }
                    else if (jj.Length - 1 > 1 && ele.Length - 1 == 1)
                    {
                        IS_joint[m] = 1;
                        if (Tr) draw_joint(G, PPP[m]);
                    }
                    else if (jj.Length - 1 > 1 && ele.Length - 1 > 1)
                    {
                        for (int k = 1; k <= ele2.Length - 1; k++)
                        {
                            // 如果单元的第一个端点为该节点 设置其端点为1
                            if (Ele[ele2[k]].II == m)
                            {
                                Ele[ele2[k]].jnt_endxy[0] = 1;
                            }
                            else if (Ele[ele2[k]].JJ == m)
                            {
                                Ele[ele2[k]].jnt_endxy[1] = 1;
                            }
                        }
                    }
                }
            // Every goto lands here, which ends the work for node m and moves on to the next m.
            E060: ;
            }

            // 第二轮：处理单元两端的特殊节点（基于第一个循环中设置的中间变量进行修正绘制）
            for (int i = 1; i <= N_ele; i++)
            {
                if (Ele[i].jnt_endxy[0] == 1)
                {
                    find_Element_sc(i, ref OX, ref OY);
                    if (Tr)
                    {
                        draw_joint(G, PPP[Ele[i].II], OX, OY, 1);
                        // 带弹塑性接头的蓝点
                        if (Joi[Ele[i].II].ela > 0)
                        {
                            draw_Elastic(PPP[Ele[i].II].X, PPP[Ele[i].II].Y, G, Ele[i].II);
                        }
                    }
                }
                if (Ele[i].jnt_endxy[1] == 1)
                {
                    find_Element_sc(i, ref OX, ref OY);
                    if (Tr)
                    {
                        draw_joint(G, PPP[Ele[i].JJ], OX, OY, 2);
                        // 带弹塑性接头的蓝点
                        if (Joi[Ele[i].JJ].ela > 0)
                        {
                            draw_Elastic(PPP[Ele[i].JJ].X, PPP[Ele[i].JJ].Y, G, Ele[i].JJ);
                        }
                    }
                }
                // Codes 2 to 5 draw only when Flag_deformation is 0, while codes 1, 6 and 9 draw
                // whenever Tr is set.
                if (Ele[i].jnt_endxy[0] == 2)
                {
                    find_Element_sc(i, ref OX, ref OY);
                    if (Tr && Flag_deformation == 0)
                    {
                        draw_Ori_joint(G, i, Ele[i].II, false);
                    }
                }
                if (Ele[i].jnt_endxy[1] == 2)
                {
                    find_Element_sc(i, ref OX, ref OY);
                    if (Tr && Flag_deformation == 0)
                    {
                        draw_Ori_joint(G, i, Ele[i].JJ, false);
                    }
                }
                if (Ele[i].jnt_endxy[0] == 3)
                {
                    find_Element_sc(i, ref OX, ref OY);
                    if (Tr && Flag_deformation == 0)
                    {
                        draw_Ori_joint(G, i, Ele[i].II, true);
                    }
                }
                if (Ele[i].jnt_endxy[1] == 3)
                {
                    find_Element_sc(i, ref OX, ref OY);
                    if (Tr && Flag_deformation == 0)
                    {
                        draw_Ori_joint(G, i, Ele[i].JJ, true);
                    }
                }
                if (Ele[i].jnt_endxy[0] == 4)
                {
                    find_Element_sc(i, ref OX, ref OY);
                    if (Tr && Flag_deformation == 0)
                    {
                        draw_1bar_joint(G, i, Ele[i].II, true);
                    }
                }
                if (Ele[i].jnt_endxy[1] == 4)
                {
                    find_Element_sc(i, ref OX, ref OY);
                    if (Tr && Flag_deformation == 0)
                    {
                        draw_1bar_joint(G, i, Ele[i].JJ, true);
                    }
                }
                if (Ele[i].jnt_endxy[0] == 5)
                {
                    find_Element_sc(i, ref OX, ref OY);
                    if (Tr && Flag_deformation == 0)
                    {
                        draw_1bar_joint(G, i, Ele[i].II, false);
                    }
                }
                if (Ele[i].jnt_endxy[1] == 5)
                {
                    find_Element_sc(i, ref OX, ref OY);
                    if (Tr && Flag_deformation == 0)
                    {
                        draw_1bar_joint(G, i, Ele[i].JJ, false);
                    }
                }
                if (Ele[i].jnt_endxy[0] == 6)
                {
                    find_Element_sc(i, ref OX, ref OY);
                    if (Tr) draw_1bar_blank(G, PPP[Ele[i].II], 1, 1);
                }
                if (Ele[i].jnt_endxy[1] == 6)
                {
                    find_Element_sc(i, ref OX, ref OY);
                    if (Tr) draw_1bar_blank(G, PPP[Ele[i].JJ], 2, 2);
                }
                if (Ele[i].jnt_endxy[0] == 9)
                {
                    find_Element_sc(i, ref OX, ref OY);
                    if (Tr) draw_1GAP_blank(G, PPP[Ele[i].II], i, false, false);
                }
                if (Ele[i].jnt_endxy[1] == 9)
                {
                    find_Element_sc(i, ref OX, ref OY);
                    if (Tr) draw_1GAP_blank(G, PPP[Ele[i].JJ], i, true, false);
                }
            }

            // Stubs are drawn only when Tr is set, Flag_deformation is not 1, Type_STR is not 13
            // and there are fewer than 100 nodes. The paint is disposed at the end of this if
            // block by the using declaration.
            if (Type_STR != 13 && Flag_deformation != 1 && Tr && N_nod < 100)
            {
                using SKPaint stub = new SKPaint { StrokeWidth = 3, Color = SKColors.Blue };
                for (int i = 1; i <= N_nod; i++)
                {
                    // 对未约束的节点应用小线
                    if (Joi[i].SUP == 0)
                    {
                        int[] ele = GET_ele_node(i, 1);
                        // ele.Length > 2 means at least two mode-1 entries, and the next test
                        // needs mode 0 to return more entries still.
                        if (ele.Length > 2)
                        {
                            if (GET_ele_node(i, 0).Length > ele.Length)
                            {
                                for (int k = 1; k <= ele.GetUpperBound(0); k++)
                                {
                                    // n is the element's far end, whichever of II and JJ is not i.
                                    int n = i == Ele[ele[k]].II ? Ele[ele[k]].JJ : Ele[ele[k]].II;
                                    if (Ele[ele[k]].EI == -1)
                                    {
                                        // For EI == -1, the stub is 5 pixels long and its
                                        // direction comes from model coordinates divided by the
                                        // element's L.
                                        G.DrawLine(PPP[i], new SKPoint(
                                            (float)(PPP[i].X + 5f * (P_XY[n].X - P_XY[i].X) / Ele[ele[k]].L),
                                            (float)(PPP[i].Y + 5f * (P_XY[n].Y - P_XY[i].Y) / Ele[ele[k]].L)),
                                            stub);
                                    }
                                    else
                                    {
                                        // Other elements use the screen length. The 7-pixel stub
                                        // is drawn only when the member is longer than 14 pixels,
                                        // so it never exceeds half of it. For lenG = 20, the stub
                                        // ends at PPP[i] plus 0.35 of the vector to PPP[n].
                                        double lenG = lenth(PPP[n], PPP[i]);
                                        if (lenG > 14)
                                        {
                                            G.DrawLine(PPP[i], new SKPoint(
                                                (float)(PPP[i].X + 7f * (PPP[n].X - PPP[i].X) / lenG),
                                                (float)(PPP[i].Y + 7f * (PPP[n].Y - PPP[i].Y) / lenG)),
                                                stub);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Reads the current SCA, Xc and Yc and sets X_S and Y_S so the model centre lands at the
        /// view centre. It then stores the screen bounding box in X_min to Y_max and rebuilds PPP.
        /// Example: S_W = 800, Xc = 10 and SCA = 20 give X_S = 200, and a node at X = 10 maps to 10
        /// * 20 + 200 = 400, the middle of the view.
        /// </summary>
        public static void Modify_ABOUT_SCA(SKCanvas G)
        {
            // 模型中心定位图形视区中心
            X_S = (float)(S_W / 2.0f - Xc * SCA);
            Y_S = (float)(S_H / 2.0f - Yc * SCA);

            // d is 0-based while P_XY is 1-based, hence i - 1. Enumerable.Min and Max throw on an
            // empty sequence, so N_nod must be at least 1 here.
            double[] d = new double[N_nod];
            for (int i = 1; i <= N_nod; i++)
            {
                d[i - 1] = P_XY[i].X;
            }
            // The bounds use the same mapping as Form_PPP_from_XY, so they enclose exactly the
            // drawn points.
            X_min = (float)(d.Min() * SCA + X_S);
            X_max = (float)(d.Max() * SCA + X_S);
            for (int i = 1; i <= N_nod; i++)
            {
                d[i - 1] = P_XY[i].Y;
            }
            Y_min = (float)(d.Min() * SCA + Y_S);
            Y_max = (float)(d.Max() * SCA + Y_S);

            Form_PPP_from_XY();
        }

        /// <summary>
        /// Maps each model point to screen as x * SCA + X_S and y * SCA + Y_S. Y is not negated, so
        /// under SkiaSharp's downward y axis a larger model Y appears lower. SCA, X_S and Y_S must
        /// be set first, as Modify_ABOUT_SCA does.
        /// </summary>
        public static void Form_PPP_from_XY()
        {
            // A length of 1 holds only the unused slot 0, meaning there are no nodes; PPP is then
            // left as it was.
            if (P_XY.Length == 1)
            {
                return;
            }

            // !!! PPP[0] is a not used
            PPP = new SKPoint[P_XY.Length];
            // A zero scale is replaced by 1 and written back to the shared SCA, so the points do
            // not all collapse onto (X_S, Y_S).
            if (SCA == 0) SCA = 1;
            for (int i = 1; i < P_XY.Length; i++)
            {
                PPP[i] = new SKPoint(
                    (float)(P_XY[i].X * SCA + X_S),
                    (float)(P_XY[i].Y * SCA + Y_S));
            }
        }

        // 自适应图形的大小
        public static void plot_area(SKCanvas G)
        {
            // Fits the model into the view; with no node or no element, scale and offsets stay as
            // they were.
            if (N_nod < 1 || N_ele < 1)
            {
                return;
            }

            int w, b;
            float r1, r2, xx, yy;
            float[] d = new float[N_nod];

            int h = (int)S_H;
            w = (int)S_W;
            // The model must fit in height - 140 by width - 140, which leaves 70 pixels on each
            // side of the limiting axis once it is centred.
            r1 = h - 140;
            r2 = w - 140;
            for (b = 1; b <= N_nod; b++)
            {
                d[b - 1] = P_XY[b].X;
            }
            xx = d.Max() - d.Min();
            // Xc and Yc are the midpoints of the bounding box, which Modify_ABOUT_SCA later maps
            // to the view centre.
            Xc = (d.Max() + d.Min()) / 2.0f;
            for (b = 1; b <= N_nod; b++)
            {
                d[b - 1] = P_XY[b].Y;
            }
            yy = d.Max() - d.Min();
            Yc = (d.Max() + d.Min()) / 2.0f;

            // The axis whose span fills more of its room sets the scale, so both axes fit.
            // Example: a 1000 by 700 view gives r2 = 860 and r1 = 560. Spans xx = 20 and yy = 10
            // give 0.0233 against 0.0179, so SCA = 860 / 20 = 43, and the height then needs 430 of
            // its 560.
            if (xx / r2 > yy / r1)
            {
                SCA = r2 / xx;
            }
            else
            {
                SCA = r1 / yy;
            }
            // Must come after the Xc, Yc and SCA updates above, since it reads all three.
            Modify_ABOUT_SCA(G);
        }


    }
}
