/*
 * Splits CSV text into a grid of strings, indexed by column and then by row. It splits the text
 * into lines, then each line into fields with a regular expression that allows empty, quoted and
 * unquoted fields.
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;
using System.Linq;

namespace PA {
	/// <summary>
	/// CSV (Comma Separated Value) File.
	/// This is needed for some CSV files by reading characters delimited by escaped double quotes properly.
	/// </summary>
	public class CSVReader {
		/// <summary>
		/// This method is for parsing comma separated CSV grid data.
		/// It has support for quotes that use double quotes as the delimiter instead of backslash.
		/// </summary>
		/// <returns>Parsed CSV data.</returns>
	    /// <param name="csvText">CSV data to parse.</param>
		public static string[,] SplitCsvGrid(string csvText) {
		    // The text is split on '\n' only.
		    string[] lines = csvText.Split("\n"[0]);
			// Find the max length
			int max = 0;
			for (int l=0; l<lines.Length; l++) {
				string[] splitLine = SplitCsvLine(lines[l]);
				max = Mathf.Max(max, splitLine.Length);
			}
			// The extra column and row, and any cells missing from short rows, stay null. Callers
			// rely on this to skip rows.
			string[,] values = new string[max+1, lines.Length+1];
		    for (int i=0; i<lines.Length; i++){
				string[] row = SplitCsvLine(lines[i]);
				for (int j=0; j < row.Length; j++) {
					values[j, i] = row[j];
					// A doubled quote inside a field becomes a single quote.
					values[j, i] = values[j, i].Replace("\"\"", "\"");  //flush out unneeded quotations
				}
		    }
			return values;
		}
		
		/// <summary>
		/// Splits the given CSV line into its comma separated values.
		/// </summary>
		/// <returns>Parsed CSV line.</returns>
		/// <param name="line">CSV line to parse.</param>
		public static string[] SplitCsvLine(string line) {
			// There are three alternatives: an empty field found by lookahead, a double-quoted
			// field in which "" stands for a quote, or a run of characters with no comma or line
			// break.
			MatchCollection coll = Regex.Matches(line, @"(((?<x>(?=[,\r\n]+))|""(?<x>([^""]|"""")+)""|(?<x>[^,\r\n]+)),?)", RegexOptions.ExplicitCapture);
			string[] _cache = new string[coll.Count];
			for (int i=0; i<coll.Count; i++) {
				// Each match's captured field, without its quotes and the comma after it, becomes one field.
				_cache[i] = coll[i].Groups["x"].Value;
			}
			return _cache;
		}
	}
}
