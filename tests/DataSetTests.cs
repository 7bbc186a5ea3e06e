/*
 * Checks DataSet's readers, its input cache, its submission writer and the feature caches against
 * the shared data folder. Tests that change GenAttrDir or move an input file put it back in a
 * finally block, because the other tests of the collection read the same static paths.
 */
using GenEngAttr.Data;
using GenEngAttr.Features;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace GenEngAttr.Tests
{
    [Collection("DataFolder")]
    public class DataSetTests
    {
        private readonly DataFolder folder;

        public DataSetTests(DataFolder folder)
        {
            this.folder = folder;
        }

        [Fact]
        public void SetupDataDirectoryTakesOnlyAFolderHoldingTrainValues()
        {
            string taken = DataSet.GenAttrDir;
            string empty = Directory.CreateDirectory(Path.Combine(folder.Dir, "empty")).FullName;
            // A folder without train_values.csv is not taken; the current one still holds it.
            Assert.True(DataSet.SetupDataDirectory(new[] { empty }));
            Assert.Equal(taken, DataSet.GenAttrDir);
            // Pointing at the empty folder first means the next calls can only succeed by taking
            // folder.Dir.
            DataSet.GenAttrDir = empty + "/";
            try
            {
                // With a second argument "-v", the call returns false and keeps the current
                // directory.
                Assert.False(DataSet.SetupDataDirectory(new[] { folder.Dir, "-v" }));
                Assert.Equal(empty + "/", DataSet.GenAttrDir);
                Assert.True(DataSet.SetupDataDirectory(new[] { folder.Dir }));
                Assert.Equal(folder.Dir + "/", DataSet.GenAttrDir);
            }
            finally
            {
                DataSet.GenAttrDir = taken;
            }
        }

        [Fact]
        public void LabelsGiveLabPerRowRowsPerLabAndHeader()
        {
            // ReadLabels gives, for each train row, the index of the lab marked 1.0.
            Assert.Equal(DataFolder.TrainLabs, DataSet.ReadLabels());
            int[] counts = DataSet.ReadLabelsCountsNotSafeForCV();
            Assert.Equal(DataSet.NLabs, counts.Length);
            // Lab 7 labels rows 0 and 2, so its count is 2, and the counts add up to the four
            // train rows.
            Assert.Equal(new[] { 1, 2, 1 }, new[] { counts[0], counts[7], counts[DataSet.NLabs - 1] });
            Assert.Equal(4, counts.Sum());
            Assert.Equal(DataFolder.LabelsHeader, DataSet.ReadHeader());
        }

        [Fact]
        public void ColumnsGiveIdsSequencesLengthsNsAndFlags()
        {
            Assert.Equal(new[] { "TR0", "TR1", "TR2", "TR3" }, DataSet.ReadIds(true));
            Assert.Equal(DataFolder.TrainSequences, DataSet.ReadSequences(true));
            Assert.Equal(new[] { 34, 40, 31, 36 }, DataSet.ReadLengths(true));
            Assert.Equal(new[] { 0, 1, 0, 0 }, DataSet.ReadNNum(true));
            Assert.Equal(DataFolder.TrainFlags, DataSet.ReadColumnsULong(true));
            string[] names = DataSet.ReadColumnsNames();
            Assert.Equal(DataSet.NColumns, names.Length);
            Assert.Equal(new[] { "flag0", "flag38" }, new[] { names[0], names[38] });
            Assert.Equal(3, DataSet.NTest);
        }

        [Fact]
        public void ASecondReadComesFromTheCache()
        {
            // This first read fills the cache, unless an earlier test already did.
            string[] sequences = DataSet.ReadSequences(false);
            string moved = DataSet.GenAttrTest + ".moved";
            // With the source moved away, the second read can only come from the cache file.
            File.Move(DataSet.GenAttrTest, moved);
            try
            {
                Assert.Equal(sequences, DataSet.ReadSequences(false));
                Assert.True(File.Exists(Path.Combine(folder.Dir, "cache", "inputs", "test_values.csv.1.string")));
            }
            finally
            {
                File.Move(moved, DataSet.GenAttrTest);
            }
        }

        [Fact]
        public void SaveResultsRanksTheTenHighestScores()
        {
            // Row i scores lab l as (l + shift) mod NLabs: rank k (0 the highest) falls on lab
            // NLabs - 1 - shift - k, wrapping below 0 in the row shifted by 1310.
            int[] shifts = { 0, 1310, 700 };
            // Scores in each row are distinct, so ranks have no ties; with shift 0, the top score
            // NLabs - 1 falls on lab NLabs - 1, and rank 1 falls on lab NLabs - 2.
            double[][] results = shifts.Select(shift => Enumerable.Range(0, DataSet.NLabs).Select(l => (double)((l + shift) % DataSet.NLabs)).ToArray()).ToArray();
            // Files saved earlier, such as by another test, are set aside so that Single finds
            // only this save.
            string[] before = Directory.Exists(DataSet.GenAttrSubmitDir) ? Directory.GetFiles(DataSet.GenAttrSubmitDir) : new string[0];
            DataSet.SaveResults(results);
            string saved = Assert.Single(Directory.GetFiles(DataSet.GenAttrSubmitDir).Except(before));
            string[] lines = File.ReadAllLines(saved);
            Assert.Equal(4, lines.Length);
            Assert.Equal(DataFolder.LabelsHeader, lines[0]);
            for (int i = 0; i < shifts.Length; i++)
            {
                string[] values = Enumerable.Range(0, DataSet.NLabs).Select(l =>
                {
                    // Adding NLabs before the second modulo keeps a negative difference within 0
                    // to NLabs - 1.
                    int rank = ((DataSet.NLabs - 1 - shifts[i] - l) % DataSet.NLabs + DataSet.NLabs) % DataSet.NLabs;
                    // Rank 0 is written as "1.", ranks 1 to TopN - 1 as "0." followed by TopN -
                    // rank, and every other lab as "0.".
                    return rank == 0 ? "1." : rank < DataSet.TopN ? "0." + (DataSet.TopN - rank) : "0.";
                }).ToArray();
                Assert.Equal("TE" + i + "," + string.Join(",", values), lines[i + 1]);
            }
        }

        [Fact]
        public void ReadTransform2AndJoinGiveSortedPairsWithTestAfterTrain()
        {
            (int[] trainPolymers, ushort[] trainPlasmids) = AllFeatures.ReadTransform2(bTrain: true, Program.NGramLength);
            (int[] testPolymers, ushort[] testPlasmids) = AllFeatures.ReadTransform2(bTrain: false, Program.NGramLength);
            // 12-grams without N: 23, 6 + 11, 20 and 25 in train; test repeats rows 3, 1 and 0.
            Assert.Equal(85, trainPolymers.Length);
            Assert.Equal(65, testPolymers.Length);
            var trainPairs = trainPolymers.Zip(trainPlasmids, (p, s) => (p, s)).ToHashSet();
            for (int i = 0; i < testPolymers.Length; i++)
                Assert.Contains((testPolymers[i], (ushort)DataFolder.TestCopies[testPlasmids[i]]), trainPairs);
            // There are two files, polymers and plasmids, for train and again for test.
            Assert.Equal(4, Directory.GetFiles(DataSet.GenAttrFeaturesDir).Length);

            (int[] polymers, int[] plasmids) = Transform2.GetJoinTransform2Kernel(Program.NGramLength);
            // The join holds every train and test pair, sorted by polymer.
            Assert.Equal(trainPolymers.Concat(testPolymers).OrderBy(p => p), polymers);
            for (int i = 0; i + 1 < polymers.Length; i++)
                Assert.False(polymers[i] == polymers[i + 1] && plasmids[i] >= DataSet.NTrain && plasmids[i + 1] < DataSet.NTrain);
            // Test plasmids are shifted by NTrain and keep the order they had in ReadTransform2.
            Assert.Equal(testPlasmids.Select(p => p + DataSet.NTrain), plasmids.Where(p => p >= DataSet.NTrain));
        }
    }
}
