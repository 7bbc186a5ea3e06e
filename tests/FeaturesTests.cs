/*
 * Checks the feature kernels on small hand-made inputs without the data folder. It covers n-gram
 * coding, distinct pairs, filtering by a flag array, and lab counts with weights.
 */
using GenEngAttr.Features;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace GenEngAttr.Tests
{
    public class FeaturesTests
    {
        [Fact]
        public void Transform1KernelSortsCodesAndResetsOnN()
        {
            // ACG = 0·16 + 1·4 + 2 = 6, CGT = 27, GTA = 44; in TTNACG only ACG (offset 3) has no N.
            string[] sequences = { "ACGTA", "TTNACG" };
            (int[] codes, ushort[] plasmids, int[] offsets) = Transform1.Transform1Kernel(sequences, 3, 8);
            // Codes come back sorted, and ACG appears twice, once in each sequence.
            Assert.Equal(new[] { 6, 6, 27, 44 }, codes);
            // Pairs are compared as sorted strings, so the test leaves the order among equal codes
            // open.
            Assert.Equal(new[] { "0:0", "0:1", "0:2", "1:3" }, plasmids.Zip(offsets, (p, o) => p + ":" + o).OrderBy(s => s));
            for (int i = 0; i < codes.Length; i++)
                Assert.Equal(codes[i], Transform1.GetPolymer(sequences[plasmids[i]], offsets[i], 3));
        }

        [Fact]
        public void Transform32GivesOneCodePerWindowAndResetsOnN()
        {
            string x = "ACGTACGTACGTACGTA";
            List<int> codes = new List<int>();
            List<ushort> plasmids = new List<ushort>();
            List<int> offsets = new List<int>();
            Transform1.Transform(codes, plasmids, offsets, 4, x + "CN" + x, 17);
            // x has 17 bases, so x + "C" gives windows at 0 and 1; the N at 18 resets the window,
            // and the second x starts at 19 with room for exactly one window.
            Assert.Equal(new[] { 0, 1, 19 }, offsets);
            // The windows at 0 and 19 both read x, so they share a code, while the window at 1 is
            // shifted by one base.
            Assert.Equal(codes[0], codes[2]);
            Assert.NotEqual(codes[0], codes[1]);
            // The fourth argument is the plasmid number stored for every window.
            Assert.All(plasmids, p => Assert.Equal(4, p));
        }

        [Fact]
        public void Transform2KernelKeepsDistinctPlasmidsPerPolymer()
        {
            (int[] polymers, ushort[] plasmids) = Transform2.Transform2Kernel(new[] { 1, 1, 1, 2 }, new ushort[] { 7, 3, 7, 3 });
            // Pairs come out sorted by polymer and then by plasmid, with the repeated (1, 7) kept
            // once.
            Assert.Equal(new[] { 1, 1, 2 }, polymers);
            Assert.Equal(new ushort[] { 3, 7, 3 }, plasmids);
        }

        [Fact]
        public void Transform2GetOnlyDisablesKeepsFlaggedPlasmidsRenumbered()
        {
            bool[] disables = { false, false, true, false, false, true };
            (int[] polymers, ushort[] plasmids) = Transform2.Transform2GetOnlyDisables(new[] { 1, 2, 3, 4 }, new ushort[] { 2, 0, 5, 2 }, disables);
            // Only plasmids 2 and 5 are flagged, so the pair with plasmid 0 is dropped; 2 becomes
            // 0 and 5 becomes 1 by their order among the flagged plasmids.
            Assert.Equal(new[] { 1, 3, 4 }, polymers);
            Assert.Equal(new ushort[] { 0, 1, 0 }, plasmids);
            (int[] polymersInt, int[] plasmidsInt) = Transform2.Transform2GetOnlyDisables(new[] { 1, 2, 3, 4 }, new[] { 2, 0, 5, 2 }, disables);
            Assert.Equal(new[] { 1, 3, 4 }, polymersInt);
            Assert.Equal(new[] { 0, 1, 0 }, plasmidsInt);
        }

        [Fact]
        public void Transform3KernelsCountLabsAndWeighThem()
        {
            // Polymer 1 is in plasmids of labs 4, 9, 4; polymer 2 only in lab 4.
            int[] labels = { 4, 9, 4 };
            (int[] polymers, int[] labs, int[] counts, float[] weights) = Transform3.Transform3Kernel(new[] { 1, 1, 1, 2 }, new ushort[] { 0, 1, 2, 0 }, labels);
            Assert.Equal(new[] { 1, 1, 2 }, polymers);
            Assert.Equal(new[] { 4, 9, 4 }, labs);
            Assert.Equal(new[] { 2, 1, 1 }, counts);
            // Polymer 1's labs 4 and 9 get equal weights despite counts of 2 and 1, and polymer
            // 2's single lab gets 1.
            Assert.Equal(new[] { 0.5f, 0.5f, 1f }, weights);
            (int[] polymersInt, int[] labsInt, ushort[] countsInt, float[] weightsInt) = Transform3.Transform3KernelCVDevInt(new[] { 1, 1, 1, 2 }, new[] { 0, 1, 2, 0 }, labels, null);
            Assert.Equal(polymers, polymersInt);
            Assert.Equal(labs, labsInt);
            Assert.Equal(new ushort[] { 2, 1, 1 }, countsInt);
            Assert.Equal(weights, weightsInt);
        }
    }
}
