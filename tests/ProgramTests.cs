/*
 * Runs Main end to end on the shared data folder: once with the train and test tables present, and
 * once with a folder that lacks them.
 */
using GenEngAttr.Data;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace GenEngAttr.Tests
{
    [Collection("DataFolder")]
    public class ProgramTests
    {
        private readonly DataFolder folder;

        public ProgramTests(DataFolder folder)
        {
            this.folder = folder;
        }

        [Fact]
        public void MainRanksTheLabOfTheRepeatedTrainSequenceFirst()
        {
            string submits = Path.Combine(folder.Dir, "submits");
            string[] before = Directory.Exists(submits) ? Directory.GetFiles(submits) : new string[0];
            Assert.Equal(0, Program.Main(new[] { folder.Dir }));
            string[] lines = File.ReadAllLines(Assert.Single(Directory.GetFiles(submits).Except(before)));
            Assert.Equal(DataFolder.TestCopies.Length + 1, lines.Length);
            for (int i = 0; i < DataFolder.TestCopies.Length; i++)
                Assert.Equal(DataFolder.TrainLabs[DataFolder.TestCopies[i]] + 1, Array.IndexOf(lines[i + 1].Split(','), "1."));
        }

        [Fact]
        public void MainWithoutTrainValuesEndsWithOne()
        {
            string taken = DataSet.GenAttrDir;
            string empty = Directory.CreateDirectory(Path.Combine(folder.Dir, "empty")).FullName;
            // A fresh process's default folder holds no train_values.csv either.
            DataSet.GenAttrDir = empty + "/";
            try
            {
                Assert.Equal(1, Program.Main(new[] { empty }));
                // Main returns before saving, so no submits folder appears.
                Assert.False(Directory.Exists(Path.Combine(empty, "submits")));
            }
            finally
            {
                DataSet.GenAttrDir = taken;
            }
        }
    }
}
