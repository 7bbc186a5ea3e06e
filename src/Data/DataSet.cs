/*
 * Finds the data files under a root folder, reads columns of the training, test and label CSVs,
 * and writes each derived array to a file under cache/inputs so that later runs skip the parsing.
 * Each reader either delegates to another reader or does the work itself: it builds a cache name
 * from the source file name plus a suffix naming the column and the content, returns that file if
 * it exists, and otherwise parses the CSV past its header row, writes the cache and returns the
 * result. Every path derives from GenAttrDir, so SetupDataDirectory should run before any reader.
 * SaveResults turns per-row score vectors into a ranked CSV that uses the label header.
 */
using GenEngAttr.Utils;
using System;
using System.Linq;
using System.IO;

namespace GenEngAttr.Data
{
    public class DataSet
    {
        /// <summary>
        /// Number of highest-scoring labels per row that SaveResults writes with a non-zero value.
        /// </summary>
        public const int TopN = 10;
        public static string GenAttrDir = @"c:/GenEngAttr/data/";
        public static int NTest
        {
            get
            {
                // A negative NTestValue means no count is stored yet, so ReadNTest supplies one.
                return NTestValue >= 0 ? NTestValue : ReadNTest();
            }
        }
        public static string GenAttrSubmitDir
        {
            get
            {
                return GenAttrDir + @"submits/";
            }
        }

        public static string GenAttrCacheDir
        {
            get
            {
                return GenAttrDir + @"cache/";
            }
        }
        public static string GenAttrInputsDir
        {
            get
            {
                return GenAttrCacheDir + @"inputs/";
            }
        }
        public static string GenAttrFeaturesDir
        {
            get
            {
                return GenAttrCacheDir + @"features/";
            }
        }
        public static string GenAttrOutModelsDir
        {
            get
            {
                return GenAttrCacheDir + @"outmodels/";
            }
        }

        public static string GenAttrTrain
        {
            get
            {
                return GenAttrDir + @"train_values.csv";
            }
        }
        public static string GenAttrTest
        {
            get
            {
                return GenAttrDir + @"test_values.csv";
            }
        }
        public static string GenAttrLabel
        {
            get
            {
                return GenAttrDir + @"train_labels.csv";
            }
        }

        /// <summary>
        /// -1 marks the count as not yet computed, and ReadNTest sets it only after counting the
        /// ids itself.
        /// </summary>
        private static int NTestValue = -1;

        public const int NLabs = 1314;
        public const int NTrain = 63017;
        public const int NColumns = 39;
        public const int NColumnsAll = 46;
        public const int NThreads6 = 6;

        public static readonly ulong[] GroupsMasks = { 0b11111, 0b11100000, 0b11111111111_00000000, 0b1111111111_0000000000000000000, 0b1111111111_00000000000000000000000000000 };
        /// <summary>
        /// The last argument becomes the data root if it doesn't start with "-" and that folder
        /// holds train_values.csv; a "/" is appended, so the argument is passed without one.
        /// Otherwise GenAttrDir keeps its value, and the result tells the caller whether that root
        /// has the training file.
        /// </summary>
        public static bool SetupDataDirectory(string[] args)
        {
            if (args.Length != 0 && !args.Last().StartsWith("-"))
            {
                string dir = args.Last() + @"/";
                if (File.Exists(dir + "train_values.csv"))
                {
                    DataSet.GenAttrDir = dir;
                    return true;
                }
            }
            return File.Exists(DataSet.GenAttrDir + "train_values.csv");
        }

        /// <summary>
        /// Maps a source path to a file of the same name in the inputs cache folder. Callers append
        /// a suffix with column numbers and content type, so caches of different readers and
        /// columns get different names. A cache is reused as long as it exists, even if its source
        /// CSV changes.
        /// </summary>
        public static string UpdateToCacheDirectory(string fileName)
        {
            return GenAttrInputsDir + @"/" + Path.GetFileName(fileName);
        }
        public static int ReadNTest()
        {
            string cacheFileName = UpdateToCacheDirectory(DataSet.GenAttrTest) + ".nrows.int";
            if (File.Exists(cacheFileName))
            {
                return Util.ReadSimpleInt(cacheFileName)[0];
            }
            Util.CreateDirIfNotExists(Path.GetDirectoryName(cacheFileName));
            // The test row count is the number of test ids, which excludes the header row.
            NTestValue = ReadIds(false).Length;
            Util.WriteSimple(cacheFileName, new int[] { NTestValue });
            return NTestValue;
        }

        /// <summary>
        /// Returns the first line of the labels file; SaveResults reuses it as the header of its
        /// output.
        /// </summary>
        public static string ReadHeader()
        {
            string filename = DataSet.GenAttrLabel;
            string cacheFileName = UpdateToCacheDirectory(filename) + ".header.string";
            if (File.Exists(cacheFileName))
            {
                return File.ReadAllText(cacheFileName);
            }
            Util.CreateDirIfNotExists(Path.GetDirectoryName(cacheFileName));
            string[] lines = File.ReadAllLines(DataSet.GenAttrLabel);
            File.WriteAllText(cacheFileName, lines[0]);
            return lines[0];
        }

