/*
 * Loads the daily chest schedule from a text table into a static list, one entry per row that has
 * a Step, and maps a day count onto that list cyclically.
 */
using BrataRen.MergeDragons;
using System.Collections.Generic;

public class DailyChestDefinition
{
    const string k_DataResourceFileName = "_Data_DailyChests";

    public int Step;
    public string ChestId;

    public DailyChestDefinition(ExcelRow row)
    {
        this.Step = (int)row["Step"];
        this.ChestId = (string)row["Chest ID"];
    }

    public static List<DailyChestDefinition> Definitions = new List<DailyChestDefinition>();

    /// <summary>
    /// Appends without clearing, so each call adds the table's rows again.
    /// </summary>
    public static void LoadDailyChestDefinitions()
    {
        ExcelTextDatabase db = new ExcelTextDatabase(k_DataResourceFileName);
        DailyChestDefinition Def = null;
        foreach (ExcelRow row in db.Rows)
        {
            // Rows with an empty Step cell are skipped.
            if (string.IsNullOrEmpty(row["Step"].String()))
                continue;
            Def = new DailyChestDefinition(row);
            DailyChestDefinition.Definitions.Add(Def);
        }
    }

    public static DailyChestDefinition GetChestDefinitionAfterDays(int index)
    {
        // Wraps around: with 7 definitions, index 9 gives entry 2. An empty list makes the modulo
        // throw.
        index %= Definitions.Count;
        return Definitions[index];
    }
}
