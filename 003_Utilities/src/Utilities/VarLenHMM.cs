/*
 * Trains, decodes and samples a hidden Markov model in which each visit to a state emits one
 * output covering Lo[o] time steps. A sequence is given per step as arrays of candidate outputs:
 * those ending at step t (obse) for Forward and FindBestSeq, and those starting at t (obss) for
 * Backward. VarLenHMMTrainer sums Forward and Backward tables over sequences, ResultHMM turns the
 * sums into probabilities, and Train copies them back. FindBestSeq is the max-product form of
 * Forward.
 */
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
    /* A "variable-length HMM" is one in which each state can produce a string of multiple
     * outputs instead of just a single output. This is the neatest way I could think of to
     * handle multiple TTF glyphs mapping to a single IPA phoneme. To calculate forward and
     * backward probabilities, imagine that the HMM is "unrolled" slightly so that there are
     * several parallel states for each state. */

    public class VarLenHMM
    {
        // "no" = length of output probability column
        // "nx" = length of transition probability column
        // The array length for "no" is usually a lot larger than the actual count of rows than has nonzero elements in it.
        private int no;
        private int nx;
        /// <summary>
        /// lo[o] is how many time steps output o covers; setting every entry to 1 gives an ordinary
        /// HMM.
        /// </summary>
        private int[] lo;
        /// <summary>
        /// a[i, j] is the chance of going from state i to j, and b[x, o] is the chance of x
        /// emitting o. After Normalize, row x of a plus end[x] sums to 1, as does each row of b.
        /// </summary>
        private double[,] a, b;
        private double[] start, end;

        public VarLenHMM()
            // for serialization
        {
        }

        /// <summary>
        /// No is taken from lo.Length; the no argument only sizes b.
        /// </summary>
        public VarLenHMM(int nx, int no, int[] lo)
            : this(new double[nx, nx], new double[nx, no], lo, new double[nx], new double[nx])
        {
        }

        public VarLenHMM(double[,] a, double[,] b, int[] lo, double[] start, double[] end)
        {
            nx = start.Length;
            no = lo.Length;
            this.a = a;
            this.b = b;
            this.lo = lo;
            this.start = start;
            this.end = end;
        }

        /// <summary>
        /// Takes no before nx, unlike the constructor, and normalizes the given arrays in place.
        /// </summary>
        public void Setup(int no, int nx, double[,] a, double[,] b, int[] lo, double[] start, double[] end)
        {
            this.no = no;
            this.nx = nx;
            this.a = a;
            this.b = b;
            this.lo = lo;
            this.start = start;
            this.end = end;
            Normalize();
        }

        static System.Random rand = new System.Random();

        public VarLenHMM Clone()
        {
            return new VarLenHMM((double[,])a.Clone(), (double[,])b.Clone(), (int[])Lo.Clone(), (double[])start.Clone(), (double[])end.Clone());
        }

        public double[,] A
        {
            get { return a; }
        }
        public double[,] B
        {
            get { return b; }
        }
        public double[] Start
        {
            get { return start; }
        }
        public double[] End
        {
            get { return end; }
        }
        public int Nx
        {
            get { return nx; }
        }
        public int No
        {
            get { return no; }
        }
        public int[] Lo
        {
            get { return lo; }
        }

        /// <summary>
        /// obsss[i] and obses[i] are the starting and ending views of one sequence. All counts use
        /// the current parameters. Then start, a, b and end are replaced by new arrays, so arrays
        /// read earlier through the properties stop tracking the model.
        /// </summary>
        public void Train(List<int[][]> obsss, List<int[][]> obses)
        {
            var vt = new VarLenHMMTrainer(Nx, No, Lo);
            for (int i = 0; i < obsss.Count; i++)
                vt.Train(this, obsss[i], obses[i]);
            var nh = vt.ResultHMM();
            start = nh.Start;
            a = nh.A;
            b = nh.B;
            end = nh.End;
        }

        public double FindBestSeq(int[][] obse, out int[] states, out int[] outputs)
        {
            double prob;
            int starts;

            // pathprob[j, t] is the best score of a visit to j starting at t, and tmppathprob[j,
            // t] is the best score of one ending at t. tmppath keeps the output chosen and path
            // keeps the best previous state.
            int ntrow = obse.Length;
            double[,] pathprob = new double[Nx, ntrow];
            double[,] tmppathprob = new double[Nx, ntrow];
            int[,] tmppath = new int[Nx, ntrow];
            int[,] path = new int[Nx, ntrow];

            for (int q = 0; q < Nx; q++)
                pathprob[q, 0] = start[q];

            for (int t = 0; t < ntrow; t++)
            {
                for (int j = 0; j < Nx; j++)
                {
                    prob = 0;
                    starts = -1;
                    for (int ko = 0; ko < obse[t].Length; ko++)
                    {
                        int k = obse[t][ko];
                        // Output k ending at t started at t - Lo[k] + 1; for example, Lo[k] = 2 at
                        // t = 3 reads the start score at 2. So obse[t] may hold only outputs with
                        // Lo[k] <= t + 1.
                        double tmpprob = b[j, k] * pathprob[j, t - Lo[k] + 1];
                        // The stopping weight applies only at the last step, so final scores cover
                        // whole paths.
                        if (t == ntrow - 1)
                            tmpprob *= end[j];
                        if (starts == -1 || tmpprob > prob)
                        {
                            starts = k;
                            prob = tmpprob;
                        }
                    }
                    tmppath[j, t] = starts;
                    tmppathprob[j, t] = prob;
                }

                // now do the second dimension (only if there's more dimensions to go)
                if (t < ntrow - 1)
                {
                    // path[j, t] is the state whose visit ended at t before j starts at t + 1.
                    for (int j = 0; j < Nx; j++)
                    {
                        prob = 0;
                        starts = -1;
                        for (int i = 0; i < Nx; i++)
                        {
                            double tmpprob = tmppathprob[i, t] * a[i, j];
                            if (starts == -1 || tmpprob > prob)
                            {
                                starts = i;
                                prob = tmpprob;
                            }
                        }
                        path[j, t] = starts;
                        pathprob[j, t + 1] = prob;
                    }
                }
            }

            // now traverse back through the path
            prob = 0;
            starts = -1;
            for (int i = 0; i < Nx; i++)
            {
                double tmpprob = tmppathprob[i, ntrow - 1];
                if (starts == -1 || tmpprob > prob)
                {
                    starts = i;
                    prob = tmpprob;
                }
            }
            double prr = prob;
            List<int> ss = new List<int>();
            List<int> outs = new List<int>();
            int ptt = starts;
            int tt = ntrow - 1;
            // Each step back skips the length of the chosen output. With an output of length 2
            // ending at step 2, tt drops to 0 and path[state, 0] names the prior state. The
            // results hold one entry per visit and are in reverse order until flipped.
            while (tt >= 0)
            {
                ss.Add(ptt);
                outs.Add(tmppath[ptt, tt]);
                tt -= Lo[tmppath[ptt, tt]];
                if (tt >= 0)
                    ptt = path[ptt, tt];
            }
            ss.Reverse();
            outs.Reverse();
            states = ss.ToArray();
            outputs = outs.ToArray();
            return prr;
        }

        public double CalcProb(int[][] obss)
        {
            double[,] bck, bckp;
            Backward(obss, out bck, out bckp);

            // Sums, over first states, the start weight times the chance of the whole sequence
            // from there.
            return Enumerable.Range(0, Nx).Select(x => bckp[x, 0] * start[x]).Sum();
        }

        public void Forward(int[][] obse, out double[,] fwd, out double[,] fwdp)
        {
            // fwdp[x, t] covers the data before t with a visit to x starting at t; fwd[x, t]
            // covers the data up to t with a visit to x ending at t.
            fwd = new double[Nx, obse.Length];
            fwdp = new double[Nx, obse.Length];

            // Time = 0
            for (int ti = 0; ti < obse.Length; ti++)
            {
                if (ti == 0)
                    for (int x = 0; x < Nx; x++)
                        fwdp[x, 0] = start[x];
                else
                {
                    for (int x = 0; x < Nx; x++)
                    {
                        fwdp[x, ti] = 0;
                        for (int y = 0; y < Nx; y++)
                            fwdp[x, ti] += a[y, x] * fwd[y, ti - 1];
                    }
                }
                // fwdp at this step is filled first because an output of length 1 reads it at the
                // same step.
                for (int x = 0; x < Nx; x++)
                {
                    fwd[x, ti] = 0;
                    for (int oe = 0; oe < obse[ti].Length; oe++)
                    {
                        int o = obse[ti][oe];
                        fwd[x, ti] += fwdp[x, ti - Lo[o] + 1] * b[x, o];
                    }
                }
            }
        }

        public void Backward(int[][] obss, out double[,] bck, out double[,] bckp)
        {
            // Mirrors Forward, running from the last step down. bck[x, t] covers the data after t
            // given a visit to x ending at t, and bckp[x, t] covers the data from t on given a
            // visit starting there. obss[t] may hold only outputs with t + Lo[o] - 1 inside the
            // sequence.
            bck = new double[Nx, obss.Length];
            bckp = new double[Nx, obss.Length];
            for (int ti = obss.Length - 1; ti >= 0; ti--)
            {
                if (ti == obss.Length - 1)
                    for (int x = 0; x < Nx; x++)
                        bck[x, ti] = end[x];
                else
                {
                    for (int x = 0; x < Nx; x++)
                    {
                        bck[x, ti] = 0;
                        for (int y = 0; y < Nx; y++)
                        {
                            bck[x, ti] += a[x, y] * bckp[y, ti + 1];
                        }
                    }
                }
                for (int x = 0; x < Nx; x++)
                {
                    bckp[x, ti] = 0;
                    for (int os = 0; os < obss[ti].Length; os++)
                    {
                        int o = obss[ti][os];
                        bckp[x, ti] += bck[x, ti + Lo[o] - 1] * b[x, o];
                    }
                }
            }
        }

        public IEnumerable<int> GenerateOutput()
        {
            // Draws one output per visit from row b[x]; Lo is not used here.
            foreach (int x in GenerateStateSeq())
            {
                int i = PickRandom(Enumerable.Range(0, No).Select(j => b[x, j]).ToArray());
                yield return i;
            }
        }

        public IEnumerable<int> GenerateStateSeq()
        {
            int x = PickRandom(start);
            while (x < Nx)
            {
                yield return x;
                // Index Nx in this list is end[x], so drawing it stops the sequence; with Nx = 2,
                // index 2 ends it.
                x = PickRandom(Enumerable.Range(0, Nx).Select(j => a[x, j]).Concat(new double[] { end[x] }).ToArray());
            }
        }

        public int PickRandom(IEnumerable<double> probs)
        {
            // Returns the first index whose running total reaches a uniform draw in [0, 1). For
            // example, probs {0.2, 0.5, 0.3} with a draw of 0.6 give sums 0.2 and then 0.7, so the
            // result is 1. If the total never reaches the draw, the last index comes back; empty
            // input gives -1.
            double val = rand.NextDouble();
            double sum = 0;
            int i = 0;
            foreach (double pr in probs)
            {
                sum += pr;
                if (sum >= val)
                    return i;
                ++i;
            }
            // Hopefully we never get here...
            return i - 1;
        }

        public static VarLenHMM CreateRandomHMM(int states, int outputs)
        {
            double[,] a = new double[states, states];
            double[,] b = new double[states, outputs];
            double[] start = new double[states];
            double[] end = new double[states];
            int[] lo = new int[outputs];
            for (int i = 0; i < states; i++)
            {
                for (int j = 0; j < states; j++)
                {
                    // Values in [0.3, 0.7) keep every entry away from zero; Setup then normalizes
                    // them.
                    a[i, j] = rand.NextDouble() * 0.4 + 0.3;
                }
                for (int k = 0; k < outputs; k++)
                    b[i, k] = rand.NextDouble() * 0.4 + 0.3;
                start[i] = rand.NextDouble() * 0.4 + 0.3;
                end[i] = rand.NextDouble() * 0.4 + 0.3;
            }
            for (int k = 0; k < outputs; k++)
                lo[k] = 1;
            var ret = new VarLenHMM();
            ret.Setup(outputs, states, a, b, lo, start, end);
            return ret;
        }

        public void Normalize()
        {
            // A row a = {0.6, 0.6} with end 0.3 totals 1.5 and becomes {0.4, 0.4} with end 0.2. An
            // all-zero row stays as it is.
            for (int x = 0; x < Nx; x++)
            {
                double total = 0;
                for (int xx = 0; xx < Nx; xx++)
                    total += a[x, xx];
                total += end[x];
                if (total > 0)
                {
                    for (int xx = 0; xx < Nx; xx++)
                        a[x, xx] /= total;
                    end[x] /= total;
                }

                // Assumption: every state has at least some chance to output at least one observation
                total = 0;
                for (int o = 0; o < No; o++)
                    total += b[x, o];
                if (total > 0)
                {
                    for (int o = 0; o < No; o++)
                        b[x, o] /= total;
                }
            }

            double total2 = 0;
            for (int x = 0; x < Nx; x++)
                total2 += start[x];
            for (int x = 0; x < Nx; x++)
                start[x] /= total2;
        }
    }

    /// <summary>
    /// Accumulates expected counts for one model layout over many sequences. The totals are never
    /// reset, so each training round needs a new instance.
    /// </summary>
    public class VarLenHMMTrainer
    {
        int nx;
        int no;
        double[,] na;
        double[,] nb;
        double[] nstart;
        double[] nend;
        double[] statetot;
        double numobs;
        readonly int[] lo;

        public VarLenHMMTrainer(int nx, int no, int[] lo)
        {
            this.nx = nx;
            this.no = no;
            this.lo = lo;
            na = new double[nx, nx];
            nb = new double[nx, no];
            nstart = new double[nx];
            nend = new double[nx];
            statetot = new double[nx];
        }

        public bool Train(VarLenHMM hmm, int[][] obss, int[][] obse)
        {
            int ti;
            int nt = obss.Length;
            double[,] fwd;
            double[,] fwdp;
            double[,] bck;
            double[,] bckp;
            hmm.Forward(obse, out fwd, out fwdp);
            hmm.Backward(obss, out bck, out bckp);
            double prt = 0;
            for (int x = 0; x < nx; x++)
                prt += bckp[x, 0] * hmm.Start[x];
            // prt is the sequence probability, as in CalcProb. A sequence the model cannot produce
            // is rejected and adds nothing, not even to numobs.
            if (prt == 0)
                return false;
            for (int x = 0; x < nx; x++)
            {
                nstart[x] += fwdp[x, 0] * bckp[x, 0] / prt;
                nend[x] += fwd[x, nt - 1] * bck[x, nt - 1] / prt;
            }
            for (int x = 0; x < nx; x++)
            {
                // stt is the expected number of visits to x: the chance that a visit to x starts
                // at each step, summed over steps.
                double stt = 0;
                for (ti = 0; ti < nt; ti++)
                    stt += fwdp[x, ti] * bckp[x, ti];
                stt /= prt;
                for (ti = 1; ti < nt; ti++)
                {
                    for (int xx = 0; xx < nx; xx++)
                        na[x, xx] += fwd[x, ti - 1] * hmm.A[x, xx] * bckp[xx, ti] / prt;
                }
                for (ti = 0; ti < nt; ti++)
                    for (int os = 0; os < obss[ti].Length; os++)
                    {
                        int o = obss[ti][os];
                        nb[x, o] += fwdp[x, ti] * hmm.B[x, o] * bck[x, ti + lo[o] - 1] / prt;
                    }
                statetot[x] += stt;
            }
            numobs++;
            return true;
        }

        public VarLenHMM ResultHMM()
        {
            double[] start = new double[nx];
            double[,] a = new double[nx, nx];
            double[,] b = new double[nx, no];
            double[] end = new double[nx];
            for (int x = 0; x < nx; x++)
            {
                // Start totals are averaged over accepted sequences, while transition, emission
                // and stopping totals are divided by the expected visits to x. A state that is
                // never visited keeps all-zero rows.
                start[x] = nstart[x] / numobs;
                if (statetot[x] != 0)
                {
                    for (int xx = 0; xx < nx; xx++)
                        a[x, xx] = na[x, xx] / statetot[x];
                    for (int o = 0; o < no; o++)
                        b[x, o] = nb[x, o] / statetot[x];
                    end[x] = nend[x] / statetot[x];
                }
            }
            return new VarLenHMM(a, b, lo, start, end);
        }
    }
}
