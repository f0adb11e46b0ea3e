/*
 * Works out which way a support symbol should face at a node and draws hinge-support glyphs on a
 * SkiaSharp canvas. FIND_SUP_attri turns the members meeting at a node into a direction (si, co)
 * that points out of the node, away from the members. Support rows in Sn can then override that
 * direction, and short probe segments that no member crosses set a free-side code ORI. RO_sup
 * turns a support direction by the end rotation stored in Ele[].Deformation_RO. The draw methods
 * build each glyph from fixed pixel offsets, using Draw_Sup_Base for the base and draw_joint for
 * the pins. Everything reads the static model arrays from Class1, so they must be filled before
 * any call.
 */
using SkiaSharp;
using static RENNEREL.Class1;

namespace RENNEREL
{
	public static partial class P

	{
		/// <summary>
		/// Sets the support direction (si, co) at <paramref name="node"/> from the members meeting
		/// there, memberCount to the member count from GET_ele_node(node, 5) minus one, and ORI to a
		/// free side (0 left, 1 right, 2 up, 3 down) or -1 when none is found.
		/// </summary>
		public static void FIND_SUP_attri(int node, ref int memberCount, ref double si, ref double co, ref int ORI)
		{
			// ORI changes only in the probe branch further down. Callers therefore get -1 unless a
			// support row at this node has its first two codes negative, its third code zero, and
			// a clear probe pair is found.
			ORI = -1;
			int i, j;
			int AA = 0;
			int BB = 0;
			int jk, jj;
			double AL = 0;
			double max = 0;
			double n1, n2, n3, n4;
			// Placeholders only; the default branch resizes them to memberCount + 1 so that index
			// 1..memberCount lines up with et.
			double[] s = new double[1];
			double[] c = new double[1];
			// The arrays returned by GET_ele_node are 1-based with slot 0 unused, so Length - 1 is
			// the number of members.
			int[] et = GET_ele_node(node, 5);//5 : N_ele
			memberCount = et.Length - 1;
			switch (memberCount)
			{
				// When the first query finds no members, the code retries with mode 0. With no
				// members at all the direction is (0, 1), with one member it is that member's
				// outward direction, and with several SC_M_bar_j decides.
				case 0:
					et = GET_ele_node(node, 0);
					if (et.Length - 1 <= 1)
					{

						if (et.Length - 1 == 0)
						{
							si = 0.0; co = 1.0;
						}
						else
						{
							si = Ele[et[1]].c[0]; co = Ele[et[1]].c[1];
							if (node == Ele[et[1]].II) { si *= -1.0; co *= -1.0; }
						}
					}
					else
					{
						SC_M_bar_j(node, et, ref si, ref co);
					}
					break;
				case 1:
					si = Ele[et[1]].c[0]; co = Ele[et[1]].c[1];
					if (node == Ele[et[1]].II) { si *= -1.0; co *= -1.0; }
					break;
				// With two members the result is the bisector of their two outward angles.
				case 2:
					n1 = Ele[et[1]].c[0]; n2 = Ele[et[1]].c[1];
					n3 = Ele[et[2]].c[0]; n4 = Ele[et[2]].c[1];
					if (Ele[et[1]].II == node) { n1 *= -1.0; n2 *= -1.0; }
					if (Ele[et[2]].II == node) { n3 *= -1.0; n4 *= -1.0; }
					sico_alph(n1, n2, ref AL);
					sico_alph(n3, n4, ref max);
					//
					if (Math.Abs(AL - max) > 180.0)
					{
						// This wraps one angle so that the mean takes the short way round. For
						// example, AL = 350 and max = 10 differ by 340, so max becomes 370, the
						// mean is 360 and the result is 0° rather than 180°.
						if (AL > max) max += 360.0; else AL += 360.0;
					}
					si = Math.Sin((AL + max) / 2.0 * Math.PI / 180.0);
					co = Math.Cos((AL + max) / 2.0 * Math.PI / 180.0);
					//
					break;
				// With three or more members the code finds the pair with the widest angular gap.
				// If the other members fall on both sides of the first member of that pair, the
				// direction is (0, 1); otherwise it is the bisector of the pair.
				default:
					{
						double[] x = new double[memberCount + 1];
						double[] y = new double[memberCount + 1];
						double[] al = new double[memberCount + 1];
						s = new double[memberCount + 1];
						c = new double[memberCount + 1];
						for (i = 1; i <= memberCount; i++)
						{
							s[i] = Ele[et[i]].c[0]; c[i] = Ele[et[i]].c[1];
							if (node == Ele[et[i]].II) { s[i] *= -1.0; c[i] *= -1.0; }
							sico_alph(s[i], c[i], ref al[i]);
						}

						for (i = 1; i <= memberCount; i++)
						{
							for (j = 1; j <= memberCount; j++)
							{
								if (j != i)
								{
									AL = Math.Abs(al[i] - al[j]);
									// Folds each gap into 0..180, so angles of 10 and 350 give a
									// gap of 20, not 340. The strict > keeps the first pair found
									// when gaps tie.
									if (AL > 180.0) { AL = 360.0 - AL; }
									if (AL > max) { AA = i; BB = j; max = AL; }
								}
							}
						}
						jk = 0; jj = 0;
						for (i = 1; i <= memberCount; i++)
						{
							if (i != AA)
							{
								// Each member is turned by -al[AA] through Tran_sc; jk counts the
								// results with positive x and jj those with negative x. Members
								// with x exactly 0 are counted on neither side.
								Tran_sc(s[i], c[i], -al[AA], ref x[i], ref y[i]);
								if (x[i] > 0) jk += 1;
								else if (x[i] < 0) jj += 1;
							}
						}
						// Members on both sides mean there is no single open sector, so the fixed
						// direction (0, 1) is used.
						if (jk > 0 && jj > 0) { si = 0.0; co = 1.0; }
						else
						{
							// Same 360° wrap as in the two-member case, so that the bisector falls
							// inside the wide gap.
							if (Math.Abs(al[AA] - al[BB]) > 180.0)
							{
								if (al[AA] > al[BB]) al[BB] += 360.0;
								else al[AA] += 360.0;
							}
							si = Math.Sin((al[AA] + al[BB]) / 2.0 * Math.PI / 180.0);
							co = Math.Cos((al[AA] + al[BB]) / 2.0 * Math.PI / 180.0);
						}
						break;
					}
			}
			//
			for (int i2 = 1; i2 <= N_s; i2++)
			{
				// Only support rows at this node override the result.
				if (Sn[0, i2] == node)
				{
					// A row with only its first code negative can change the direction only
					// through the X_max rule. It never sets ORI.
					if (Sn[1, i2] < 0 && Sn[2, i2] == 0 && Sn[3, i2] == 0)
					{
						// When the model has width, a node on X_max gets the direction (0, 1);
						// eps is the tolerance on that match.
						if (X_max > X_min + 0.001)
						{
							if (Math.Abs(PPP[node].X - X_max) < eps) { si = 0.0; co = 1.0; }
						}
					}
					else if (Sn[1, i2] < 0 && Sn[2, i2] < 0 && Sn[3, i2] == 0)
					{
						// With the first two codes negative, the same X_max rule applies, and then
						// the node is probed for a free side.
						if (X_max > X_min + 0.001)
						{
							if (Math.Abs(PPP[node].X - X_max) < eps) { si = 0.0; co = 1.0; }
						}
						// P_XY[node] is read here and then used for the node position when testing
						// the probe segments below.
						_ = P_XY[node];
						// Mode 0 lists every element at the node. Each one is tested against the
						// probe segments.
						int[] eleArray = GET_ele_node(node, 0);//0:snid, all-elements

						// Horizontal probes one unit to the left (index 0) and one unit to the
						// right (index 1) of P_XY[node].
						SizeF[] norDes =
						{ new SizeF(-1, 0), new SizeF(1, 0)  };

						// Vertical probes at Y + 1 (index 0) and Y - 1 (index 1).
						SizeF[] artDes =
						{  new SizeF(0, 1) , new SizeF(0, -1)  };

						for (int for0 = 0; for0 <= 1; for0++)
						{
							float X1, X2, Y1, Y2;
							float startX, startY, endX, endY;
							// The horizontal segment always runs from its smaller X to its larger
							// X, whichever side is probed.
							if (norDes[for0].Width > 0)      //right
							{
								startX = P_XY[node].X; startY = P_XY[node].Y;
								endX = P_XY[node].X + norDes[for0].Width; endY = P_XY[node].Y + norDes[for0].Height;
							}
							else //left
							{
								startX = P_XY[node].X + norDes[for0].Width; startY = P_XY[node].Y + norDes[for0].Height;
								endX = P_XY[node].X; endY = P_XY[node].Y;
							}
							bool Isover = false;
							for (int e0 = 1; e0 < eleArray.Length; e0++)
							{
								// Mode 1 gives the element's end coordinates. One crossing is
								// enough to mark the probe as blocked.
								endxy_xy(out X1, out Y1, out X2, out Y2, eleArray[e0], 1);
								if (IS_OV_2_line(startX, startY, endX, endY, X1, Y1, X2, Y2))
								{
									Isover = true;
									break;
								}
							}

							// The vertical probes are tried only when the horizontal probe on this
							// side is clear.
							if (!Isover)
							{
								for (int for1 = 0; for1 <= 1; for1++)
								{
									// In both vertical branches the segment starts at the end with
									// the larger Y.
									if (artDes[for1].Height > 0)  //up
									{
										startX = P_XY[node].X + artDes[for1].Width; startY = P_XY[node].Y + artDes[for1].Height;
										endX = P_XY[node].X; endY = P_XY[node].Y;
									}
									else //down
									{
										startX = P_XY[node].X; startY = P_XY[node].Y;
										endX = P_XY[node].X + artDes[for1].Width; endY = P_XY[node].Y + artDes[for1].Height;
									}

									Isover = false;
									for (int e0 = 1; e0 < eleArray.Length; e0++)  //for judge the elements are intersect with artDes
									{
										endxy_xy(out X1, out Y1, out X2, out Y2, eleArray[e0], 1);
										if (IS_OV_2_line(startX, startY, endX, endY, X1, Y1, X2, Y2))
										{
											Isover = true;
											break;
										}
									}

									if (!Isover)
									{
										// The value 4 never survives, because the four if branches
										// below cover every (for0, for1) pair.
										int direct = 4;    //calculate direction of the nodes left; right; up; down;

										// The code is 0 for (left, Y + 1), 1 for (right, Y + 1), 2
										// for (left, Y - 1) and 3 for (right, Y - 1).
										if (for0 == 0 && for1 == 0) { direct = 0; } //left
										else if (for0 == 1 && for1 == 0) { direct = 1; } //right
										else if (for0 == 0 && for1 == 1) { direct = 2; } //up
										else if (for0 == 1 && for1 == 1) { direct = 3; } //down
										// Later clear pairs overwrite earlier ones, so the last
										// clear pair in loop order wins. If only the right probe
										// and the Y - 1 probe are clear, ORI ends as 3.
										ORI = direct;
									}//end hor/ver are not over element judging
								}
							} //end hor/ver are not over element judging

						}
					}
				}
			}
		}

