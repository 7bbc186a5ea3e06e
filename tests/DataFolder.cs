/*
 * Builds a temporary data folder with train values, test values and one-hot train labels, then
 * points DataSet at it. The test classes in the "DataFolder" collection receive this one instance
 * through their constructors. xUnit disposes it after they finish, which deletes the folder and
 * every cache written under it.
 */
using GenEngAttr.Data;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace GenEngAttr.Tests
{
    /// <summary>
    /// A small data folder in the tables' own layout, written once for the tests that share
    /// DataSet's static state; each test sequence repeats a different train sequence.
    /// </summary>
    public class DataFolder : IDisposable
    {
        /// <summary>
        /// Row 1 has an N after 17 bases, which splits its 12-gram windows into runs of 6 and 11.
        /// </summary>
        public static readonly string[] TrainSequences =
        {
            "GCTAAAGACAATTACATAACATACACGTCAGCAC",
            "GAAACTTGTTGGCCCAGNGTGAATCGCTTAAGGGTTAAGT",
            "AAGTGTGATGCATACGCCTTTACTTGCTGTG",
            "TCCACCCCATCGGACTGGCATTTTTATTACACTCAG",
        };
        public static readonly int[] TrainLabs = { 7, DataSet.NLabs - 1, 7, 0 };
        /// <summary>
        /// Bit c of a value becomes column flag c, so row 0 sets flag0 and flag38, row 2 sets
        /// flag5, and row 3 sets flags 0 to 2.
        /// </summary>
        public static readonly ulong[] TrainFlags = { 1UL | 1UL << 38, 0, 1UL << 5, 0b111 };
        /// <summary>
        /// The train row that each test sequence repeats.
        /// </summary>
        public static readonly int[] TestCopies = { 3, 1, 0 };
        public static readonly string LabelsHeader = "sequence_id," + string.Join(",", Enumerable.Range(0, DataSet.NLabs).Select(l => "lab" + l));

        /// <summary>
        /// A GUID in the name gives each run its own folder.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "GenEngAttrTests" + Guid.NewGuid().ToString("N"));

        public DataFolder()
        {
            Directory.CreateDirectory(Dir);
            string header = "sequence_id,sequence," + string.Join(",", Enumerable.Range(0, DataSet.NColumns).Select(c => "flag" + c));
            File.WriteAllLines(Path.Combine(Dir, "train_values.csv"), new[] { header }.Concat(TrainSequences.Select((s, i) => Row("TR" + i, s, TrainFlags[i]))));
            // Test rows carry no flags and get the ids TE0 to TE2 in TestCopies order.
            File.WriteAllLines(Path.Combine(Dir, "test_values.csv"), new[] { header }.Concat(TestCopies.Select((t, i) => Row("TE" + i, TrainSequences[t], 0))));
            File.WriteAllLines(Path.Combine(Dir, "train_labels.csv"), new[] { LabelsHeader }.Concat(TrainLabs.Select((lab, i) =>
                "TR" + i + "," + string.Join(",", Enumerable.Range(0, DataSet.NLabs).Select(l => l == lab ? "1.0" : "0.0")))));
            // From here on, DataSet's static paths point at this folder for every test in the
            // collection.
            Assert.True(DataSet.SetupDataDirectory(new[] { Dir }));
        }

        private static string Row(string id, string sequence, ulong flags)
        {
            return id + "," + sequence + "," + string.Join(",", Enumerable.Range(0, DataSet.NColumns).Select(c => ((flags >> c) & 1) == 1 ? "1.0" : "0.0"));
        }

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }
    }

    [CollectionDefinition("DataFolder")]
    public class DataFolderCollection : ICollectionFixture<DataFolder>
    {
    }
}
