/*
 * Reads a sparse matrix from a comma-separated text file. The first line gives the row and column
 * counts, and each later line gives a row, a column and a value. Cells that are not listed stay 0.
 * Returns null when the file does not exist.
 */
using System;
using System.Globalization;
using System.IO;

namespace Utilities
{
    public class MatrixReader
    {
        public static double[,] ReadDoubleMatrix(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            var reader = new StreamReader(path);
            var line = reader.ReadLine();
            var nums = line.Split(',');

            // The header counts are parsed with the current culture; the entry lines use the
            // invariant culture.
            var m = int.Parse(nums[0]);
            var n = int.Parse(nums[1]);

            var result = new double[m, n];
            while ((line = reader.ReadLine()) != null)
            {
                nums = line.Split(',');
                result[int.Parse(nums[0], NumberFormatInfo.InvariantInfo), int.Parse(nums[1], NumberFormatInfo.InvariantInfo)] = double.Parse(nums[2], NumberFormatInfo.InvariantInfo);
            }
            reader.Close();
            return result;
        }
    }
}