		private static void RO_sup(ref double si, ref double co, double alph, int I)
		{
			int i, k = 0;
			sico_alph(si, co, ref alph);
			for (i = 1; i <= N_ele; i++)
			{
				if (Ele[i].II == Sn[0, I])
				{
					k = 0;
					break;
				}
				else if (Ele[i].JJ == Sn[0, I])
				{
					k = 1;
					break;
				}
				else if (i == N_ele)
				{
					// No element touches the support node, so si and co stay as they were.
					return;
				}
			}
			for (int a = 1; a <= N_P_nod; a++)
			{
				if (Pnod[a].Nod == Sn[0, I] && Pnod[a].Ori == 3)
				{
					si = Math.Sin(alph * Math.PI / 180.0 + Math.Atan(Ele[i].Deformation_RO[k]));
					co = Math.Cos(alph * Math.PI / 180.0 + Math.Atan(Ele[i].Deformation_RO[k]));
				}
			}
		}
		/// <summary>
		/// Draws a two-leg hinge support at PP shifted by (Dx, Dy). For ori 0 the base is below the
		/// node, for ori 1 it is to the left and for ori 2 it is to the right. Any other ori draws
		/// nothing.
		/// </summary>
		private static void draw_Hinge_k(SKCanvas canvas, SKPoint PP, int ori, int Dx, int Dy)
		{

			using (SKPaint paint = new SKPaint
			{
				Color = sCr,
				IsStroke = true,
				IsAntialias = false,
				StrokeWidth = 2

			})
			{
				float X, Y;
				SKPoint PC = new SKPoint(), pN = new SKPoint();
				X = PP.X + Dx;
				Y = PP.Y + Dy;
				PC.X = X;
				PC.Y = Y;
				pN = PC;
				switch (ori)
				{
					// The base line lies 16 px below the node. Slanted legs run down to X ± 7, and
					// a 26 px bar sits across the top.
					case 0:
						PC.X = X;
						PC.Y = Y + 16;
						Draw_Sup_Base(canvas, PC, (float)sico_alph(1, 0));
						canvas.DrawLine(X - 13, Y + 16, X + 13, Y + 16, paint);      //  down line
						canvas.DrawLine(X, Y, X + 7, Y + 16, paint);                 // rigth hinge
						canvas.DrawLine(X, Y, X - 7, Y + 16, paint);                    //left line  
						canvas.DrawLine(X - 13, Y, X + 13, Y, paint);                   // upper line

						// A zigzag climbs from (X - 7, Y + 16) to Y: 5 + 2 + 2 + 2 + 5 = 16 px
						// upward, swinging 3 px either side of the leg.
						PC.X = X - 7;
						pN = PC;
						pN.Y -= 5;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.X = pN.X - 3;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.X = pN.X + 6;
						pN.Y = pN.Y - 2;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.X = pN.X - 6;
						pN.Y = pN.Y - 2;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.X = pN.X + 6;
						pN.Y = pN.Y - 2;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.X = pN.X - 3;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y - 5;
						canvas.DrawLine(pN, PC, paint);

						// The same zigzag is drawn on the right leg, starting at (X + 7, Y + 16).
						PC.X = X + 7;
						PC.Y = Y + 16;
						pN = PC;
						pN.Y -= 5;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.X = pN.X - 3;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.X = pN.X + 6;
						pN.Y = pN.Y - 2;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.X = pN.X - 6;
						pN.Y = pN.Y - 2;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.X = pN.X + 6;
						pN.Y = pN.Y - 2;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.X = pN.X - 3;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y - 5;
						canvas.DrawLine(pN, PC, paint);
						// Pins go at both leg feet and just below the node at (X, Y + 3).
						draw_joint(canvas, new SKPoint(X - 7, Y + 16));
						draw_joint(canvas, new SKPoint(X + 7, Y + 16));
						draw_joint(canvas, new SKPoint(X, Y + 3));
						break;
					// This is case 0 turned sideways: the base bar is at X - 16, the slanted lines
					// meet at (X - 3, Y), and the zigzags run 16 px in X at Y ± 7.
					case 1:
						PC.X = X - 16;
						PC.Y = Y;
						Draw_Sup_Base(canvas, PC, (float)sico_alph(0, -1));
						canvas.DrawLine(X - 13, Y + 7, X - 3, Y, paint);
						canvas.DrawLine(X - 13, Y - 7, X - 3, Y, paint);
						canvas.DrawLine(X - 16, Y - 13, X - 16, Y + 13, paint);
						canvas.DrawLine(X, Y - 13, X, Y + 13, paint);

						PC.Y = Y - 7;
						pN = PC;
						pN.X = pN.X + 5;

						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y -= 3;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y + 6;
						pN.X = pN.X + 2;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y - 6;
						pN.X = pN.X + 2;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y + 6;
						pN.X = pN.X + 2;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y - 3;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.X = pN.X + 5;
						canvas.DrawLine(pN, PC, paint);

						PC.Y = Y + 7;
						PC.X = X - 16;
						pN = PC;
						pN.X = pN.X + 5;

						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y -= 3;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y + 6;
						pN.X = pN.X + 2;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y - 6;
						pN.X = pN.X + 2;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y + 6;
						pN.X = pN.X + 2;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y - 3;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.X = pN.X + 5;
						canvas.DrawLine(pN, PC, paint);


						draw_joint(canvas, new SKPoint(X - 16, Y - 7));
						draw_joint(canvas, new SKPoint(X - 16, Y + 7));
						draw_joint(canvas, new SKPoint(X - 3, Y));
						break;
					// Mirror of case 1, with the base bar at X + 16 and the zigzags running toward
					// X.
					case 2:
						PC.X = X + 16;
						PC.Y = Y;
						Draw_Sup_Base(canvas, PC, (float)sico_alph(0, 1));
						canvas.DrawLine(X + 13, Y + 7, X + 3, Y, paint);
						canvas.DrawLine(X + 13, Y - 7, X + 3, Y, paint);
						canvas.DrawLine(X + 16, Y - 13, X + 16, Y + 13, paint);
						canvas.DrawLine(X, Y - 13, X, Y + 13, paint);

						PC.Y = Y - 7;
						pN = PC;
						pN.X = pN.X - 5;

						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y -= 3;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y + 6;
						pN.X = pN.X - 2;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y - 6;
						pN.X = pN.X - 2;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y + 6;
						pN.X = pN.X - 2;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y - 3;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.X = pN.X - 5;
						canvas.DrawLine(pN, PC, paint);

						PC.Y = Y + 7;
						PC.X = X + 16;
						pN = PC;
						pN.X = pN.X - 5;

						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y -= 3;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y + 6;
						pN.X = pN.X - 2;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y - 6;
						pN.X = pN.X - 2;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y + 6;
						pN.X = pN.X - 2;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y - 3;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.X = pN.X - 5;
						canvas.DrawLine(pN, PC, paint);

						draw_joint(canvas, new SKPoint(X + 16, Y - 7));
						draw_joint(canvas, new SKPoint(X + 16, Y + 7));
						draw_joint(canvas, new SKPoint(X + 3, Y));
						break;
				}

			}

		}

