/*
 * Persists production orders by rebuilding the "ProductOrders" table from
 * IndustryProductionManager.Inst.orderList just before each save, and reads them back as a list.
 * After Load and after CreateDefault it runs IndustryProductionManager.Inst.Init again.
 */
using System.Collections.Generic;
using UnityEngine;
using Databox;

/// <summary>
/// 與產業系統生產系統有關的紀錄
/// </summary>
public class IndustryWorldManager : BaseWorldManager {
    private readonly string PRODUCT_DB_TABLE_NAME = "ProductOrders";
    private readonly string PRODUCT_DB_VALUE_NAME = "ProductOrder";

    public static IndustryWorldManager Inst;
    private void Awake() {
        Inst = this;
        InitData("IndustryWorld");
    }
    public override void Load(string path) {
        base.Load(path);
        IndustryProductionManager.Inst.Init();
    }
    public List<IndustryProductOrder> GetOrderList() {
        List<IndustryProductOrder> tmpList = new List<IndustryProductOrder>();
        // A missing table yields an empty list, never null.
        if (IsDatabaseContainTable(PRODUCT_DB_TABLE_NAME)) {
            foreach (string orderID in GetEntryList(PRODUCT_DB_TABLE_NAME)) {
                IndustryProductOrder tmpOrder = GetIndustryProductOrder(PRODUCT_DB_TABLE_NAME, orderID, PRODUCT_DB_VALUE_NAME);
                tmpList.Add(tmpOrder);
            }
        }
        return tmpList;
    }

    protected override void OnBeforeSave() {
        // Empties the whole database first, so orders no longer in orderList are dropped; each
        // order is keyed factoryID + "_" + order, so factory "F2" with order 5 gives "F2_5".
        Clear();
        foreach(IndustryProductOrder order in IndustryProductionManager.Inst.orderList) {
            SetIndustryProductOrder(PRODUCT_DB_TABLE_NAME, order.factoryID + "_" + order.order.ToString(), PRODUCT_DB_VALUE_NAME, order);
        }
    }

    public override void CreateDefault() {
        Clear();

        IndustryProductionManager.Inst.Init();
    }
}