        public static int[] ReadLabels()
        {
            string filename = DataSet.GenAttrLabel;
            string cacheFileName = UpdateToCacheDirectory(filename) + ".labels.int";
            if (File.Exists(cacheFileName))
            {
                return Util.ReadSimpleInt(cacheFileName);
            }
            Util.CreateDirIfNotExists(Path.GetDirectoryName(cacheFileName));
            string[] lines = File.ReadAllLines(filename);
            int[] labels = new int[lines.Length - 1];
            for (int i = 1; i < lines.Length; i++)
            {
                string line = lines[i];
                int index = 0;
                // Scans characters while counting commas and stops at the first "1." token,
                // storing the comma count minus one, so the column right after the id is label 0.
                // For example, "x,0.,0.,1.,0." meets "1." after three commas and stores 2. A row
                // without "1." keeps the default 0. The loop ends one character early because it
                // reads line[j + 1].
                for (int j = 0; j < line.Length - 1; j++)
                {
                    if (line[j] == ',')
                        index++;
                    else if (line[j] == '1' && line[j + 1] == '.')
                    {
                        labels[i - 1] = index - 1;
                        break;
                    }
                }
            }
            Util.WriteSimple(cacheFileName, labels);
            return labels;
        }
        /// <summary>
        /// Counts rows per label across all training rows, with no subset applied; every label must
        /// lie in 0..NLabs-1 to index counts.
        /// </summary>
        public static int[] ReadLabelsCountsNotSafeForCV()
        {
            string filename = DataSet.GenAttrLabel;
            string cacheFileName = UpdateToCacheDirectory(filename) + ".labels.counts.int";
            if (File.Exists(cacheFileName))
            {
                return Util.ReadSimpleInt(cacheFileName);
            }
            Util.CreateDirIfNotExists(Path.GetDirectoryName(cacheFileName));
            int[] labels = ReadLabels();
            int[] counts = new int[DataSet.NLabs];
            for (int i = 0; i < labels.Length; i++)
                counts[labels[i]]++;
            Util.WriteSimple(cacheFileName, counts);
            return counts;
        }

        /// <summary>
        /// Header names of columns nStart through nEnd - 1, with the end excluded.
        /// </summary>
        private static string[] ReadColumnsNames(string path, int nStart, int nEnd)
        {
            string cacheFileName = UpdateToCacheDirectory(path) + "." + nStart + "." + nEnd + ".columns.names.string";
            if (File.Exists(cacheFileName))
            {
                return File.ReadAllLines(cacheFileName);
            }
            Util.CreateDirIfNotExists(Path.GetDirectoryName(cacheFileName));
            var contents = File.ReadAllLines(path);
            string[] names = contents[0].Split(',').Skip(nStart).Take(nEnd - nStart).ToArray();
            File.WriteAllLines(cacheFileName, names);
            return names;
        }
        /// <summary>
        /// Packs columns nStart..nEnd-1 of each data row into one ulong, one bit per column, set
        /// when the value parses to non-zero.
        /// </summary>
        private static ulong[] ReadColumnsULong(string path, int nStart, int nEnd)
        {
            string cacheFileName = UpdateToCacheDirectory(path) + "." + nStart + "." + nEnd + ".columns.ulong";
            if (File.Exists(cacheFileName))
            {
                return Util.ReadSimpleULong(cacheFileName);
            }
            Util.CreateDirIfNotExists(Path.GetDirectoryName(cacheFileName));
            var contents = File.ReadAllLines(path);
            ulong[] result = new ulong[contents.Length - 1];
            for (int i = 1; i < contents.Length; i++)
            {
                var tokens = contents[i].Split(',');
                ulong v = 0L;
                // The loop runs from the last column down and shifts left, so column nStart lands
                // in bit 0. With nStart 2, nEnd 5 and values 1,0,1, v goes 1, 10b, 101b. More than
                // 64 columns would shift the first ones out.
                for (int j = nEnd - 1; j >= nStart; j--)
                    v = (v << 1) | (Convert.ToSingle(tokens[j]) == 0 ? 0UL : 1UL);
                result[i - 1] = v;
            }
            Util.WriteSimple(cacheFileName, result);
            return result;
        }