		/// <summary>
		/// Draws one vertical zigzag link from (X, Y + Dy) to a base 16 px away, with a 26 px base
		/// line and pins at both ends. Any other Ori draws nothing.
		/// </summary>
		public static void draw_V_hingeSupport_k(SKCanvas canvas, SKPoint PcP, int Ori, int Dy)
		{
			//Ori  0 H-Support down; 1 H-Support up
			using (SKPaint paint = new SKPaint
			{
				Color = sCr,

				IsStroke = true,
				IsAntialias = false,
				StrokeWidth = 2

			})
			{
				float X, Y;
				SKPoint PC = new SKPoint(), pN = new SKPoint();
				X = PcP.X;
				Y = PcP.Y + Dy;
				PC.X = X;
				PC.Y = Y;
				switch (Ori)
				{
					case 0:
						// The zigzag rises 16 px from the base back to Y, offset 3 px either side
						// of X.
						PC.Y = Y + 16;
						Draw_Sup_Base(canvas, PC, (float)sico_alph(1, 0));
						pN = PC;
						pN.Y -= 5;
						canvas.DrawLine(PC, pN, paint);
						PC = pN;
						pN.X = pN.X - 3;
						canvas.DrawLine(PC, pN, paint);
						PC = pN;
						pN.X = pN.X + 6;
						pN.Y = pN.Y - 2;
						canvas.DrawLine(PC, pN, paint);
						PC = pN;
						pN.X = pN.X - 6;
						pN.Y = pN.Y - 2;
						canvas.DrawLine(PC, pN, paint);
						PC = pN;
						pN.X = pN.X + 6;
						pN.Y = pN.Y - 2;
						canvas.DrawLine(PC, pN, paint);
						PC = pN;
						pN.X = pN.X - 3;
						canvas.DrawLine(PC, pN, paint);
						PC = pN;
						pN.Y = pN.Y - 5;
						canvas.DrawLine(PC, pN, paint);
						PC = pN;
						canvas.DrawLine(X - 13, Y + 16, X + 13, Y + 16, paint);
						draw_joint(canvas, new SKPoint(X, Y + 16));
						draw_joint(canvas, new SKPoint(X, Y));
						break;
					case 1:
						// Mirror of case 0: the base is 16 px above the node and the steps go
						// downward.
						PC.Y = Y - 16;
						Draw_Sup_Base(canvas, PC, (float)sico_alph(-1, 0));
						pN = PC;
						pN.Y += 5;
						canvas.DrawLine(PC, pN, paint);
						PC = pN;
						pN.X = pN.X - 3;
						canvas.DrawLine(PC, pN, paint);
						PC = pN;
						pN.X = pN.X + 6;
						pN.Y = pN.Y + 2;
						canvas.DrawLine(PC, pN, paint);
						PC = pN;
						pN.X = pN.X - 6;
						pN.Y = pN.Y + 2;
						canvas.DrawLine(PC, pN, paint);
						PC = pN;
						pN.X = pN.X + 6;
						pN.Y = pN.Y + 2;
						canvas.DrawLine(PC, pN, paint);
						PC = pN;
						pN.X = pN.X - 3;
						canvas.DrawLine(PC, pN, paint);
						PC = pN;
						pN.Y = pN.Y + 5;
						canvas.DrawLine(PC, pN, paint);
						PC = pN;
						canvas.DrawLine(X - 13, Y - 16, X + 13, Y - 16, paint);
						draw_joint(canvas, new SKPoint(X, Y - 16));
						draw_joint(canvas, new SKPoint(X, Y));
						break;
				}
			}
		}

