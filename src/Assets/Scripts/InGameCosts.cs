/*
 * Loads per-item coin prices from the "InGameCosts" design CSV, fetched through OTAManager, and
 * spends coins from the player's inventory to buy an item by name. The price table is built on the
 * first read of AllCostsFromCSV and then cached in a static dictionary. Calling ReadCosts again
 * rebuilds the table. TryPurchase looks up the price, subtracts coins from Inventory.Currencies
 * and saves the inventory only when the subtraction succeeded.
 */
using UnityEngine;
using System.Collections.Generic;

public class InGameCosts
{
    public class CostInfo
    {
        public int CostCoins;

        public CostInfo(int costCoins)
        {
            CostCoins = costCoins;
        }
    }

    /// <summary>
    /// Gives the column order of each CSV row. Its member count is also the expected column count,
    /// so a new column needs a new member here, in the matching position.
    /// </summary>
    private enum CSVPos
    {
        Item,
        CostCoins,
    }

    private static Dictionary<string, CostInfo> _AllCostsFromCSV = null;
    public static Dictionary<string, CostInfo> AllCostsFromCSV
    {
        get
        {
            if(_AllCostsFromCSV == null)
            {
                ReadCosts();
            }

            return _AllCostsFromCSV;
        }
    }

    public static void ReadCosts()
    {
        // Assigned before the loop so the AllCostsFromCSV getter used below returns this
        // dictionary instead of calling ReadCosts again.
        _AllCostsFromCSV = new Dictionary<string, CostInfo>();
        int numColumns = System.Enum.GetValues(typeof(CSVPos)).Length;

        // Read the CSV file
        string contents = OTAManager.Instance.LoadDesignCSVFile("InGameCosts");
        string[] lines = contents.Split('\n');
        for (int i = 1; i < lines.Length; i++)	// NOTE: i is starting at 1 to skip labels line
        {
            string line = lines[i];
            if (string.IsNullOrEmpty(line.Trim()))
            {
                continue;
            }

            // A row "X,250" becomes key "X" with cost 250. A repeated item name makes
            // Dictionary.Add throw, and a non-integer cost makes int.Parse throw.
            string[] splits = line.Split(',');
            if (splits.Length != numColumns)
            {
                Debug.LogError("CSV row " + i + ": Incorrect number of columns (has " + splits.Length + ", expected " + numColumns);
                continue;
            }

            AllCostsFromCSV.Add(	
                splits[(int)CSVPos.Item],
                new CostInfo(
                int.Parse(splits[(int)CSVPos.CostCoins])));
        }
    }

    public static bool TryPurchase(string itemName)
    {
        if(!InGameCosts.AllCostsFromCSV.ContainsKey(itemName))
        {
            Debug.Log("Warning: Item to purchase '" + itemName + "' not found in the inventory");
            return false;
        }

        CostInfo costInfo = InGameCosts.AllCostsFromCSV[itemName];

        // A cost of zero or less never succeeds. Subtract returns false and leaves coins unchanged
        // when the balance is too small, so Save runs only after coins were actually taken.
        if(costInfo.CostCoins > 0 && Inventory.Currencies.Subtract(Inventory.CurrencyTypes.Coins, costInfo.CostCoins))
        {
            Inventory.Save();
            return true;
        }

        return false;
    }
}