        /// <summary>
        /// Fields come from plain comma splitting with no quote handling; the result has one string
        /// per data row, with the header skipped.
        /// </summary>
        public static string[] ReadStringColumn(string path, int nColumn)
        {
            string cacheFileName = UpdateToCacheDirectory(path) + "." + nColumn + ".string";
            if (File.Exists(cacheFileName))
            {
                return File.ReadAllLines(cacheFileName);
            }
            Util.CreateDirIfNotExists(Path.GetDirectoryName(cacheFileName));
            var contents = File.ReadAllLines(path);
            string[] strs = new string[contents.Length - 1];
            for (int i = 1; i < contents.Length; i++)
            {
                var tokens = contents[i].Split(',');
                strs[i - 1] = tokens[nColumn];
            }
            File.WriteAllLines(cacheFileName, strs);
            return strs;
        }
        private static int[] ReadLengths(string path, int nColumn)
        {
            string cacheFileName = UpdateToCacheDirectory(path) + "." + nColumn + ".len.int";
            if (File.Exists(cacheFileName))
            {
                return Util.ReadSimpleInt(cacheFileName);
            }
            Util.CreateDirIfNotExists(Path.GetDirectoryName(cacheFileName));
            // Builds on the cached string column, so the first call also creates that cache.
            string[] strs = ReadStringColumn(path, nColumn);
            int[] ints = strs.Select(v => v.Length).ToArray();
            Util.WriteSimple(cacheFileName, ints);
            return ints;
        }
        public static int[] ReadNChars(string path, int nColumn, char aChar)
        {
            // The counted character is part of the cache name, so each character gets its own
            // cache file.
            string cacheFileName = UpdateToCacheDirectory(path) + "." + nColumn + ".base" + aChar + ".int";
            if (File.Exists(cacheFileName))
            {
                return Util.ReadSimpleInt(cacheFileName);
            }
            Util.CreateDirIfNotExists(Path.GetDirectoryName(cacheFileName));
            string[] strs = ReadStringColumn(path, nColumn);
            int[] ints = strs.Select(v => v.Where(w => w == aChar).Count()).ToArray();
            Util.WriteSimple(cacheFileName, ints);
            return ints;
        }

        public static int[] ReadLengths(bool bTrain)
        {
            // Column 1 holds the sequences, the same column ReadSequences returns.
            return ReadLengths(bTrain ? DataSet.GenAttrTrain : DataSet.GenAttrTest, 1);
        }
        public static ulong[] ReadColumnsULong(bool bTrain)
        {
            // The NColumns binary columns that follow the id and sequence columns.
            return ReadColumnsULong(bTrain ? DataSet.GenAttrTrain : DataSet.GenAttrTest, 2, 2 + NColumns);
        }
        public static string[] ReadColumnsNames()
        {
            return ReadColumnsNames(DataSet.GenAttrTrain, 2, 2 + NColumns);
        }

        public static int[] ReadNNum(bool bTrain)
        {
            return ReadNChars(bTrain ? DataSet.GenAttrTrain : DataSet.GenAttrTest, 1, 'N');
        }
        public static string[] ReadIds(bool bTrain)
        {
            return ReadStringColumn(bTrain ? DataSet.GenAttrTrain : DataSet.GenAttrTest, 0);
        }
        public static string[] ReadSequences(bool bTrain)
        {
            return ReadStringColumn(bTrain ? DataSet.GenAttrTrain : DataSet.GenAttrTest, 1);
        }

        /// <summary>
        /// Writes rows in test id order to a file under submits named with the current time. The
        /// scores of row i belong to test id i, so results must not be longer than the id list.
        /// </summary>
        public static void SaveResults(double[][] results, bool bSave = true)
        {
            if (!bSave)
                return;
            string[] ids = ReadIds(false);
            string outputFileName = GenAttrSubmitDir + string.Format("/ga_{0}.csv", DateTime.Now.ToString(Util.FileDateTimeFormat));
            Util.CreateDirIfNotExists(Path.GetDirectoryName(outputFileName));
            string[] csv = new string[results.Length + 1];
            csv[0] = ReadHeader();
            for (int i = 0; i < results.Length; i++)
            {
                int[] indices = Util.MyOrderDescending(results[i]);
                int[] count = new int[NLabs];
                // Indices from Util.MyOrderDescending are taken best first: the top label gets 99,
                // the next ones get TopN - j (9 down to 1), and all others keep 0.
                for (int j = 0; j < TopN; j++)
                    count[indices[j]] = j == 0 ? 99 : (TopN - j);
                // Each value is prefixed with "0." and followed by ",", so 9 becomes "0.9,", 0
                // becomes "0.0," and 99 becomes "0.99,". The replacements turn these into "0.,"
                // and "1.,". The trailing comma lets the last value match too and is then cut off.
                string str = ids[i] + ",0." + string.Join(",0.", count) + ",";
                str = str.Replace("0.0,", "0.,").Replace("0.99,", "1.,");
                csv[i + 1] = str.Substring(0, str.Length - 1);
            }
            File.WriteAllLines(outputFileName, csv);
            Util.Print("Saved {0} {1}", outputFileName, Util.MyToSecString(DateTime.Now));
        }
    }
}
