using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's data sheets: tab-separated text files under Resources/Data, named without their
/// extension. The first line names the columns; each further line is a row. Rows of several
/// sheets are read in sheet order, then row order.
/// </summary>
public class ExcelTextDatabase
{
	public readonly List<ExcelRow> Rows = new List<ExcelRow>();

	public ExcelTextDatabase(string filename) : this(new[] { filename })
	{
	}

	public ExcelTextDatabase(string[] filenames)
	{
		foreach (string filename in filenames)
		{
			string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Data", filename + ".tsv"));
			string[] columns = lines[0].Split('\t');
			for (int i = 1; i < lines.Length; i++)
			{
				if (lines[i].Trim().Length == 0)
				{
					continue;
				}
				Rows.Add(new ExcelRow(columns, lines[i].Split('\t')));
			}
		}
	}
}

/// <summary>
/// One row of a data sheet, read by column name.
/// </summary>
public class ExcelRow
{
	private readonly Dictionary<string, string> cells = new Dictionary<string, string>();

	public ExcelRow(string[] columns, string[] values)
	{
		for (int i = 0; i < columns.Length; i++)
		{
			cells[columns[i].Trim()] = i < values.Length ? values[i].Trim() : string.Empty;
		}
	}

	public bool HasColumn(string column)
	{
		return cells.ContainsKey(column);
	}

	public ExcelCell this[string column]
	{
		get { return new ExcelCell(cells.TryGetValue(column, out string value) ? value : string.Empty); }
	}
}

/// <summary>
/// A cell's text, read as the type the caller casts it to; an empty cell has no value.
/// </summary>
public struct ExcelCell
{
	private readonly string text;

	public ExcelCell(string text)
	{
		this.text = text;
	}

	public bool HasValue
	{
		get { return !string.IsNullOrEmpty(text); }
	}

	public string String()
	{
		return text;
	}

	public static explicit operator string(ExcelCell cell)
	{
		return cell.text;
	}

	public static explicit operator int(ExcelCell cell)
	{
		return cell.HasValue ? int.Parse(cell.text, CultureInfo.InvariantCulture) : 0;
	}

	public static explicit operator float(ExcelCell cell)
	{
		return cell.HasValue ? float.Parse(cell.text, CultureInfo.InvariantCulture) : 0f;
	}

	public static explicit operator bool(ExcelCell cell)
	{
		return cell.HasValue && (cell.text == "1" || cell.text.Equals("true", StringComparison.OrdinalIgnoreCase) || cell.text.Equals("yes", StringComparison.OrdinalIgnoreCase));
	}
}
