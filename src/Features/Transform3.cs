/*
 * For each n-gram code, summarises the labels carried by the sequences that contain it. For every
 * run of equal codes it maps each sequence to its label, sorts the labels, and emits one row per
 * distinct label with its number of occurrences and a weight of 1 divided by the number of
 * distinct labels at that code. The two methods differ in input id type, in the label array they
 * index and in the count type. Both need input sorted by code so that each code forms one run.
 */
using GenEngAttr.Data;
using GenEngAttr.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GenEngAttr.Features
{
    class Transform3
    {
        /// <summary>
        /// Example: a code whose sequences have labels 5, 2, 5 yields (code, 2, count 1) and (code,
        /// 5, count 2), each with weight 0.5. With Transform2 output, where a sequence appears once
        /// per code, the count is the number of distinct sequences carrying that label.
        /// </summary>
        public static Tuple<int[], int[], int[], float[]> Transform3Kernel(int[] polymers, ushort[] plasmids, int[] labels)
        {
            Util.Print("Transform3Kernel {0}", DateTime.Now);
            List<int> polymers3 = new List<int>(polymers.Length);
            List<int> labs3 = new List<int>(plasmids.Length);
            List<int> counts3 = new List<int>(plasmids.Length);
            List<int> labsAtPolymer = new List<int>(DataSet.NLabs);
            List<float> weights3 = new List<float>(plasmids.Length);
            for (int i = 0; i < polymers.Length; i++)
            {
                labsAtPolymer.Add(labels[plasmids[i]]);
                if (i == polymers.Length - 1 || polymers[i] != polymers[i + 1])
                {
                    int count = 0;
                    int nDiffs = 0;
                    labsAtPolymer.Sort();
                    for (int j = 0; j < labsAtPolymer.Count; j++)
                    {
                        count++;
                        if (j == labsAtPolymer.Count - 1 || labsAtPolymer[j] != labsAtPolymer[j + 1])
                        {
                            polymers3.Add(polymers[i]);
                            labs3.Add(labsAtPolymer[j]);
                            counts3.Add(count);
                            nDiffs++;
                            count = 0;
                        }
                    }
                    labsAtPolymer.Clear();
                    // Weights are added once the run is finished, one per row emitted, which keeps
                    // them aligned with the other three lists.
                    for (int j = 0; j < nDiffs; j++)
                        weights3.Add(1.0f / nDiffs);
                }
            }
            return Util.MyTuple(polymers3.ToArray(), labs3.ToArray(), counts3.ToArray(), weights3.ToArray());
        }

        /// <summary>
        /// Takes int ids, such as joined training and test ids, and labels them through newLabels,
        /// which must cover every id. Counts are stored as ushort, so a count above 65535 wraps.
        /// </summary>
        public static Tuple<int[], int[], ushort[], float[]> Transform3KernelCVDevInt(int[] polymers, int[] plasmids, int[] newLabels, bool[] disables)
        {
            Util.Print("Transform3KernelCVDevInt {0}", Util.MyToSecString(DateTime.Now));
            List<int> polymers3 = new List<int>(polymers.Length);
            List<int> labs3 = new List<int>(plasmids.Length);
            List<ushort> counts3 = new List<ushort>(plasmids.Length);
            List<int> labsAtPolymer = new List<int>(DataSet.NLabs);
            List<float> weights3 = new List<float>(plasmids.Length);
            for (int i = 0; i < polymers.Length; i++)
            {
                labsAtPolymer.Add(newLabels[plasmids[i]]);
                if (i == polymers.Length - 1 || polymers[i] != polymers[i + 1])
                {
                    int count = 0;
                    int nDiffs = 0;
                    labsAtPolymer.Sort();
                    for (int j = 0; j < labsAtPolymer.Count; j++)
                    {
                        count++;
                        if (j == labsAtPolymer.Count - 1 || labsAtPolymer[j] != labsAtPolymer[j + 1])
                        {
                            polymers3.Add(polymers[i]);
                            labs3.Add(labsAtPolymer[j]);
                            counts3.Add((ushort)count);
                            nDiffs++;
                            count = 0;
                        }
                    }
                    labsAtPolymer.Clear();
                    for (int j = 0; j < nDiffs; j++)
                        weights3.Add(1.0f / nDiffs);
                }
            }
            return Util.MyTuple(polymers3.ToArray(), labs3.ToArray(), counts3.ToArray(), weights3.ToArray());
        }

    }
}
