/*
 * Reads the "IAPCosts" design CSV into a static dictionary of ProductInfo keyed by product ID,
 * trimming every cell. Blank rows, rows with the wrong column count and duplicate IDs are skipped.
 * Store code then gets the ID list from CollectProductIDs and writes localised prices back through
 * SetPrice. UI code reads entries through GetProductInformation. ReadCosts only ever adds, so a
 * second call keeps the first entries and logs every row as a duplicate. Prices stay empty strings
 * until SetPrice is called for that ID.
 */
using System.Collections.Generic;
using UnityEngine;

public class IAPCosts {
    public static void ReadCosts() {
        // Six columns, taken from the member count of the CSVPos enum declared further down.
        int numColumns = System.Enum.GetValues(typeof(CSVPos)).Length;

        string goalGroupsCSV = OTAManager.Instance.LoadDesignCSVFile("IAPCosts");
        string[] lines = goalGroupsCSV.Split('\n');

        // Skip the first line! it's just headers
        for (int i = 1; i < lines.Length; i++) {
            string line = lines[i];
            if (string.IsNullOrEmpty(line.Trim())) {
                continue;
            }
            // Trimming the line and then each cell lets spaces around commas and a trailing
            // carriage return pass the column check and the int parsing.
            string[] cols = line.Trim().Split(',');
            for (int j = 0; j < cols.Length; j++) {
                cols[j] = cols[j].Trim();
            }
            // A row whose first cell is empty, such as ",,,,,", is dropped silently before the
            // column count is checked.
            if (cols.Length == 0 || cols[0] == string.Empty) {
                // completely empty lines are OK/automatically allowed
                continue;
            }
            if (cols.Length != numColumns) {
                IAPManager.logging.LogError("CSV row " + i + ": Incorrect number of columns (has " + cols.Length + ", expected " + numColumns);
                continue;
            }

            // Quantity and Visible go through int.Parse, so a non-integer in either throws and
            // stops the read. Any Visible value other than 0 counts as visible, for example "2"
            // gives true.
            ProductInfo newDataSlice = new ProductInfo(cols[(int)CSVPos.StoreCategory],
                int.Parse(cols[(int)CSVPos.Quantity]),
                cols[(int)CSVPos.ItemName],
                (int.Parse(cols[(int)CSVPos.Visible]) == 0) ? false : true,
                cols[(int)CSVPos.Description],
                cols[(int)CSVPos.ProductID]);

            // The first row for an ID wins. This includes an empty ID, so only one row with a
            // blank ProductID cell is kept.
            if (database.ContainsKey(newDataSlice.ProductID)) {
                IAPManager.logging.LogWarning("[IAPCosts] duplicate productID: " + newDataSlice.ProductID);
                continue;
            }
            database.Add(newDataSlice.ProductID, newDataSlice);
        }
        IAPManager.logging.Log("[IAPCosts] " + database.Count + " products loaded.");

    }

    /// <summary>
    /// Skips entries with an empty ID; the array order follows the dictionary's enumeration.
    /// </summary>
    public static string[] CollectProductIDs() {
        List<string> allProductIDs = new List<string>();
        foreach (KeyValuePair<string, ProductInfo> kvp in database) {
            if (!string.IsNullOrEmpty(kvp.Value.ProductID)) {
                allProductIDs.Add(kvp.Value.ProductID);
            }
        }
        string[] actualArray = allProductIDs.ToArray();
        return actualArray;
    }

    /// <summary>
    /// Finds the entry by scanning values and comparing ProductID, which matches the dictionary
    /// key. An unknown ID only logs a warning and changes nothing.
    /// </summary>
    public static void SetPrice(string productID, string localisedPrice, string currencyCode) {
        foreach (KeyValuePair<string, ProductInfo> kvp in database) {
            if (kvp.Value.ProductID == productID) {
                kvp.Value.IAPLocalisedPrice = localisedPrice;
                kvp.Value.IAPCurrencyCode = currencyCode;
                IAPManager.logging.Log ("[IAPCosts] Setting price of '" + productID + "' to '" + localisedPrice + "', currency code '" + currencyCode + "'");
                return;
            }
        }
        IAPManager.logging.LogWarning("[IAPCosts] Can't set price for productID '" + productID + ", not found in CSV file");
    }


    // Comes from CSV, products displayed in-game in shop UI
    private static Dictionary<string, ProductInfo> database = new Dictionary<string, ProductInfo>();

    /// <summary>
    /// A mutable catalogue entry: the price and currency fields start empty and are set by
    /// SetPrice, while the rest come from the CSV row.
    /// </summary>
    public class ProductInfo {
        public string IAPLocalisedPrice = string.Empty;
        public string IAPCurrencyCode = string.Empty;

        public string StoreCategory;
        public int Quantity;
        public string ItemName;
        public bool Visible;
        public string Description;

        public string ProductID;

        public ProductInfo(string storeCategory, int quantity, string itemName, bool visible, string description, string productID) {
            StoreCategory = storeCategory;
            Quantity = quantity;
            ItemName = itemName;
            Visible = visible;
            Description = description;

            this.ProductID = productID;
        }
    }

    // Keep this enum in sync with the column order in the csv:
    private enum CSVPos { StoreCategory, Quantity, ItemName, Visible, Description, ProductID };

    /// <summary>
    /// Returns null after logging an error when the ID is absent, so callers must handle null.
    /// </summary>
    public static IAPCosts.ProductInfo GetProductInformation(string productID) {
        if (database.ContainsKey(productID)) {
            IAPManager.logging.Log("[IAPCosts] GetProductInformation(" + productID + ") found in CSV file, returning '" + database[productID].IAPLocalisedPrice + "'");
            return database[productID];
        } else {
            IAPManager.logging.LogError("[IAPCosts] Can't get Product Information for productID '" + productID + "', not found in CSV file");
            return null;
        }
    }
}
