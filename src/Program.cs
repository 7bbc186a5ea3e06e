using GenEngAttr.Data;
using GenEngAttr.Features;
using GenEngAttr.Utils;
using System;

namespace GenEngAttr
{
    public static class Program
    {
        public const int NGramLength = 12;

        /// <summary>
        /// Weighs labs per train polymer, adds those weights to every test sequence that holds the
        /// polymer, and saves the submission.
        /// </summary>
        public static int Main(string[] args)
        {
            if (!DataSet.SetupDataDirectory(args))
            {
                Util.Print("train_values.csv not found in {0}", DataSet.GenAttrDir);
                return 1;
            }
            (int[] trainPolymers, ushort[] trainPlasmids) = AllFeatures.ReadTransform2(bTrain: true, NGramLength);
            (int[] polymers3, int[] labs3, _, float[] weights3) = Transform3.Transform3Kernel(trainPolymers, trainPlasmids, DataSet.ReadLabels());
            (int[] testPolymers, ushort[] testPlasmids) = AllFeatures.ReadTransform2(bTrain: false, NGramLength);
            double[][] results = new double[DataSet.NTest][];
            for (int i = 0; i < results.Length; i++)
                results[i] = new double[DataSet.NLabs];
            // Both lists are sorted by polymer, so one forward walk over the Transform3 rows
            // serves all test pairs.
            int start = 0;
            for (int i = 0; i < testPolymers.Length; i++)
            {
                while (start < polymers3.Length && polymers3[start] < testPolymers[i])
                    start++;
                for (int j = start; j < polymers3.Length && polymers3[j] == testPolymers[i]; j++)
                    results[testPlasmids[i]][labs3[j]] += weights3[j];
            }
            DataSet.SaveResults(results);
            return 0;
        }
    }
}
