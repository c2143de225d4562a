using System.Collections.Generic;
using UnityEngine;

namespace VALRABEX.Localization
{
	/// <summary>
	/// Texts by key from the Resources table Localization/texts, one "key,text" per line.
	/// </summary>
	public class LocalizationService : Singleton<LocalizationService>
	{
		private Dictionary<string, string> texts = new Dictionary<string, string>();

		private void Awake()
		{
			string[,] grid = CSVReader.SplitCsvGrid(Resources.Load<TextAsset>("Localization/texts").text);
			for (int row = 0; row < grid.GetLength(1); row++)
			{
				if (grid[0, row] != null)
				{
					texts[grid[0, row]] = grid[1, row];
				}
			}
		}

		/// <summary>
		/// An unknown key is returned as it is, so the label shows the key instead of nothing.
		/// </summary>
		public string GetTextByKey(string key)
		{
			string text;
			return texts.TryGetValue(key, out text) ? text : key;
		}
	}
}
