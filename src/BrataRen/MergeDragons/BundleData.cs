/*
 * Holds bundle definitions as plain data: BundleData carries an id, name and description
 * localization keys, a type, two config objects and a list of BundleItem entries, each with an
 * item id, a type and an amount. Values are set only through the constructors, except that
 * AddBundleItem can append items after construction.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace BrataRen.MergeDragons
{
    public class BundleData
    {
        public BundleData(string i_id, string i_nameLocKey, string i_descriptionLocKey,
            BundleType i_type, BundleConfig i_config, BundleEnableConfig i_enableConfig, List<BundleItem> i_bundleItems)
        {
            ID = i_id;
            NameLocKey = i_nameLocKey;
            DescriptionLocKey = i_descriptionLocKey;
            Type = i_type;
            Config = i_config;
            EnableConfig = i_enableConfig;
            // The list is kept by reference, so items added later through AddBundleItem also
            // appear in the caller's list, unless null was passed.
            BundleItems = i_bundleItems;
        }
        public string ID { get; private set; }
        public string NameLocKey { get; private set; }
        public string DescriptionLocKey { get; private set; }
        public BundleType Type { get; private set; }
        public BundleConfig Config { get; private set; }
        public BundleEnableConfig EnableConfig { get; private set; }
        public List<BundleItem> BundleItems { get; private set; }
        public void AddBundleItem(BundleItem i_bundleItem)
        {
            // A bundle built with a null item list gets an empty list on the first add.
            if (BundleItems == null)
            {
                BundleItems = new List<BundleItem>();
            }
            BundleItems.Add(i_bundleItem);
        }
    }

    public class BundleItem
    {
        /// <summary>
        /// Leaves BundleItemID null, Type at its enum default and Amount at 0.
        /// </summary>
        public BundleItem() { }
        /// <summary>
        /// When no amount is given, Amount is 0.
        /// </summary>
        public BundleItem(string i_bundleItemID, BundleItemType i_type, int i_amount = 0)
        {
            BundleItemID = i_bundleItemID;
            Type = i_type;
            Amount = i_amount;
        }
        public string BundleItemID { get; private set; }
        public BundleItemType Type { get; private set; }
        public int Amount { get; private set; }
    }
}
