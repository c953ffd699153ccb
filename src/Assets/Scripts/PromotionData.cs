/*
 * Loads a list of timed promotion events from a bundled XML file into a static instance, and
 * builds one built-in event when the loader returns nothing. GetPromotionEventByTime then finds
 * the event whose time window contains a given moment. In debug builds that window opens at
 * DebugStartTime instead of StartTime. Each event holds item quantities that are looked up by item
 * id.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[System.Serializable]
public class PromotionData
{
    /// <summary>
    /// Set by Init. SaveResource does nothing while it is null, and GetPromotionEventByTime
    /// searches its event list, so Init must run before either of them.
    /// </summary>
    public static PromotionData inst;
    public List<PromotionEvent> PromotionEvents;

    public PromotionData()
    {
    }
    public static void Init()
    {
        inst = FileVersionManager.LoadXMLbyVersion<PromotionData>("PromotionDataNew.xml");
        if (inst == null)
        {
            inst = new PromotionData();
            inst.PromotionEvents = new List<PromotionEvent>();

            PromotionEvent promotion = new PromotionEvent();
            promotion.EventName = "Debug";
            promotion.Items = new List<PromotionItem>();
            promotion.Items.Add(new PromotionItem() { ItemId = "hard.currency.15", Quantity = 30 });
            promotion.DebugStartTime = new DateTime(2014,1,20,0,0,0);
            promotion.StartTime = new DateTime(2014, 2, 11, 0, 0, 0);
            promotion.EndTime = new DateTime(2014,2,19,0,0,0);
            inst.PromotionEvents.Add(promotion);
        }
    }
    public static void SaveResource()
    {
        if (inst == null) return;
        string xmlresult = XML.SerializeObject(inst, "PromotionData");

        XML.CreateUserXML("PromotionData.xml", xmlresult);
    }
    public PromotionEvent GetPromotionEventByTime(DateTime time)
    {
        PromotionEvent ret;
        
        if (Debug.isDebugBuild)
        {
            // Both bounds are exclusive, so a time exactly at the start or at EndTime matches
            // nothing. Find returns the first matching event in list order, or null when no event
            // covers the time.
            ret = PromotionData.inst.PromotionEvents.Find(p => time > p.DebugStartTime && time < p.EndTime);
        }
        else
        {
            ret = PromotionData.inst.PromotionEvents.Find(p => time > p.StartTime && time < p.EndTime);
        }
        return ret;
    }
}

[Serializable]
public class PromotionItem
{
    public string ItemId;
    public int Quantity;
}
[Serializable]
public class PromotionEvent
{
    public string EventName;
    public List<PromotionItem> Items;
    public DateTime DebugStartTime = new DateTime(2014, 1, 1, 0, 0, 0);
    public DateTime StartTime = new DateTime(2013, 12, 25, 0, 0, 0);
    public DateTime EndTime = new DateTime(2014, 1, 1, 0, 0, 0);

    public int GetQuantityById(string itemId)
    {
        PromotionItem item = Items.Find(m => m.ItemId == itemId);
        // Returns 0 when no item has the id. Items must be non-null, since Find is called on it
        // directly.
        return item != null?item.Quantity:0;
    }
    

}
