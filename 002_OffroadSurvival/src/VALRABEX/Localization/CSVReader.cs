/*
 * Turns CSV text into a [column, row] string grid: the text is split into lines, each line into at
 * most two fields, and doubled quotes in each field collapse to one.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace VALRABEX.Localization
{
	public class CSVReader
	{
		public static string[,] SplitCsvGrid(string csvText)
		{
			string[] lines = System.Text.RegularExpressions.Regex.Split(csvText, "\r\n|\r|\n");
						
			int columnCount = 0;
			for (int i = 0; i < lines.Length; i++)
			{
				string[] row = SplitCsvLine(lines[i]);
				columnCount = Mathf.Max(columnCount, row.Length);
			}
			
			
			// Indexed [column, row]; columnCount holds the widest line's field count, and the extra
			// last row stays null.
			string[,] result = new string[columnCount,lines.Length + 1];
			
			for (int y = 0; y < lines.Length; y++)
			{
				string[] row = SplitCsvLine(lines[y]);
				for (int x = 0; x < row.Length; x++)
				{
					
					result[x, y] = row[x];
					
					result[x, y] = result[x, y].Replace("\"\"", "\"");
				}
				
			}
			
			return result;
		}

		public static string[] SplitCsvLine(string line)
		{
			// The limit of 2 keeps the rest of the line, spaces and commas included, as the second
			// field: "title,Big Car" gives "title" and "Big Car". An empty line gives no fields,
			// so its grid row stays null.
			return line.Split(new char[] { ',', ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		}
	}
}
