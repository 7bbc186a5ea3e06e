/*
 * Turns character sequences into a flat index of fixed-length n-grams. Each n-gram is stored as an
 * int code of 2 bits per symbol, along with the index of its sequence and its start offset.
 * Transform1Kernel runs Transform over every sequence and then reorders all three parallel lists
 * by code, so that equal n-grams sit next to each other, as Transform2's grouping needs. A symbol
 * whose GAUtil.GetNum code is 5 restarts the count, so no n-gram spans such a symbol.
 */
using GenEngAttr.Utils;
using System;
using System.Collections.Generic;

namespace GenEngAttr.Features
{
    internal static class Transform1
    {
        /// <summary>
        /// Initial capacity of the three lists, not a limit: the lists grow past it.
        /// </summary>
        public const int NMaxPolymers = 40000000;

        /// <summary>
        /// Sequence indices are stored as ushort, so indices above 65535 wrap.
        /// </summary>
        public static Tuple<int[], ushort[], int[]> Transform1Kernel(string[] sequences, int nGramLength, int nMaxPolymers = NMaxPolymers)
        {
            List<int> pieces = new List<int>(nMaxPolymers);
            List<ushort> plasmids = new List<ushort>(nMaxPolymers);
            List<int> offsets = new List<int>(nMaxPolymers);
            Util.Print("start of Transform1Kernel {0} {1}", nGramLength, Util.MyToSecString(DateTime.Now));
            for (int i = 0; i < sequences.Length; i++)
                Transform(pieces, plasmids, offsets, i, sequences[i], nGramLength);
            Util.Print("end of Transform1 {0} {1} {2} {3}", pieces.Count, plasmids.Count, offsets.Count, Util.MyToSecString(DateTime.Now));
            // The single order from Util.MyOrder rearranges all three lists, which keeps code,
            // sequence and offset aligned.
            int[] order = Util.MyOrder(pieces);
            Util.Print("end of MyOrder {0} {1}", order.Length, Util.MyToSecString(DateTime.Now));
            int[] pieces2 = new int[order.Length];
            ushort[] plasmids2 = new ushort[order.Length];
            int[] offsets2 = new int[order.Length];
            for (int i = 0; i < order.Length; i++)
                pieces2[i] = pieces[order[i]];
            for (int i = 0; i < order.Length; i++)
                plasmids2[i] = plasmids[order[i]];
            for (int i = 0; i < order.Length; i++)
                offsets2[i] = offsets[order[i]];
            Util.Print("end of Re-Arrange {0}", Util.MyToSecString(DateTime.Now));
            return Util.MyTuple(pieces2, plasmids2, offsets2);
        }


        /// <summary>
        /// Keeps a rolling code: each symbol shifts in 2 bits and the mask keeps the last 2 *
        /// nGramLength bits. With n = 3 and codes 1, 2, 3, number goes 1, 6, 27, and at the third
        /// symbol 27 is added with offset 0. Lengths above 16 need more than 32 bits, so they go to
        /// Transform32.
        /// </summary>
        public static void Transform(List<int> polymers, List<ushort> plasmids, List<int> offsets, int plasmid, string sequence, int nGramLength)
        {
            if (nGramLength > 16)
            {
                Transform32(polymers, plasmids, offsets, plasmid, sequence, nGramLength);
                return;
            }
            int number = 0;
            int polymersCount = 0;
            // For n = 16 the shift is 0, which keeps all 32 bits.
            int mask = (int)(uint.MaxValue >> (32 - (2 * nGramLength)));
            for (int i = 0; i < sequence.Length; i++)
            {
                int num = GAUtil.GetNum(sequence[i]);
                if (num == 5)
                {
                    number = 0;
                    polymersCount = 0;
                    continue;
                }
                number = ((number << 2) + num) & mask;
                ++polymersCount;
                if (polymersCount >= nGramLength)
                {
                    polymers.Add(number);
                    plasmids.Add((ushort)plasmid);
                    offsets.Add(i - nGramLength + 1);
                }
            }
        }
        /// <summary>
        /// Swapping number and number2 before each shift keeps two accumulators that take symbols
        /// in turn: number holds the current symbol and every second one before it, and number2
        /// holds the ones in between. Neither is masked while growing, so older symbols fall off
        /// the top.
        /// </summary>
        public static void Transform32(List<int> polymers, List<ushort> plasmids, List<int> offsets, int plasmid, string sequence, int nGramLength)
        {
            int number = 0;
            int number2 = 0;
            int number3;
            int polymersCount = 0;

            int shift = (((nGramLength + 1) / 2) * 2);
            int mask = (int)(uint.MaxValue >> (32 - (2 * ((nGramLength + 1) / 2))));
            int mask2 = (int)(uint.MaxValue >> (32 - (2 * (nGramLength / 2))));
            for (int i = 0; i < sequence.Length; i++)
            {
                int num = GAUtil.GetNum(sequence[i]);
                if (num == 5)
                {
                    number = 0;
                    number2 = 0;
                    polymersCount = 0;
                    continue;
                }
                number3 = number2;
                number2 = number;
                number = number3;
                number = ((number << 2) + num);
                ++polymersCount;
                if (polymersCount >= nGramLength)
                {
                    // Packs the last ceil(n/2) symbols of number into the low bits and the last
                    // floor(n/2) symbols of number2 above them, shifted by 2 * ceil(n/2).
                    number3 = (number & mask);
                    number3 |= (number2 & mask2) << shift;
                    polymers.Add(number3);
                    plasmids.Add((ushort)plasmid);
                    offsets.Add(i - nGramLength + 1);
                }
            }
        }
        /// <summary>
        /// Recomputes one n-gram's code from offset in the same 2-bit layout as Transform uses for
        /// lengths up to 16, with no mask and no reset on a code of 5.
        /// </summary>
        public static int GetPolymer(string sequence, int offset, int nGramLength)
        {
            int number = 0;
            for (int i = offset; i < offset + nGramLength; i++)
            {
                int num = GAUtil.GetNum(sequence[i]);
                number = (number << 2) + num;
            }
            return number;
        }
    }
}
