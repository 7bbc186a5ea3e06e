using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace GenEngAttr.Utils
{
    public static class Util
    {
        /// <summary>
        /// Safe in a file name; milliseconds keep two saves in one second apart.
        /// </summary>
        public const string FileDateTimeFormat = "yyyyMMdd_HHmmss_fff";

        public static void Print(string format, params object[] args)
        {
            Console.WriteLine(format, args);
        }

        public static string MyToSecString(DateTime time)
        {
            return time.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public static void CreateDirIfNotExists(string dir)
        {
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
        }

        /// <summary>
        /// Cache file format: the raw values one after another, with no header.
        /// </summary>
        public static void WriteSimple<T>(string fileName, T[] values) where T : unmanaged
        {
            using (FileStream stream = File.Create(fileName))
                stream.Write(MemoryMarshal.AsBytes(values.AsSpan()));
        }

        public static int[] ReadSimpleInt(string fileName)
        {
            return ReadSimple<int>(fileName);
        }

        public static ulong[] ReadSimpleULong(string fileName)
        {
            return ReadSimple<ulong>(fileName);
        }

        public static ushort[] ReadSimpleUShort(string fileName)
        {
            return ReadSimple<ushort>(fileName);
        }

        private static T[] ReadSimple<T>(string fileName) where T : unmanaged
        {
            using (FileStream stream = File.OpenRead(fileName))
            {
                T[] values = new T[stream.Length / Unsafe.SizeOf<T>()];
                stream.ReadExactly(MemoryMarshal.AsBytes(values.AsSpan()));
                return values;
            }
        }

        /// <summary>
        /// The indices that put values in ascending order.
        /// </summary>
        public static int[] MyOrder(List<int> values)
        {
            return Order(values.ToArray());
        }

        /// <summary>
        /// The indices from the largest value to the smallest.
        /// </summary>
        public static int[] MyOrderDescending(double[] values)
        {
            return Order(values.Select(v => -v).ToArray());
        }

        /// <summary>
        /// Sorts the keys, which the caller hands over, with an index array alongside.
        /// </summary>
        private static int[] Order<T>(T[] keys)
        {
            int[] order = Enumerable.Range(0, keys.Length).ToArray();
            Array.Sort(keys, order);
            return order;
        }

        public static Tuple<T1, T2> MyTuple<T1, T2>(T1 item1, T2 item2)
        {
            return Tuple.Create(item1, item2);
        }

        public static Tuple<T1, T2, T3> MyTuple<T1, T2, T3>(T1 item1, T2 item2, T3 item3)
        {
            return Tuple.Create(item1, item2, item3);
        }

        public static Tuple<T1, T2, T3, T4> MyTuple<T1, T2, T3, T4>(T1 item1, T2 item2, T3 item3, T4 item4)
        {
            return Tuple.Create(item1, item2, item3, item4);
        }
    }
}