		/// <summary>
		/// Draws one horizontal zigzag link to a base 16 px to the side. The node point first moves
		/// Dx pixels toward that side, so the pins land at the shifted X and at X ∓ 16. Any other
		/// ori draws nothing.
		/// </summary>
		public static void draw_H_hingeSupport_k(SKCanvas canvas, SKPoint PcP, int ori, int Dx)
		{
			//Ori 0 Left;1 Right
			using (SKPaint paint = new SKPaint
			{
				Color = sCr,

				IsStroke = true,
				IsAntialias = false,
				StrokeWidth = 2

			})
			{
				float X, Y;
				SKPoint PC = new SKPoint(), pN = new SKPoint();  //pn is next point of pc
				X = PcP.X;
				Y = PcP.Y;
				PC = PcP;
				switch (ori)
				{
					case 0:
						// Ori 0 moves the node left by Dx; the zigzag then runs 16 px rightward
						// from the base bar at X - 16.
						X -= Dx; PC.X = X - 16;
						Draw_Sup_Base(canvas, PC, (float)sico_alph(0, -1));

						canvas.DrawLine(X - 16, Y - 13, X - 16, Y + 13, paint);
						pN = PC;
						pN.X = pN.X + 5; canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y - 3; canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y + 6;
						pN.X = pN.X + 2; canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y - 6;
						pN.X = pN.X + 2; canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y + 6;
						pN.X = pN.X + 2; canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y - 3; canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.X = pN.X + 5; canvas.DrawLine(pN, PC, paint);
						PC = pN;
						draw_joint(canvas, new SKPoint(X - 16, Y));
						draw_joint(canvas, new SKPoint(X, Y));
						break;

					case 1:
						// Ori 1 moves the node right by Dx, and the zigzag runs 16 px leftward
						// from the bar at X + 16.
						X += Dx;
						PC.X = X + 16;
						Draw_Sup_Base(canvas, PC, (float)sico_alph(0, 1));

						canvas.DrawLine(X + 16, Y - 13, X + 16, Y + 13, paint);
						pN = PC;
						pN.X = pN.X - 5;
						canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y - 3; canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y + 6;
						pN.X = pN.X - 2; canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y - 6;
						pN.X = pN.X - 2; canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y + 6;
						pN.X = pN.X - 2; canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.Y = pN.Y - 3; canvas.DrawLine(pN, PC, paint);
						PC = pN;
						pN.X = pN.X - 5; canvas.DrawLine(pN, PC, paint);
						PC = pN;
						draw_joint(canvas, new SKPoint(X + 16, Y));
						draw_joint(canvas, new SKPoint(X, Y));
						break;


				}

			}
		}
	}

}
