/*
 * Draws the structure diagram on a SkiaSharp canvas and records a support type and drawing
 * parameters on the joint named by each support record it recognises. Plot_BG is the top-level
 * painter. After its early exits it draws the members, or hands arcs to PLOT_ARC. It then draws
 * joints, supports through PLOT_sup, labels, loads, dimensions and element numbers, and finally a
 * title for the current result view. PLOT_sup reads the shared support table Class1.Sn and
 * rebuilds Joi[].SUP, RES_SUP and Para_sup on every call; with Tr false it fills them without
 * drawing. lenth and PS_array are small geometry and array helpers.
 */
using SkiaSharp;
namespace RENNEREL

{public static partial class P
  {
    /// <summary>
    /// Classifies each support record by its three restraint codes and stores the result on its
    /// joint. Sn[0,i] is the joint number and Sn[1..3,i] are the codes. Going by the draw calls, -1
    /// gets a rigid symbol and -2 a spring (_k) symbol, with slot 1 paired with the horizontal
    /// symbol and slot 2 with the vertical one. The first matching branch wins, so (-1,-1,0) is
    /// taken by the type 4 branch.
    /// </summary>
    public static void PLOT_sup( SKCanvas canvas, bool Tr = true)
    {
      // FLAG is passed by ref to FIND_SUP_attri at the top of each iteration, so the FLAG > 1
      // tests below see whatever that call leaves; each branch then overwrites it with the
      // orientation code given to its draw routine.
      int FLAG = 0;
      // alph and kk live outside the loop and are not reset per record, so types 1, 6, 7 and 10,
      // which never assign them, store the values left by an earlier record. theta_old stays 0
      // throughout.
      double alph = 0, kk = 0, a = 0, b = 0, theta_old = 0;
      // Joints are 1-based and each is cleared to type 0 first, so a joint with no matching record
      // ends at 0; a joint named by two records keeps the type from the later one.
      for (int i = 1; i <= Class1.N_nod; i++)
      {
        Class1.Joi[i].SUP = 0;
      }
      int c_flag;
      c_flag = 0;
      for (int i = 1; i <= Class1.N_s; i++)
      {
        // a and b are passed by ref to this call for the joint of record i, and every orientation
        // choice below reads them afterwards.
        FIND_SUP_attri(Class1.Sn[0, i], ref FLAG, ref a, ref b, ref c_flag);
        // Codes (-1,-1,-1) give type 1.
        if ((Class1.Sn[1, i] == -1) & (Class1.Sn[2, i] == -1) & (Class1.Sn[3, i] == -1))
        {
          Class1.Joi[Class1.Sn[0, i]].SUP = 1;
          // Each branch allocates fresh arrays, so a joint keeps only its latest record.
          // RES_SUP[0] stays 0 and indices 1 to 3 copy the codes; Para_sup holds a, b, alph, kk,
          // and index 4 gets FLAG only in types 4, 6, 7, 12 and 13, staying 0 otherwise.
          Class1.Joi[Class1.Sn[0, i]].Para_sup =new double[5];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP = new int[4];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[1] = Class1.Sn[1, i];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[2] = Class1.Sn[2, i];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[3] = Class1.Sn[3, i];
          Class1.Joi[Class1.Sn[0, i]].Para_sup[0] = a;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[1] = b;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[2] = alph;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[3] = kk;

          // Para_sup already holds a and b from before this call, so only the drawing below sees
          // any change RO_sup makes through ref; it runs only when Flag_deformation is 1 and
          // N_P_nod is positive.
          if ((Class1.Flag_deformation == 1) & (Class1.N_P_nod > 0))
          {
            RO_sup(ref a, ref b, theta_old, i);
          }

          if (Tr)
          {
            // The base is drawn in the direction sico_alph(a, b).
            Draw_Sup_Base(canvas, Class1.PPP[Class1.Sn[0, i]],
              (float)sico_alph(a, b));
          }
        }

        else if (Class1.Sn[1, i] == -1 & Class1.Sn[2, i] == 0 & Class1.Sn[3, i] == 0)
        {
          // Codes (-1,0,0), type 2. alph is 5 when the incoming FLAG exceeds 1, else 0; FLAG then
          // becomes 0 for b <= 0 and 1 for positive b, so b = 0.5 gives FLAG 1.
          if (FLAG > 1)
          {
            alph = 5;
          }
          else
          {
            alph = 0;
          }

          if (b <= 0)
          {
            FLAG = 0;
          }
          else
          {
            FLAG = 1;
          }

          Class1.Joi[Class1.Sn[0, i]].SUP = 2;
          Class1.Joi[Class1.Sn[0, i]].Para_sup = new double[5];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP = new int[4];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[1] = Class1.Sn[1, i];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[2] = Class1.Sn[2, i];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[3] = Class1.Sn[3, i];
          Class1.Joi[Class1.Sn[0, i]].Para_sup[0] = a;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[1] = b;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[2] = alph;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[3] = kk;

          if (Tr)
          {
            draw_H_hingeSupport(canvas, new SKPoint(Class1.PPP[Class1.Sn[0, i]].X, Class1.PPP[Class1.Sn[0, i]].Y), FLAG, (int)alph);
          }
        }

        else if (Class1.Sn[1, i] == 0 & Class1.Sn[2, i] == -1 & Class1.Sn[3, i] == 0)
        {
          // Codes (0,-1,0), type 3: the type 2 pattern on kk and a. Only a exactly -1 sets FLAG 1
          // and flips kk, so an incoming FLAG of 2 with a = -1 yields kk = -5; a = -0.5 gives FLAG
          // 0.
          if (FLAG > 1)
          {
            kk = 5;
          }
          else
          {
            kk = 0;
          }

          if (a == -1)
          {
            FLAG = 1;
            kk = -kk;
          }
          else
          {
            FLAG = 0;
          }

          Class1.Joi[Class1.Sn[0, i]].SUP = 3;
          Class1.Joi[Class1.Sn[0, i]].Para_sup = new double[5];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP = new int[4];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[1] = Class1.Sn[1, i];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[2] = Class1.Sn[2, i];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[3] = Class1.Sn[3, i];
          Class1.Joi[Class1.Sn[0, i]].Para_sup[0] = a;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[1] = b;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[2] = alph;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[3] = kk;

          if (Tr)
          {
            draw_V_hingeSupport(canvas, new SKPoint(Class1.PPP[Class1.Sn[0, i]].X, Class1.PPP[Class1.Sn[0, i]].Y), FLAG, (int)kk);
          }
        }

        else if ((Class1.Sn[1, i] == -1 | Class1.Sn[1, i] == -3 | Class1.Sn[1, i] == -4) &
          (Class1.Sn[2, i] == -1 | Class1.Sn[2, i] == -3 | Class1.Sn[2, i] == -4) & Class1.Sn[3, i] == 0)
        {
          // Type 4: both translational codes from {-1,-3,-4}, rotation code 0. With an incoming
          // FLAG above 1, kk is 5 and |a| exactly 1 selects FLAG 9, otherwise b >= 0 gives 1 and
          // negative b gives 0; alph is 0 here, so negating it leaves 0.
          if (FLAG > 1)
          {
            alph = 0;
            kk = 5;
            if (Math.Abs(a) == 1)
            {
              FLAG = 9;
            }
            else if (b >= 0)
            {
              FLAG = 1;
              alph = -alph;
            }
            else
            {
              FLAG = 0;
            }
          }
          else
          {
            alph = 0;
            kk = 0;
            if (b <= 0)
            {
              FLAG = 0;
            }
            else
            {
              FLAG = 1;
            }

            // Counts the elements at the joint whose c[2] is within eps of zero; the loop starts
            // at 1, so D[0] is not examined. Two or more override FLAG to 9 whatever b was, e.g. B
            // = 2 gives 9.
            int[] D = GET_ele_node(Class1.Sn[0, i], 0);
            int B = 0;
            for (int j = 1; j < D.Length; j++)
            {
              if (Math.Abs(Class1.Ele[D[j]].c[2]) < eps)
              {
                B += 1;
              }
            }

            if (B > 1)
            {
              FLAG = 9;
            }

          }

          Class1.Joi[Class1.Sn[0, i]].SUP = 4;
          Class1.Joi[Class1.Sn[0, i]].Para_sup = new double[5];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP = new int[4];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[1] = Class1.Sn[1, i];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[2] = Class1.Sn[2, i];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[3] = Class1.Sn[3, i];
          Class1.Joi[Class1.Sn[0, i]].Para_sup[0] = a;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[1] = b;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[2] = alph;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[3] = kk;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[4] = FLAG;
          if (Tr)
          {
            draw_Hinge_Support(canvas, new SKPoint(Class1.PPP[Class1.Sn[0, i]].X, Class1.PPP[Class1.Sn[0, i]].Y), FLAG, (int)alph, (int)kk);
          }
        }

        else if (Class1.Sn[1, i] == -1 && Class1.Sn[2, i] == -1 && Class1.Sn[3, i] == -2)
        {
          // Codes (-1,-1,-2), type 5. Without an incoming FLAG above 1 the tests run in order: a =
          // 0 gives 1, a = -1 gives 2, b = -1 gives 0, |b| > |a| gives 0, else the sign of a picks
          // 1 or 2. a = 0.6, b = 0.8 gives 0; a = -0.8, b = 0.6 gives 2.
          if (FLAG > 1)
          {
            alph = 0;
            kk = 5;
            if (Math.Abs(a) == 1)
            {
              FLAG = 9;
            }
            else if (a >= 0)
            {
              FLAG = 0;
              alph = -alph;
            }
            else
            {
              FLAG = 1;
            }
          }
          else
          {
            alph = 0;
            kk = 0;
            if (a == 0)
            {
              FLAG = 1;
            }
            else if (a == -1)
            {
              FLAG = 2;
            }
            else if (b == -1)
            {
              FLAG = 0;
            }
            else if (Math.Abs(b) > Math.Abs(a))
            {
              FLAG = 0;
            }
            else if (a > 0)
            {
              FLAG = 1;
            }
            else if (a < 0)
            {
              FLAG = 2;
            }
          }

          Class1.Joi[Class1.Sn[0, i]].SUP = 5;
          Class1.Joi[Class1.Sn[0, i]].Para_sup = new double[5];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP = new int[4];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[1] = Class1.Sn[1, i];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[2] = Class1.Sn[2, i];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[3] = Class1.Sn[3, i];
          Class1.Joi[Class1.Sn[0, i]].Para_sup[0] = a;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[1] = b;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[2] = alph;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[3] = kk;

          if (Tr)
          {
            draw_Hinge_k(canvas, new SKPoint(Class1.PPP[Class1.Sn[0, i]].X, Class1.PPP[Class1.Sn[0, i]].Y), 0, (int)alph, (int)kk);
          }
        }

        else if (Class1.Sn[1, i] == -1 && Class1.Sn[2, i] == 0 && Class1.Sn[3, i] == -1)
        {
          // Codes (-1,0,-1), type 6: b >= 0 picks FLAG 1, so b = 0 counts with the positive side
          // here, unlike the b <= 0 test of types 2 and 9.
          if (b >= 0)
          {
            FLAG = 1;
          }
          else
          {
            FLAG = 0;
          }

          Class1.Joi[Class1.Sn[0, i]].SUP = 6;
          Class1.Joi[Class1.Sn[0, i]].Para_sup = new double[5];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP = new int[4];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[1] = Class1.Sn[1, i];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[2] = Class1.Sn[2, i];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[3] = Class1.Sn[3, i];
          Class1.Joi[Class1.Sn[0, i]].Para_sup[0] = a;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[1] = b;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[2] = alph;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[3] = kk;

          Class1.Joi[Class1.Sn[0, i]].Para_sup[4] = FLAG;
          if (Tr)
          {
            draw_H_OriSupport(canvas, new SKPoint(Class1.PPP[Class1.Sn[0, i]].X, Class1.PPP[Class1.Sn[0, i]].Y), FLAG);
          }
        }

        else if (Class1.Sn[1, i] == 0 && Class1.Sn[2, i] == -1 && Class1.Sn[3, i] == -1)
        {
          // Codes (0,-1,-1), type 7: a >= 0 gives FLAG 0 and negative a gives 1.
          if (a >= 0)
          {
            FLAG = 0;
          }
          else
          {
            FLAG = 1;
          }

          Class1.Joi[Class1.Sn[0, i]].SUP = 7;
          Class1.Joi[Class1.Sn[0, i]].Para_sup = new double[5];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP = new int[4];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[1] = Class1.Sn[1, i];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[2] = Class1.Sn[2, i];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[3] = Class1.Sn[3, i];
          Class1.Joi[Class1.Sn[0, i]].Para_sup[0] = a;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[1] = b;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[2] = alph;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[3] = kk;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[4] = FLAG;
          if (Tr)
          {
            draw_V_OriSupport(canvas, new SKPoint(Class1.PPP[Class1.Sn[0, i]].X, Class1.PPP[Class1.Sn[0, i]].Y), FLAG);
          }
        }

        else if (Class1.Sn[1, i] == 0 && Class1.Sn[2, i] == -2 && Class1.Sn[3, i] == 0)
        {
          // Codes (0,-2,0), type 8: the spring counterpart of type 3, with the same kk and FLAG
          // rules.
          if (FLAG > 1)
          {
            kk = 5;
          }
          else
          {
            kk = 0;
          }

          if (a == -1)
          {
            FLAG = 1;
            kk = -kk;
          }
          else
          {
            FLAG = 0;
          }

          Class1.Joi[Class1.Sn[0, i]].SUP = 8;
          Class1.Joi[Class1.Sn[0, i]].Para_sup = new double[5];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP = new int[4];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[1] = Class1.Sn[1, i];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[2] = Class1.Sn[2, i];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[3] = Class1.Sn[3, i];
          Class1.Joi[Class1.Sn[0, i]].Para_sup[0] = a;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[1] = b;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[2] = alph;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[3] = kk;
          if (Tr)
          {
            draw_V_hingeSupport_k(canvas, new SKPoint(Class1.PPP[Class1.Sn[0, i]].X, Class1.PPP[Class1.Sn[0, i]].Y), FLAG, (int)kk);
          }
        }

        else if (Class1.Sn[1, i] == -2 && Class1.Sn[2, i] == 0 && Class1.Sn[3, i] == 0)
        {
          // Codes (-2,0,0), type 9: the spring counterpart of type 2, with the same alph and FLAG
          // rules.
          if (FLAG > 1)
          {
            alph = 5;
          }
          else
          {
            alph = 0;
          }

          if (b <= 0)
          {
            FLAG = 0;
          }
          else
          {
            FLAG = 1;
          }

          Class1.Joi[Class1.Sn[0, i]].SUP = 9;
          Class1.Joi[Class1.Sn[0, i]].Para_sup = new double[5];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP = new int[4];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[1] = Class1.Sn[1, i];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[2] = Class1.Sn[2, i];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[3] = Class1.Sn[3, i];
          Class1.Joi[Class1.Sn[0, i]].Para_sup[0] = a;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[1] = b;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[2] = alph;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[3] = kk;

          if (Tr)
          {
            draw_H_hingeSupport_k(canvas, new SKPoint(Class1.PPP[Class1.Sn[0, i]].X, Class1.PPP[Class1.Sn[0, i]].Y), FLAG, (int)alph);
          }
        }

        else if (Class1.Sn[1, i] == 0 && Class1.Sn[2, i] == 0 && Class1.Sn[3, i] == -1)
        {
          // Codes (0,0,-1), type 10: only the third code is set and no FLAG is computed.
          Class1.Joi[Class1.Sn[0, i]].SUP = 10;
          Class1.Joi[Class1.Sn[0, i]].Para_sup = new double[5];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP = new int[4];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[1] = Class1.Sn[1, i];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[2] = Class1.Sn[2, i];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[3] = Class1.Sn[3, i];
          Class1.Joi[Class1.Sn[0, i]].Para_sup[0] = a;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[1] = b;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[2] = alph;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[3] = kk;
          // Drawn only when Tr is true and IS_DYN is false; the joint fields above are written
          // either way.
          if (Tr) if (!Class1.IS_DYN)
          {
            draw_R(canvas, new SKPoint(Class1.PPP[Class1.Sn[0, i]].X, Class1.PPP[Class1.Sn[0, i]].Y));
          }

        }

        else if (Class1.Sn[1, i] == -2 & Class1.Sn[2, i] == -2 & Class1.Sn[3, i] == 0)
        {
          // Codes (-2,-2,0), type 11: type 4 rules without the element count. Both spring symbols
          // are drawn with one FLAG.
          if (FLAG > 1)
          {
            alph = 0;
            kk = 5;
            if (Math.Abs(a) == 1)
            {
              FLAG = 9;
            }
            else if (b >= 0)
            {
              FLAG = 1;
              alph = -alph;
            }
            else
            {
              FLAG = 0;
            }
          }
          else
          {
            alph = 0;
            kk = 0;
            if (b <= 0)
            {
              FLAG = 0;
            }
            else
            {
              FLAG = 1;
            }
          }
          Class1.Joi[Class1.Sn[0, i]].SUP = 11;
          Class1.Joi[Class1.Sn[0, i]].Para_sup = new double[5];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP = new int[4];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[1] = Class1.Sn[1, i];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[2] = Class1.Sn[2, i];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[3] = Class1.Sn[3, i];
          Class1.Joi[Class1.Sn[0, i]].Para_sup[0] = a;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[1] = b;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[2] = alph;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[3] = kk;
          if (Tr) draw_V_hingeSupport_k(canvas, new SKPoint(Class1.PPP[Class1.Sn[0, i]].X, Class1.PPP[Class1.Sn[0, i]].Y), FLAG, (int)kk);
          if (Tr) draw_H_hingeSupport_k(canvas, new SKPoint(Class1.PPP[Class1.Sn[0, i]].X, Class1.PPP[Class1.Sn[0, i]].Y), FLAG, (int)alph);
        }

        else if (Class1.Sn[1, i] == -2 & Class1.Sn[2, i] == -1 & Class1.Sn[3, i] == 0)
        {

          // Codes (-2,-1,0), type 12: same orientation rules as type 11.
          if (FLAG > 1)
          {
            alph = 0;
            kk = 5;
            if (Math.Abs(a) == 1)
            {
              FLAG = 9;
            }
            else if (b >= 0)
            {
              FLAG = 1;
              alph = -alph;
            }
            else
            {
              FLAG = 0;
            }
          }
          else
          {
            alph = 0;
            kk = 0;
            if (b <= 0)
            {
              FLAG = 0;
            }
            else
            {
              FLAG = 1;
            }
          }

          Class1.Joi[Class1.Sn[0, i]].SUP = 12;
          Class1.Joi[Class1.Sn[0, i]].Para_sup = new double[5];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP = new int[4];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[1] = Class1.Sn[1, i];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[2] = Class1.Sn[2, i];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[3] = Class1.Sn[3, i];
          Class1.Joi[Class1.Sn[0, i]].Para_sup[0] = a;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[1] = b;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[2] = alph;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[3] = kk;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[4] = FLAG;
          // A rigid vertical symbol and a horizontal spring share the same FLAG. The SUP 13 branch
          // below pairs them the other way round.
          if (Tr) draw_V_hingeSupport(canvas, new SKPoint(Class1.PPP[Class1.Sn[0, i]].X, Class1.PPP[Class1.Sn[0, i]].Y), FLAG, (int)kk);
          if (Tr) draw_H_hingeSupport_k(canvas, new SKPoint(Class1.PPP[Class1.Sn[0, i]].X, Class1.PPP[Class1.Sn[0, i]].Y), FLAG, (int)alph);
        }

        else if (Class1.Sn[1, i] == -1 && Class1.Sn[2, i] == -2 && Class1.Sn[3, i] == 0)
        {
          // Codes (-1,-2,0), type 13: same rules again, with the rigid and spring symbols swapped
          // relative to type 12.
          if (FLAG > 1)
          {
            alph = 0;
            kk = 5;
            if (Math.Abs(a) == 1)
            {
              FLAG = 9;
            }
            else if (b >= 0)
            {
              FLAG = 1;
              alph = -alph;
            }
            else
            {
              FLAG = 0;
            }
          }
          else
          {
            alph = 0;
            kk = 0;
            if (b <= 0)
            {
              FLAG = 0;
            }
            else
            {
              FLAG = 1;
            }
          }

          Class1.Joi[Class1.Sn[0, i]].SUP = 13;
          Class1.Joi[Class1.Sn[0, i]].Para_sup = new double[5];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP = new int[4];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[1] = Class1.Sn[1, i];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[2] = Class1.Sn[2, i];
          Class1.Joi[Class1.Sn[0, i]].RES_SUP[3] = Class1.Sn[3, i];
          Class1.Joi[Class1.Sn[0, i]].Para_sup[0] = a;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[1] = b;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[2] = alph;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[3] = kk;
          Class1.Joi[Class1.Sn[0, i]].Para_sup[4] = FLAG;
          if (Tr) draw_V_hingeSupport_k(canvas, new SKPoint(Class1.PPP[Class1.Sn[0, i]].X, Class1.PPP[Class1.Sn[0, i]].Y), FLAG, (int)kk);
          if (Tr) draw_H_hingeSupport(canvas, new SKPoint(Class1.PPP[Class1.Sn[0, i]].X, Class1.PPP[Class1.Sn[0, i]].Y), FLAG, (int)alph);
        }

      }

    }
    /// <summary>
    /// Paints the model for one view chosen by NQM_flag. Flags 0 and 30 return at once, as do
    /// models with no elements or fewer than two nodes. load, AI, dime and ABC each switch a layer
    /// on when equal to 1.
    /// </summary>
    public static void Plot_BG(SKCanvas G,int load, int AI, int dime,int ABC)
    {
      if(NQM_flag == 0)
      {
        return;
      }
      if (Class1.N_ele == 0 | Class1.N_nod < 2)
      {
        return;
      }

      // XL and WL are never changed, so the title is always placed at canvas point (0, 0).
      double XL = 0, WL = 0;

      SKPoint point;
      point = new SKPoint();
      
      SKPaint pen;

      if (NQM_flag == 30)
      {
        return;
      }

      // Type_STR 11 hands member drawing to PLOT_ARC and 13 draws no members. Joints, supports and
      // labels below are still drawn for both.
      if (Class1.Type_STR == 11)
      {
        PLOT_ARC(G);
      }
      else if (Class1.Type_STR == 13)
      { }
      else
      {
        SKPath gra_2 = new SKPath();
        using SKPaint gra_1 = new SKPaint
        {
          Color = eCr,
          IsStroke = true,
          IsAntialias = true,
          StrokeWidth = 3
        };

        // Elements are 1-based; each is a straight line between the PPP positions of its II and JJ
        // joints. An element with SUP_add equal to 1 is never drawn.
        for (int i = 1; i <= Class1.N_ele; i++)
        {
          // Width is reset every pass because an element with EI -1 raises it to 5, which would
          // otherwise carry over to the next element.
          gra_1.StrokeWidth = 3;
          gra_2.Dispose();
          gra_2 = new SKPath();

          if (Class1.Ele[i].SUP_add != 1)
          {
            if (Class1.Ele[i].EI == -1)
            {
              gra_1.StrokeWidth = 5;
              G.DrawLine(Class1.PPP[Class1.Ele[i].II],
              Class1.PPP[Class1.Ele[i].JJ],gra_1);                  
            }
            else if (!Class1.Ele[i].NOT_show || ( NQM_flag != 1 && NQM_flag != 2 && NQM_flag != 3))
            {
              // Reached for elements not flagged NOT_show, or for any element when NQM_flag is not
              // 1, 2 or 3. Both branches draw the same line with the same paint.
              if ((Class1.IS_TRUSS) && (NQM_flag == 1) && NQM_SHOW.Clr)
              {
                G.DrawLine(Class1.PPP[Class1.Ele[i].II],
                Class1.PPP[Class1.Ele[i].JJ], gra_1);                  
              }
              else
              {
                G.DrawLine(Class1.PPP[Class1.Ele[i].II ],
                Class1.PPP[Class1.Ele[i].JJ],gra_1);
              }

            }

          }

        }
        G.DrawPath(gra_2, gra_1);
        gra_2.Dispose();
      }

      // Call order sets layering: each later layer paints over the earlier ones.
      plot_joint(G, true);
      // Supports are drawn, and joint support data rebuilt, only when NQM_SHOW.Sup_show is false.
      if (!NQM_SHOW.Sup_show)
      {
        PLOT_sup(G, true);
      }

      if (ABC == 1)
      {
        plot_ABC(G);
      }
      if (load == 1)
      {
        draw_Force_joint(G);
        draw_element_load(G, 0);
      }

      if (dime == 1)
      {
        plot_dim_XY(G);
      }
      // Element numbers are skipped for Type_STR 12 even when AI is 1.
      if (AI == 1 && Class1.Type_STR != 12)
      {
        plot_ELE(G, 1);
      }

      point = new SKPoint((float)XL, (float)WL);
      // A stroke paint makes DrawText render outlined glyphs; anti-aliasing is off.
      pen = new SKPaint
      {
        Color = eCr,
        IsStroke = true,
        IsAntialias = false,
        StrokeWidth = 2
      };

      // Title: -2 gives FR, 1 FN, 2 FQ, 3 M, 4 Deformation; any other value draws no title.
      switch (NQM_flag)
      {
        case -2:
          G.DrawText("FR", point, pen);
          break;
        case 0:
          break;
        case 1:
          string tr;
          tr = "FN";
          // For Type_STR 12 with PARA_CHAR[4] equal to FP or F, the suffix replaces any unit and
          // the case ends early, so FP gives FN(*FP).
          if (Class1.Type_STR == 12)
          {
            if (Class1.PARA_CHAR[4] == "FP" || Class1.PARA_CHAR[4] == "F")
            {
              if (Class1.PARA_CHAR[4] == "FP")
              {
                tr = tr + "(*FP)";
              }
              else
              {
                tr = tr + "(*F)";
              }
              G.DrawText(tr, point, pen);
              break;
            }
          }
          
          // With SMBL set, Unit_flag forces kN, else a non-empty Unit[1] is used, so Unit[1] = N
          // gives FN(×N). Otherwise the bare FN is drawn.
          if (NQM_SHOW.SMBL)
          {
            if (Class1.Unit_flag)
            {
              tr = "FN(×kN)";
            }
            else if (Class1.Unit[1] != "")
            {
              tr = "FN(×" + Class1.Unit[1] + ")";
            }
          }
          
          G.DrawText(tr, point, pen);
          break;

        case 2:
          tr = "FQ";
          
          if (Class1.Type_STR == 12)
          {
            if (Class1.PARA_CHAR[4] == "FP" || Class1.PARA_CHAR[4] == "F")
            {
              if (Class1.PARA_CHAR[4] == "FP")
              {
                tr = tr + "(*FP)";
              }
              else
              {
                tr = tr + "(*F)";
              }
              G.DrawText(tr, point, pen);
              break;
            }

          }
          
          // Same unit rule as FN, also taken from Unit[1].
          if (NQM_SHOW.SMBL)
          {
            if (Class1.Unit_flag)
            {
              tr = "FQ(×kN)";
            }
            else if (Class1.Unit[1] != "")
            {
              tr = "FQ(×" + Class1.Unit[1] + ")";
            }
          }

          G.DrawText(tr, point, pen);
          break;

        case 3:

          tr = "M";
          if (Class1.Type_STR == 12)
          {
            // The moment suffix also needs a non-empty PARA_CHAR[1]: PARA_CHAR[4] = F and
            // PARA_CHAR[1] = l give M(*Fl). An empty PARA_CHAR[1] falls through to the unit rule.
            if (Class1.PARA_CHAR[4] == "FP" || Class1.PARA_CHAR[4] == "F")
            {
              if ((Class1.PARA_CHAR[1] != ""))
              {
                if (Class1.PARA_CHAR[4] == "FP")
                {
                  tr = tr + "(*FP" + Class1.PARA_CHAR[1] + ")";
                }
                else
                {
                  tr = tr + "(*F" + Class1.PARA_CHAR[1] + ")";
                }
                G.DrawText(tr, point, pen);
                break;
              }
            }
          }
          
          // Moments use kN.m and Unit[2] in place of kN and Unit[1].
          if (NQM_SHOW.SMBL)
          {
            if (Class1.Unit_flag)
            {
              tr = "M(×kN.m)";
            }
            else if (Class1.Unit[2] != "")
            {
              tr = "M(×" + Class1.Unit[2] + ")";
            }
          }

          G.DrawText(tr, point, pen);
          break;
        case 4:
          G.DrawText("Deformation",point,pen);
          break;
      }
      // Disposing pen at the end releases the title paint.
      pen.Dispose();
    }
    /// <summary>
    /// Euclidean distance computed in double and narrowed to float; (0, 0) to (3, 4) gives 5.
    /// </summary>
    public static float lenth(float x1, float y1, float x2, float y2)
    {
      return ((float)Math.Sqrt(((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2))));
    }
    /// <summary>
    /// Same distance for two SKPoints.
    /// </summary>
    public static float lenth(SKPoint P1, SKPoint P2)
    {
      return ((float)Math.Sqrt((P1.X - P2.X) * (P1.X - P2.X) + (P1.Y - P2.Y) * (P1.Y - P2.Y)));
    }

    /// <summary>
    /// Sorts d ascending and removes duplicates, keeping each value once. d is ref and resized, so
    /// the caller's variable ends up on the shortened array, which is also returned. An empty array
    /// throws at d[^1].
    /// </summary>
    public static int[] PS_array(ref int[] d)
    {
      Array.Sort(d);
      // temp is one more than the largest value, so it never matches a genuine entry and serves as
      // a mark for duplicates. For {3,1,3,2,1}: sorted {1,1,2,3,3}, temp 4, marking gives
      // {1,4,2,3,4} with l = 2.
      int temp = (d[^1]) + 1, l;
      l = 0; for (int i = 0; i <= d.Length - 1; i++)
      {
        for (int j = i + 1; j <= d.Length - 1; j++)
        {
          // The d[i] != temp check stops a marked entry from matching later marks and inflating l.
          if (d[i] == d[j] && d[i] != temp)
          {
            d[j] = temp;
            l += 1;
          }
        }
      }
      // Keeps the unmarked entries in sorted order; the example gives n = {1,2,3}.
      int[] n = new int[d.Length - l];
      l = 0;
      for (int i = 0; i <= d.Length - 1; i++)
      {
        if (d[i] != temp)
        {
          n[l] = d[i];
          l += 1;
        }
      }
      // Array.Resize rebinds d to an array of the new length, then the loop copies n into it.
      Array.Resize(ref d, n.Length);
      for (int j = 0; j <= d.Length - 1; j++)
      {
        d[j] = n[j];
      }

      return d;
    }
  }
}
