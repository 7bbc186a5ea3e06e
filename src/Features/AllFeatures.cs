using GenEngAttr.Data;
using GenEngAttr.Utils;
using System;
using System.IO;

namespace GenEngAttr.Features
{
    internal static class AllFeatures
    {
        /// <summary>
        /// Distinct (polymer, plasmid) pairs of the train or test sequences, cached under
        /// GenAttrFeaturesDir per table and n-gram length.
        /// </summary>
        public static Tuple<int[], ushort[]> ReadTransform2(bool bTrain, int nGramLength)
        {
            string cacheFileName = DataSet.GenAttrFeaturesDir + (bTrain ? "train" : "test") + "." + nGramLength + ".transform2";
            if (File.Exists(cacheFileName + ".plasmids.ushort"))
            {
                return Util.MyTuple(Util.ReadSimpleInt(cacheFileName + ".polymers.int"), Util.ReadSimpleUShort(cacheFileName + ".plasmids.ushort"));
            }
            Util.CreateDirIfNotExists(DataSet.GenAttrFeaturesDir);
            (int[] polymers, ushort[] plasmids, _) = Transform1.Transform1Kernel(DataSet.ReadSequences(bTrain), nGramLength);
            Tuple<int[], ushort[]> result = Transform2.Transform2Kernel(polymers, plasmids);
            // The plasmids file is written last, so its presence means both are complete.
            Util.WriteSimple(cacheFileName + ".polymers.int", result.Item1);
            Util.WriteSimple(cacheFileName + ".plasmids.ushort", result.Item2);
            return result;
        }
    }
}
