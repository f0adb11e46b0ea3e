namespace RENNEREL
{
    public static partial class Class1
    {
        /// <summary>
        /// Kinematic analysis of the model last parsed. The unknowns are u, v of every node and θ of a
        /// node that a member with EI ≠ 0 touches or whose support line names θ. Each member gives its
        /// axial row, a member with EI ≠ 0 also its transverse and rotation rows; a negative support code
        /// fixes the DOF, a positive code p ties it to the same DOF of node p. With n unknowns, c rows
        /// and r their numerical rank: mode 0 → n − c (computed degrees of freedom W), 1 → c − r
        /// (redundant constraints), 2 → n − r (0 when geometrically invariant).
        /// </summary>
        public static int GET_N_df(int mode)
        {
            bool[] rot = new bool[N_nod + 1];
            for (int i = 1; i <= N_ele; i++)
                if (Ele[i].EI != 0) rot[Ele[i].II] = rot[Ele[i].JJ] = true;
            for (int i = 1; i <= N_s; i++)
                if (Sn[3, i] != 0)
                {
                    rot[Sn[0, i]] = true;
                    if (Sn[3, i] > 0) rot[Sn[3, i]] = true;
                }
            // col[k, node]: column of DOF k (1 u, 2 v, 3 θ) of the node
            int[,] col = new int[4, N_nod + 1];
            int n = 0;
            for (int k = 1; k <= N_nod; k++)
            {
                col[1, k] = n++;
                col[2, k] = n++;
                col[3, k] = rot[k] ? n++ : -1;
            }
            var rows = new List<double[]>();
            for (int i = 1; i <= N_ele; i++)
            {
                int a = Ele[i].II, b = Ele[i].JJ;
                double L = Ele[i].L, sn = Ele[i].c[0], cs = Ele[i].c[1];
                var r = new double[n];
                r[col[1, b]] += cs; r[col[1, a]] -= cs; r[col[2, b]] += sn; r[col[2, a]] -= sn;
                rows.Add(r);
                if (Ele[i].EI == 0) continue;
                r = new double[n];
                r[col[1, b]] -= sn; r[col[1, a]] += sn; r[col[2, b]] += cs; r[col[2, a]] -= cs; r[col[3, a]] -= L;
                rows.Add(r);
                r = new double[n];
                r[col[3, b]] += 1; r[col[3, a]] -= 1;
                rows.Add(r);
            }
            for (int i = 1; i <= N_s; i++)
                for (int k = 1; k <= 3; k++)
                {
                    int code = Sn[k, i];
                    if (code == 0) continue;
                    var r = new double[n];
                    r[col[k, Sn[0, i]]] += 1;
                    if (code > 0) r[col[k, code]] -= 1;
                    rows.Add(r);
                }
            int c = rows.Count;
            // numerical rank: each row scaled to a largest entry of 1, then Gaussian elimination with
            // partial pivoting; a pivot below the tolerance counts as zero
            foreach (var r in rows)
            {
                double m = 0;
                foreach (double v in r) m = Math.Max(m, Math.Abs(v));
                if (m > 0) for (int j = 0; j < n; j++) r[j] /= m;
            }
            int rank = 0;
            for (int j = 0; j < n && rank < c; j++)
            {
                int p = rank;
                for (int i = rank + 1; i < c; i++)
                    if (Math.Abs(rows[i][j]) > Math.Abs(rows[p][j])) p = i;
                if (Math.Abs(rows[p][j]) < 1e-9) continue;
                (rows[p], rows[rank]) = (rows[rank], rows[p]);
                for (int i = rank + 1; i < c; i++)
                {
                    double f = rows[i][j] / rows[rank][j];
                    if (f != 0) for (int k = j; k < n; k++) rows[i][k] -= f * rows[rank][k];
                }
                rank++;
            }
            if (mode == 0) return n - c;
            if (mode == 1) return c - rank;
            return n - rank;
        }
    }
}
