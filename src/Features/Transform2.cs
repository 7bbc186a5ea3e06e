/*
 * Reduces the code-sorted n-gram index to distinct (code, sequence) pairs. It can also filter
 * those pairs to a flagged subset of sequences with new ids, or merge training and test pairs into
 * one code-sorted list with a single id range. Transform2Kernel expects input sorted by code, as
 * Transform1Kernel leaves it. Its output is sorted by code and then by sequence, which is the
 * order GetJoinTransform2Kernel's merge needs from its inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GenEngAttr.Data;
using GenEngAttr.Utils;

namespace GenEngAttr.Features
{
    class Transform2
    {
        public static Tuple<int[],ushort[]> Transform2Kernel(int[] polymers, ushort[] plasmids)
        {
            List<int> polymers2 = new List<int>(polymers.Length);
            List<ushort> plasmids2 = new List<ushort>(plasmids.Length);
            // Capacity hint only.
            List<ushort> plasmidsAtPolymer = new List<ushort>(DataSet.NTrain);
            Util.Print("start of Transform2Kernel {0}", Util.MyToSecString(DateTime.Now));
            for (int i = 0; i < polymers.Length; i++)
            {
                plasmidsAtPolymer.Add(plasmids[i]);
                // A run of equal codes ends at the last element or where the next code differs.
                // Only adjacent codes are grouped, so unsorted input would split one code into
                // several runs.
                if (i == polymers.Length - 1 || polymers[i] != polymers[i + 1])
                {
                    // Sorting brings duplicates together, and each distinct sequence is then
                    // written once. For example, code 7 with sequences 3, 1, 3 yields (7,1) and
                    // (7,3).
                    plasmidsAtPolymer.Sort();
                    for (int j = 0; j < plasmidsAtPolymer.Count; j++)
                    {
                        if (j == plasmidsAtPolymer.Count - 1 || plasmidsAtPolymer[j] != plasmidsAtPolymer[j + 1])
                        {
                            polymers2.Add(polymers[i]);
                            plasmids2.Add(plasmidsAtPolymer[j]);
                        }
                    }
                    plasmidsAtPolymer.Clear();
                }
            }
            Util.Print("end of Transform2Kernel {0}", Util.MyToSecString(DateTime.Now));
            return Util.MyTuple(polymers2.ToArray(), plasmids2.ToArray());
        }

        /// <summary>
        /// Keeps only the pairs whose sequence is flagged in disables, renumbering that sequence to
        /// its rank among the flagged ones. For example, flags F,T,F,T map sequence 1 to 0 and
        /// sequence 3 to 1. One pass sizes the output exactly and a second pass fills it, keeping
        /// the input order.
        /// </summary>
        public static Tuple<int[],ushort[]> Transform2GetOnlyDisables(int[] t2polymers, ushort[] t2plasmids, bool[] disables)
        {
            ushort[] disablesIndex = new ushort[disables.Length];
            ushort count = 0;
            for (int i=0;i< disables.Length;i++)
            {
                if (disables[i])
                {
                    disablesIndex[i] = count;
                    count++;
                }
            }
            int size = 0;
            for (int i = 0; i < t2plasmids.Length; i++)
                size += disables[t2plasmids[i]] ? 1 : 0;
            int[] df2polymers = new int[size];
            ushort[] df2plasmids = new ushort[size];
            int index = 0;
            for (int i = 0; i < t2plasmids.Length; i++)
            {
                if (disables[t2plasmids[i]])
                {
                    df2polymers[index] = t2polymers[i];
                    df2plasmids[index] = disablesIndex[t2plasmids[i]];
                    index++;
                }
            }
            return Util.MyTuple(df2polymers, df2plasmids);
        }
        /// <summary>
        /// The same filter for int ids, such as the joined ids from GetJoinTransform2Kernel.
        /// </summary>
        public static Tuple<int[], int[]> Transform2GetOnlyDisables(int[] t2polymers, int[] t2plasmids, bool[] disables)
        {
            int[] disablesIndex = new int[disables.Length];
            int count = 0;
            for (int i = 0; i < disables.Length; i++)
            {
                if (disables[i])
                {
                    disablesIndex[i] = count;
                    count++;
                }
            }
            int size = 0;
            for (int i = 0; i < t2plasmids.Length; i++)
                size += disables[t2plasmids[i]] ? 1 : 0;
            int[] df2polymers = new int[size];
            int[] df2plasmids = new int[size];
            int index = 0;
            for (int i = 0; i < t2plasmids.Length; i++)
            {
                if (disables[t2plasmids[i]])
                {
                    df2polymers[index] = t2polymers[i];
                    df2plasmids[index] = disablesIndex[t2plasmids[i]];
                    index++;
                }
            }
            return Util.MyTuple(df2polymers, df2plasmids);
        }
        /// <summary>
        /// Merges the training and test pair lists by code. The result is sorted only if both
        /// inputs are sorted by code.
        /// </summary>
        public static Tuple<int[], int[]> GetJoinTransform2Kernel(int nGramLength)
        {
            (int[] t2polymersTrain, ushort[] t2plasmidsTrain) = AllFeatures.ReadTransform2(bTrain: true, nGramLength);
            (int[] t2polymersTest, ushort[] t2plasmidsTest) = AllFeatures.ReadTransform2(bTrain: false, nGramLength);
            Util.Print("start of GetJoinTransform2Kernel {0}", Util.MyToSecString(DateTime.Now));
            int size = t2polymersTrain.Length + t2polymersTest.Length;
            int nTrain = DataSet.NTrain;
            int[] t2polymers = new int[size];
            int[] t2All = new int[size];
            int index = 0;
            int trainIndex = 0;
            int testIndex = 0;
            while (index < size)
            {
                // Takes from the training list while it has entries and either the test list is
                // used up or the training code is not larger, so equal codes put training pairs
                // first.
                if (trainIndex < t2polymersTrain.Length && (testIndex >= t2polymersTest.Length || t2polymersTrain[trainIndex] <= t2polymersTest[testIndex]))
                {
                    t2polymers[index] = t2polymersTrain[trainIndex];
                    t2All[index] = t2plasmidsTrain[trainIndex];
                    index++;
                    trainIndex++;
                }
                else
                {
                    t2polymers[index] = t2polymersTest[testIndex];
                    // Test ids are offset by NTrain, so ids below NTrain are training rows and ids
                    // from NTrain up are test rows.
                    t2All[index] = t2plasmidsTest[testIndex] + nTrain;
                    index++;
                    testIndex++;
                }
            }
            Util.Print("end of GetJoinTransform2Kernel {0}", Util.MyToSecString(DateTime.Now));
            return Util.MyTuple(t2polymers, t2All);
        }
    }
}
