using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

/// <summary>
/// Purchase utility.
/// </summary>
public class PurchaseUtility
{
    /// <summary>
    /// The shared sign request.
    /// </summary>
    private static string sharedSignRequest;

    /// <summary>
    /// The request identifier.
    /// </summary>
    private static string requestId;

    /// <summary>
    /// The is init.
    /// </summary>
    private static bool _isInit;

    /// <summary>
    /// The is debug.
    /// </summary>
    public static bool _isDebug;

    /// <summary>
    /// The is waiting for response.
    /// </summary>
    private static bool _isWaitingForResponse;

    /// <summary>
    /// The is call purchase order.
    /// </summary>
    private static bool _isCallPurchaseOrder;

    /// <summary>
    /// The is add amazon iap manager to GameObject.
    /// </summary>
    private static bool _isAddAmazonIAPManagerToGameObject;

    /// <summary>
    /// The market key. Application's public key used to verify digital signatures
    /// </summary>
    private static string _marketKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

    /// <summary>
    /// Gets the item list.
    /// </summary>
    /// <value>
    /// The item list.
    /// </value>
    public static List<PurchaseItemData> ItemList { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this instance is ready.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is ready; otherwise, <c>false</c>.
    /// </value>
    public static bool IsReady { get; private set; }

    /// <summary>
    /// Gets or sets the amazon user identifier.
    /// </summary>
    /// <value>
    /// The amazon user identifier.
    /// </value>
    public static string AmazonUserId { get; set; }

    /// <summary>
    /// Gets or sets the reclaim item.
    /// </summary>
    /// <value>
    /// The enable reclaim.
    /// </value>
    public static bool EnableReclaim { get; set; }

    /// <summary>
    /// Gets or sets the output message list.
    /// </summary>
    /// <value>
    /// The output message list.
    /// </value>
    public static List<MessageData> OutputMessageList { get; private set; }

    /// <summary>
    /// Gets or sets the android distribution channel.
    /// </summary>
    /// <value>
    /// The android distribution channel.
    /// </value>
    public static DistributionChanel AndroidDistributionChannel { get; set; } = DistributionChanel.GooglePlay; // the game ships on Google Play

    /// <summary>
    /// The message dictionary.
    /// </summary>
    private static Dictionary<int, MessageData> _returnMessageDictionary;

    /// <summary>
    /// Types of the currnet error.
    /// </summary>
    private static ErrorType _currentError;

    /// <summary>
    /// The purchase message. Store data to temp before call purchase event
    /// </summary>
    private static PurchaseItemData _tmpPurchaseItem;

    /// <summary>
    /// The is pause app.
    /// </summary>
    private static bool _isPauseApp;

    /// <summary>
    /// The transaction.
    /// </summary>
    private static GooglePurchase _transaction;

    /// <summary>
    /// The products.
    /// </summary>
    public static List<GoogleSkuInfo> _products;

    /// <summary>
    /// The purchase item list.
    /// </summary>
    private static List<GooglePurchase> _purchasedItemList;

    /// <summary>
    /// The incomplete purchase. 
    /// </summary>
    private static List<PurchaseItemData> _incompletePurchase;

    /// <summary>
    /// Types of the event.
    /// </summary>
    public enum PurchaseEventType
    {
        /// The purchase not support.
        PurchaseNotSupport = 0,

        /// The purchase support.
        PurchaseSupport = 1,

        /// The query inventory failed.
        QueryInventoryFailed = 2,

        /// The purchase success.
        PurchaseSuccess = 3,

        /// The purchase fail.
        PurchaseFail = 4,

        /// The consume item fail.
        ConsumeItemFail = 5,

        /// The consume item success.
        ConsumeItemSuccess = 6,

        /// The purchase cancelled.
        PurchaseCancelled = 7,

        /// The reclaim incomplete purchase.
        ReclaimIncompletePurchase = 8,

        /// The wait for response.
        WaitForResponse = 9,

        /// The no internet connection.
        NoInternetConnection = 10,

        /// The no goolge account.
        NoGoogleAccount = 11,

        /// Order fulfilled
        OrderFulfillmentSuccess = 12,

        /// Purchase initiated
        PurchaseInitiated = 13, PurchaseSuccessGold = OrderFulfillmentSuccess, OrderFulfillmentFailure = 14, PurchaseError = PurchaseFail
    }

    /// <summary>
    /// The type of the error.
    /// </summary>
    public enum ErrorType
    {
        /// <summary>
        /// The no error.
        /// </summary>
        NoError,

        /// <summary>
        /// The no internet connection.
        /// </summary>
        NoInternetConnection,

        /// <summary>
        /// The not login goolge account.
        /// </summary>
        NoGoogleAccount
    }

    /// <summary>
    /// Distribution Platform.
    /// </summary>
    public enum DistributionChanel
    {
        /// The apple app store.
        AppleStore,

        /// The google play.
        GooglePlay,

        /// The Amazon b2b and b2c
        Amazon
    }

    /// <summary>
    /// Result callback.
    /// </summary>
    /// <param name="result">Result.</param>
    public delegate void ResultCallbackDelegate(object result);

    /// <summary>
    /// Inits this instance.
    /// </summary>
    public static void Init()
    {
        // Runs only while _isInit is false, so repeated calls do not subscribe the store handlers
        // twice; UnBindPurchase is the only shown code that clears the flag again.
        if (!_isInit)
        {
            // IsReady stays false until a store readiness handler sets it, or until debug mode
            // sets it below, so PurchaseItemWithRestrictionChecking dispatches nothing before
            // then.
            IsReady = false;
            _isWaitingForResponse = false;
            _isCallPurchaseOrder = false;
            _isPauseApp = false;

            Utils.LogWarning("PurchaseUtility.Init() Call");

            ItemList = new List<PurchaseItemData>();

            // The catalog comes back sorted by Index; if a node is missing or malformed, the
            // exception leaves Init before _isInit is set, so a later call tries again.
            ItemList = GetPurchaseItemListfromXml();

            OutputMessageList = new List<MessageData>();

            _currentError = ErrorType.NoError;
            // One slot per error or result type, where null means nothing is pending; the alert OK
            // handlers forward a slot only when it is non-null and then reset it, so each message
            // reaches OutputMessageList at most once.
            _returnMessageDictionary = new Dictionary<int, MessageData>();
            _returnMessageDictionary.Add((int)PurchaseEventType.ConsumeItemFail, null);
            _returnMessageDictionary.Add((int)PurchaseEventType.ConsumeItemSuccess, null);
            _returnMessageDictionary.Add((int)PurchaseEventType.PurchaseFail, null);
            _returnMessageDictionary.Add((int)PurchaseEventType.PurchaseNotSupport, null);
            _returnMessageDictionary.Add((int)PurchaseEventType.PurchaseSuccess, null);
            _returnMessageDictionary.Add((int)PurchaseEventType.PurchaseSupport, null);
            _returnMessageDictionary.Add((int)PurchaseEventType.QueryInventoryFailed, null);
            _returnMessageDictionary.Add((int)PurchaseEventType.PurchaseCancelled, null);
            _returnMessageDictionary.Add((int)PurchaseEventType.NoInternetConnection, null);
            _returnMessageDictionary.Add((int)PurchaseEventType.NoGoogleAccount, null);

            // Any channel other than GooglePlay, AppleStore included, takes the Amazon branch.
            if (AndroidDistributionChannel == DistributionChanel.GooglePlay)
            {
                Utils.LogWarning("PurchaseUtility.Init() : GoogleIAB.init(_marketKey) Call");
                // Binding is asynchronous; the flow continues in InAppSupportReady, which
                // activates the handlers and queries inventory, or in InAppNotSupport.
                GoogleIAB.init(_marketKey);
                GoogleIABManager.billingSupportedEvent += InAppSupportReady;
                GoogleIABManager.billingNotSupportedEvent += InAppNotSupport;
                Utils.LogWarning("PurchaseUtility.Init() : GUID: " + SystemInfo.deviceUniqueIdentifier);
                GoogleIAB.enableLogging(true);
            }
            else
            {
                Utils.LogWarning("PurchaseUtility.Init() : AmazonIAB.initiateItemDataRequest() Call");
                // The handlers are subscribed before the request so its result is caught; the
                // request names every catalog Id.
                AmazonIAPManager.itemDataRequestFailedEvent += amazonItemDataRequestFailedEvent;
                AmazonIAPManager.itemDataRequestFinishedEvent += amazonItemDataRequestFinishedEvent;

                var PurchaseItemIdList = ItemList.Select(x => x.Id).ToArray();
                AmazonIAP.initiateItemDataRequest(PurchaseItemIdList);

                // Requested only when no id is set; the response handler logs the id and
                // unsubscribes itself, and it does not assign AmazonUserId.
                if (AmazonUserId == null || AmazonUserId == string.Empty)
                {
                    Utils.LogWarning("PurchaseUtility.Init() : AmazonIAB.initiateGetUserIdRequest() Call");
                    AmazonIAPManager.onGetUserIdResponseEvent += amazonOnGetUserIdResponseEvent;
                    AmazonIAP.initiateGetUserIdRequest();
                }
            }

            // Debug mode marks the store ready at once, so a purchase goes to SendDebugResult
            // without waiting for inventory.
            if (_isDebug)
            {
                IsReady = true;
            }

            Utils.LogWarning("PurchaseUtility.Init() : EtceteraAndroid.initTTS() Call");
            EtceteraAndroid.initTTS();

            // Reclaim starts off; the reclaim path sets it back to true after Init returns, in
            // CheckNetSuccessForReclaimInit.
            EnableReclaim = false;
            _incompletePurchase = new List<PurchaseItemData>();

            // Set last, so a failure earlier in Init leaves the class uninitialized.
            _isInit = true;
        }
    }

    /// <summary>
    /// Attachs the amazon IAP manager to scene.
    /// </summary>
    /// <param name="gameObj">Game object.</param>
    public static void AttachIAPManagerToScene(GameObject gameObj)
    {
        // Adds the Amazon manager component once per process and only for the Amazon channel;
        // UnBindPurchase does not reset this flag.
        if (_isAddAmazonIAPManagerToGameObject == false && AndroidDistributionChannel == DistributionChanel.Amazon)
        {
            gameObj.AddComponent("AmazonIAPManager");
            _isAddAmazonIAPManagerToGameObject = true;
        }
    }

    /// <summary>
    /// Inits the item list.
    /// </summary>
    public static void InitItemList()
    {
        // Reloads the catalog and resets message state without touching store bindings or _isInit;
        // replacing OutputMessageList drops any messages the caller has not read yet.
        Utils.LogWarning("PurchaseUtility.InitItemList()");
        ItemList = new List<PurchaseItemData>();
        ItemList = GetPurchaseItemListfromXml();
        _incompletePurchase = new List<PurchaseItemData>();

        OutputMessageList = new List<MessageData>();

        _returnMessageDictionary = new Dictionary<int, MessageData>();
        _returnMessageDictionary.Add((int)PurchaseEventType.ConsumeItemFail, null);
        _returnMessageDictionary.Add((int)PurchaseEventType.ConsumeItemSuccess, null);
        _returnMessageDictionary.Add((int)PurchaseEventType.PurchaseFail, null);
        _returnMessageDictionary.Add((int)PurchaseEventType.PurchaseNotSupport, null);
        _returnMessageDictionary.Add((int)PurchaseEventType.PurchaseSuccess, null);
        _returnMessageDictionary.Add((int)PurchaseEventType.PurchaseSupport, null);
        _returnMessageDictionary.Add((int)PurchaseEventType.QueryInventoryFailed, null);
        _returnMessageDictionary.Add((int)PurchaseEventType.PurchaseCancelled, null);
        _returnMessageDictionary.Add((int)PurchaseEventType.NoInternetConnection, null);
        _returnMessageDictionary.Add((int)PurchaseEventType.NoGoogleAccount, null);

        EtceteraAndroid.initTTS();
    }

    /// <summary>
    /// Clears the message data.
    /// </summary>
    public static void ClearMessageData()
    {
        // Callers read OutputMessageList and then clear it here; before Init or InitItemList the
        // list is null and this throws.
        OutputMessageList.Clear();
    }

    /// <summary>
    /// Determines whether this instance is init.
    /// </summary>
    /// <returns><c>true</c> if this instance is init; otherwise, <c>false</c>.</returns>
    public static bool IsInit()
    {
        return _isInit;
    }

    /// <summary>
    /// Reclaims the item.
    /// </summary>
    public static void ReclaimItem()
    {
        // Unbinds first so the following Init runs fully, and shows the dialog afterwards because
        // UnBindPurchase hides it; setting EnableReclaim before the check makes
        // CheckNetFailForInit skip its alert, and on success the flow continues in
        // CheckNetSuccessForReclaimInit.
        Utils.LogWarning("PurchaseUtility.ReclaimItem() Call");
        UnBindPurchase();
        EtceteraAndroid.showProgressDialog(Localization.res.PurchaseWaitForServerText, Localization.res.PurchaseWaitForServerDetail);
        _isWaitingForResponse = true;
        Utils.LogWarning("PurchaseUtility.ReclaimItem() , Check Internet for Init.");
        EnableReclaim = true;
        NetworkChecker.inst.CheckConnection(CheckNetSuccessForReclaimInit, CheckNetFailForInit);
    }

    /// <summary>
    /// Pause this instance.
    /// </summary>
    public static void Pause()
    {
        Utils.LogWarning("PurchaseUtility.Pause() Call");
        // Hides the dialog but keeps _isWaitingForResponse, so Resume can show it again.
        if (_isWaitingForResponse)
        {
            EtceteraAndroid.hideProgressDialog();
        }

        // onPurchaseSuccess reads this flag and skips consuming while the app is paused.
        _isPauseApp = true;
    }

    /// <summary>
    /// Resume this instance.
    /// </summary>
    public static void Resume()
    {
        // Does nothing when uninitialized, so a pause recorded then stays set until Init clears
        // _isPauseApp.
        if (_isInit)
        {
            Utils.LogWarning("PurchaseUtility.Resume() Call");
            if (_isWaitingForResponse)
            {
                EtceteraAndroid.showProgressDialog(Localization.res.PurchaseWaitForServerText, Localization.res.PurchaseWaitForServerDetail);
            }

            _isPauseApp = false;
        }
    }

    /// <summary>
    /// Unbinds the google play IAB.
    /// </summary>
    public static void UnBindPurchase()
    {
        // Clears _isInit first so Init can bind again; removing a handler that was never added is
        // a no-op for C# events, so the removals are harmless on any path.
        if (_isInit)
        {
            _isInit = false;

            Utils.LogWarning("PurchaseUtility.UnBindPurchase() Call");

            // Unread messages are discarded, but IsReady and EnableReclaim keep their values.
            OutputMessageList = new List<MessageData>();

            _incompletePurchase = new List<PurchaseItemData>();
            _isWaitingForResponse = false;
            // The channel at unbind time decides which handler set is removed, so
            // AndroidDistributionChannel should not change while bound.
            if (AndroidDistributionChannel == DistributionChanel.GooglePlay)
            {
                GoogleIABManager.billingSupportedEvent -= InAppSupportReady;
                GoogleIABManager.billingNotSupportedEvent -= InAppNotSupport;
                GoogleIABManager.purchaseSucceededEvent -= onPurchaseSuccess;
                GoogleIABManager.purchaseFailedEvent -= onPurchaseFail;
                GoogleIABManager.consumePurchaseFailedEvent -= onConsumePurchaseFailed;
                GoogleIABManager.consumePurchaseSucceededEvent -= onConsumeSuccess;
                GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
                GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
                
                GoogleIAB.unbindService();
            }
            else
            {
                AmazonIAPManager.itemDataRequestFailedEvent -= amazonItemDataRequestFailedEvent;
                AmazonIAPManager.itemDataRequestFinishedEvent -= amazonItemDataRequestFinishedEvent;
                AmazonIAPManager.onSdkAvailableEvent -= amazonOnSdkAvailableEvent;
                AmazonIAPManager.purchaseUpdatesRequestFailedEvent -= amazonPurchaseUpdatesRequestFailedEvent;
                AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent -= amazonPurchaseUpdatesRequestSuccessfulEvent;
                AmazonIAPManager.purchaseFailedEvent -= AmazonPurchaseFailedEvent;
                AmazonIAPManager.purchaseSuccessfulEvent -= AmazonPurchaseSuccessfulEvent;
            }

            EtceteraAndroid.hideProgressDialog();

            _currentError = ErrorType.NoError;
            // Drops the stored item, so a later ChecknetSuccess or pending purchase has no item
            // until PurchaseItem runs again.
            _tmpPurchaseItem = null;
        }
    }

    /// <summary>
    /// Purchases the item.
    /// </summary>
    /// <param name="item">Item.</param>
    public static void PurchaseItem(PurchaseItemData item, string requestId = "")
    {
        // requestId is used only in this log line, and the static field of the same name is left
        // alone; a null item throws here.
        Utils.LogWarning("PurchaseUtility.PurchaseItem() item : " + item.Id + "requestId :" + requestId);
        EtceteraAndroid.showProgressDialog(Localization.res.PurchaseWaitForServerText, Localization.res.PurchaseWaitForServerDetail);
        _isWaitingForResponse = true;
        _tmpPurchaseItem = item;
        EnableReclaim = false;
        SceneStateManager.IsLoading = true;
        // The purchase is not issued here: CheckNetSuccessForPurchase runs Init and sets
        // _isCallPurchaseOrder, and a readiness handler then issues the purchase for
        // _tmpPurchaseItem.
        NetworkChecker.inst.CheckConnection(CheckNetSuccessForPurchase, ChecknetFail);
    }

    /// <summary>
    /// Checks the network fail response.
    /// </summary>
    /// <param name="error">Message.</param>
    public static void ChecknetFail(string error)
    {
        // Stores the NoInternetConnection message and shows an alert, and the OK handler forwards
        // the message; this needs the dictionary that Init creates.
        Utils.LogWarning("PurchaseUtility.ChecknetFail() error : " + error);

        var data = new MessageData();
        data.From = 11;
        data.To = 12;
        data.EventType = (int)PurchaseEventType.NoInternetConnection;
        var resultHolder = new List<object>();

        resultHolder.Add(error);
        data.Data = resultHolder;

        _returnMessageDictionary[(int)PurchaseEventType.NoInternetConnection] = data;

        EtceteraAndroid.hideProgressDialog();
        _isWaitingForResponse = false;

        _currentError = ErrorType.NoInternetConnection;

        // Subscribed before the alert is shown so the button press reaches the handler, which
        // unsubscribes itself so it fires once per alert.
        EtceteraAndroidManager.alertButtonClickedEvent += onEtceteraNoInternetConnectionOkPressed;

        EtceteraAndroid.showAlert(Localization.res.NoConnectText, Localization.res.NoConnectDetailText, Localization.res.OK);
        SceneStateManager.IsLoading = false;
    }

    /// <summary>
    /// Checks the network success response.
    /// </summary>
    /// <param name="message">Messasge.</param>
    public static void ChecknetSuccess(string message)
    {
        // Skips Init and the network flags and purchases _tmpPurchaseItem at once, so it only
        // dispatches when the class is already initialized and ready.
        Utils.LogWarning("PurchaseUtility.ChecknetSuccess() message : " + message);
        EtceteraAndroid.hideProgressDialog();
        _isWaitingForResponse = false;

        PurchaseItemWithRestrictionChecking(_tmpPurchaseItem);
    }

    /// <summary>
    /// Purchase Item with 
    /// </summary>
    public static void PurchaseItemWithRestrictionChecking(PurchaseItemData item)
    {
        // Outcomes: when uninitialized nothing happens; when ready the store call (or debug
        // result) is made; when not ready with NoGoogleAccount an alert is shown; when not ready
        // with any other error nothing happens and no message is produced.
        Utils.LogWarning("PurchaseUtility.PurchaseItemWithRestrictionChecking()");

        Utils.LogWarning("PurchaseUtility.PurchaseItemWithRestrictionChecking() Item:" + item.Id);
        if (_isInit)
        {
            if (IsReady)
            {
                Utils.LogWarning("PurchaseUtility.PurchaseItemWithRestrictionChecking() Ready to Purchase");
                Utils.LogWarning("PurchaseUtility.PurchaseItemWithRestrictionChecking() QueryInventory  Success");

                try
                {
                    // In either channel, debug mode replaces the store call with a synthetic
                    // PurchaseSuccess message.
                    if (AndroidDistributionChannel == DistributionChanel.GooglePlay)
                    {
                        if (_isDebug)
                        {
                            Utils.LogWarning("PurchaseUtility.PurchaseItem() Debug Purchase");
                            SendDebugResult(item);
                        }
                        else
                        {
                            GoogleIAB.purchaseProduct(item.Id);
                        }
                    }
                    else
                    {
                        if (_isDebug)
                        {
                            Utils.LogWarning("PurchaseUtility.PurchaseItem() Debug Purchase");
                            SendDebugResult(item);
                        }
                        else
                        {
                            AmazonIAP.initiatePurchaseRequest(item.Id);
                        }
                    }

                    // IsLoading is set back to false by the failure and success callbacks
                    // (onPurchaseFail, onConsumeSuccess, onConsumePurchaseFailed,
                    // AmazonPurchaseSuccessfulEvent).
                    SceneStateManager.IsLoading = true;
                }
                catch (Exception e)
                {
                    // A thrown plugin call is only logged; no message reaches OutputMessageList.
                    Utils.LogWarning("PurchaseUtility.PurchaseItem() Exception Error : " + e.Message);
                }
            }
            else if (_currentError == ErrorType.NoGoogleAccount)
            {
                Utils.LogWarning("PurchaseUtility.PurchaseItem() QueryInventory Fail");
                EtceteraAndroidManager.alertButtonClickedEvent += onEtceteraInAppNotSupportOkPressed;
                EtceteraAndroid.showAlert(Localization.res.PurchaseNoGoogleAccountText, Localization.res.PurchaseNoGoogleAccountDetail, Localization.res.OK);
            }
        }
    }

    /// <summary>
    /// Process InComplete PurchaseItem
    /// </summary>
    public static void ProcessInCompletePurchaseItem()
    {
        // _incompletePurchase holds catalog items that the last inventory query reported as
        // Purchased; this needs Init to have created the list.
        Utils.LogWarning("PurchaseUtility.ProcessInCompletePurchaseItem() Call");
        if (_incompletePurchase.Count > 0)
        {
            Utils.LogWarning("PurchaseUtility.ProcessInCompletePurchaseItem() Total in complete Item : " + _incompletePurchase.Count);
            // Asks the user first, and the consumes happen only when OK is pressed.
            EtceteraAndroidManager.alertButtonClickedEvent += onEtceteraHandleInCompletePurchase;
            EtceteraAndroid.showAlert(Localization.res.PendingPurchaseHeader, Localization.res.PendingPurchaseBody, Localization.res.OK);
        }
        else
        {
            // With nothing to reclaim, reclaim mode ends and the store is unbound, so a later
            // purchase rebinds through Init.
            Utils.LogWarning("PurchaseUtility.ProcessInCompletePurchaseItem() On incomplete Item.");
            EnableReclaim = false;
            UnBindPurchase();
        }
    }

    /// <summary>
    /// Gets the purchase item listfrom xml.
    /// </summary>
    /// <returns>The purchase item listfrom xml.</returns>
    private static List<PurchaseItemData> GetPurchaseItemListfromXml()
    {
        // Reads the cached copy first and falls back to the app bundle copy; if neither loads, the
        // indexing below throws.
        Utils.LogWarning("PurchaseUtility.GetPurchaseItemListfromXml() Call");
        var result = new List<PurchaseItemData>();
        XmlDocument xmlDocument = XML.LoadAssetCacheXmlDocument("PurchaseItemData.xml");
        XmlDocument xmlDocument2 = ((xmlDocument != null) ? xmlDocument : XML.LoadAppBundleXmlDocument("PurchaseItemData.xml"));

        string name = string.Empty;
        // Only the Android section is read, for every channel.
        name = "Android";

        // Takes the second top-level node (index 1), then its Android child element; each child of
        // that element is one item with Name, Id, Index, Quantity and Price elements.
        var itemListNode = xmlDocument2.ChildNodes[1][name].ChildNodes;
        foreach (XmlNode i in itemListNode)
        {
            // XmlNode i is an item
            PurchaseItemData itemdata = new PurchaseItemData();
            // A missing child element makes the indexer return null and throws here; non-numeric
            // Index, Quantity or Price throws FormatException.
            itemdata.Name = i["Name"].InnerText;
            itemdata.Id = i["Id"].InnerText;
            itemdata.Index = Convert.ToInt32(i["Index"].InnerText);
            itemdata.Quantity = Convert.ToInt32(i["Quantity"].InnerText);
            // Parsed as decimal and then narrowed to float, so for example "0.99" becomes 0.99m
            // and then about 0.99f.
            itemdata.Price = (float)Convert.ToDecimal(i["Price"].InnerText);

            Debug.LogWarning("PurchaseUtility.GetPurchaseItemListfromXml() Read data: " + itemdata.Id); 

            result.Add(itemdata);
        }

        // OrderBy is stable, so Index values 3, 1, 2 come out as 1, 2, 3, and equal indexes keep
        // their file order.
        return result.OrderBy(i => i.Index).ToList();
    }

    /// <summary>
    /// Sends the debug result.
    /// </summary>
    /// <param name="item">Item.</param>
    private static void SendDebugResult(PurchaseItemData item)
    {
        // Builds a PurchaseSuccess message whose Data holds two entries, [Id, item], unlike the
        // store paths, which add the token as a third entry.
        Utils.LogWarning("PurchaseUtility.SendDebugResult()");
        Utils.LogWarning("PurchaseUtility.SendDebugResult() ProductId: " + item.Id);

        var result = new MessageData();
        result.From = 11;
        result.To = 12;
        result.EventType = (int)PurchaseEventType.PurchaseSuccess;
        var resultHolder = new List<object>();
        resultHolder.Add(item.Id);
        resultHolder.Add(item);

        result.Data = resultHolder;

        OutputMessageList.Add(result);
    }

    /// <summary>
    /// Check Network Fail On Init.
    /// </summary>
    /// <param name="message">Message.</param>
    public static void CheckNetFailForInit(string message)
    {
        // Works like ChecknetFail, but also adds the key when it is missing; it still needs the
        // dictionary from an earlier Init or InitItemList, and it leaves
        // SceneStateManager.IsLoading unchanged.
        Utils.LogWarning("PurchaseUtility.CheckNetFailForInit() message : " + message);

        var result = new MessageData();
        result.From = 11;
        result.To = 12;
        result.EventType = (int)PurchaseEventType.NoInternetConnection;

        var resultHolder = new List<object>();

        resultHolder.Add(message);
        result.Data = resultHolder;

        if (_returnMessageDictionary.ContainsKey((int)PurchaseEventType.NoInternetConnection))
        {
            _returnMessageDictionary[(int)PurchaseEventType.NoInternetConnection] = result;
        }
        else
        {
            _returnMessageDictionary.Add((int)PurchaseEventType.NoInternetConnection, result);
        }

        EtceteraAndroid.hideProgressDialog();
        _isWaitingForResponse = false;

        _currentError = ErrorType.NoInternetConnection;

        // During reclaim no alert is shown, so the stored message stays in its slot until a later
        // no-connection alert is dismissed.
        if (EnableReclaim == false)
        {
            EtceteraAndroidManager.alertButtonClickedEvent += onEtceteraNoInternetConnectionOkPressed;
            EtceteraAndroid.showAlert(Localization.res.NoConnectText, Localization.res.NoConnectDetailText, Localization.res.OK);
        }
    }

    /// <summary>
    /// Check Net Success For Reclaim Init.
    /// </summary>
    /// <param name="message">Message.</param>
    public static void CheckNetSuccessForReclaimInit(string message)
    {
        // Hides the dialog, then runs Init and only then sets reclaim back on, because Init sets
        // EnableReclaim to false; the readiness handler later sees true and calls
        // ProcessInCompletePurchaseItem.
        Utils.LogWarning("PurchaseUtility.CheckNetSuccessForReclaimInit() message : " + message);
        EtceteraAndroid.hideProgressDialog();
        _isWaitingForResponse = false;

        Init();

        EnableReclaim = true;
    }

    /// <summary>
    /// Check NetSuccess For Purchase.
    /// </summary>
    /// <param name="message">Message.</param>
    public static void CheckNetSuccessForPurchase(string message)
    {
        // Runs Init first, because Init resets _isCallPurchaseOrder to false, and then sets the
        // flag; the readiness handler that follows issues the purchase for _tmpPurchaseItem.
        Utils.LogWarning("PurchaseUtility.CheckNetSuccessForPurchase() message : " + message);
        EtceteraAndroid.hideProgressDialog();
        _isWaitingForResponse = false;

        Init();

        EnableReclaim = false;

        _isCallPurchaseOrder = true;
    }

    #region Call Back


    #region Eventcecera Callback

    /// <summary>
    /// Process incompletelist
    /// </summary>
    /// <param name="msg">reply message</param>
    static void onEtceteraHandleInCompletePurchase(string msg)
    {
        // Unsubscribes first so one alert triggers this once; the button text is compared with the
        // localized OK without regard to case.
        Utils.LogWarning("PurchaseUtility.onEtceteraHandleInCompletePurchase() call");
        EtceteraAndroidManager.alertButtonClickedEvent -= onEtceteraHandleInCompletePurchase;

        if (msg.ToLowerInvariant() == Localization.res.OK.ToLowerInvariant())
        {
            Utils.LogWarning("PurchaseUtility.onEtceteraHandleInCompletePurchase() Total InComplete Purchase: " + _incompletePurchase.Count);
            List<object> handledItem = new List<object>();

            EtceteraAndroid.showProgressDialog(Localization.res.PurchaseWaitForServerText, Localization.res.PurchaseWaitForServerDetail);
            _isWaitingForResponse = true;

            // Each item is consumed through GoogleIAB whatever the channel; every successful
            // consume reaches onConsumeSuccess and adds its own PurchaseSuccess message, and the
            // first result hides the dialog.
            foreach (PurchaseItemData item in _incompletePurchase)
            {
                handledItem.Add(item);

                Utils.LogWarning("PurchaseUtility.onEtceteraHandleInCompletePurchase() Comsume: " + item.Id);

                GoogleIAB.consumeProduct(item.Id);
            }

            // The list is replaced after the loop rather than during it, because changing a list
            // while iterating it with foreach throws.
            _incompletePurchase = new List<PurchaseItemData>();
        }
    }

    /// <summary>
    /// Event InApp Not Support Ok pressed
    /// </summary>
    /// <param name="msg">Reply message</param>
    static void onEtceteraInAppNotSupportOkPressed(string msg)
    {
        // Forwards the stored PurchaseNotSupport message once, then nulls the slot so a second
        // alert cannot send it again.
        Utils.LogWarning("PurchaseUtility.onEtceteraInAppNotSupportOkPressed() call");
        EtceteraAndroidManager.alertButtonClickedEvent -= onEtceteraInAppNotSupportOkPressed;

        if (msg.ToLowerInvariant() == Localization.res.OK.ToLowerInvariant())
        {
            if (_returnMessageDictionary[(int)PurchaseEventType.PurchaseNotSupport] != null)
            {
                OutputMessageList.Add(_returnMessageDictionary[(int)PurchaseEventType.PurchaseNotSupport]);
                Utils.LogWarning("PurchaseUtility.onEtceteraInAppNotSupportOkPressed() AddMessage To OutputList");
                _returnMessageDictionary[(int)PurchaseEventType.PurchaseNotSupport] = null;
            }
        }
    }

    /// <summary>
    /// Event Purchase Fail OK pressed
    /// </summary>
    /// <param name="msg">Reply message</param>
    static void onEtceteraPurchaseFailOkPressed(string msg)
    {
        // Besides forwarding the failure once, this also removes the inventory handlers, so no
        // inventory result is handled until InitStoreKit subscribes them again.
        Utils.LogWarning("PurchaseUtility.onEtceteraPurchaseFailOkPressed() call");
        EtceteraAndroidManager.alertButtonClickedEvent -= onEtceteraPurchaseFailOkPressed;

        if (msg.ToLowerInvariant() == Localization.res.OK.ToLowerInvariant())
        {
            if (_returnMessageDictionary[(int)PurchaseEventType.PurchaseFail] != null)
            {
                OutputMessageList.Add(_returnMessageDictionary[(int)PurchaseEventType.PurchaseFail]);
                Utils.LogWarning("PurchaseUtility.onEtceteraPurchaseFailOkPressed() AddMessage To OutputList");
                _returnMessageDictionary[(int)PurchaseEventType.PurchaseFail] = null;

                GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
                GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
            }
        }
    }

    /// <summary>
    /// Event queryInventoryFailed Ok pressed event
    /// </summary>
    /// <param name="msg">Reply message</param>
    static void onEtceteraQueryInventoryFailedOkPressed(string msg)
    {
        // Forwards the QueryInventoryFailed slot in the same way; queryInventoryFailedEvent fills
        // that slot but does not subscribe this handler.
        Utils.LogWarning("PurchaseUtility.onEtceteraQueryInventoryFailedOkPressed() call");
        EtceteraAndroidManager.alertButtonClickedEvent -= onEtceteraQueryInventoryFailedOkPressed;

        if (msg.ToLowerInvariant() == Localization.res.OK.ToLowerInvariant())
        {
            if (_returnMessageDictionary[(int)PurchaseEventType.QueryInventoryFailed] != null)
            {
                OutputMessageList.Add(_returnMessageDictionary[(int)PurchaseEventType.QueryInventoryFailed]);
                Utils.LogWarning("PurchaseUtility.onEtceteraQueryInventoryFailedOkPressed() AddMessage To OutputList");
                _returnMessageDictionary[(int)PurchaseEventType.QueryInventoryFailed] = null;

                GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
                GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
            }
        }
    }

    /// <summary>
    /// Event NoInternetConnection ok pressed event.
    /// </summary>
    /// <param name="msg">Reply message</param>
    static void onEtceteraNoInternetConnectionOkPressed(string msg)
    {
        // Pressing OK on the no-connection alert, from either network failure path, forwards the
        // message and removes the inventory handlers.
        Utils.LogWarning("PurchaseUtility.onEtceteraNoInternetConnectionOkPressed() call");
        EtceteraAndroidManager.alertButtonClickedEvent -= onEtceteraNoInternetConnectionOkPressed;

        if (msg.ToLowerInvariant() == Localization.res.OK.ToLowerInvariant())
        {
            if (_returnMessageDictionary[(int)PurchaseEventType.NoInternetConnection] != null)
            {
                OutputMessageList.Add(_returnMessageDictionary[(int)PurchaseEventType.NoInternetConnection]);
                Utils.LogWarning("PurchaseUtility.onEtceteraNoInternetConnectionOkPressed() AddMessage To OutputList");
                _returnMessageDictionary[(int)PurchaseEventType.NoInternetConnection] = null;

                GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
                GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
            }
        }
    }

    /// <summary>
    /// Event Consume Fail Ok pressed
    /// </summary>
    /// <param name="msg">Reply message</param>
    static void onEtceteraConsumeFailOkPressed(string msg)
    {
        // Forwards the ConsumeItemFail message after the alert that onConsumePurchaseFailed shows.
        Utils.LogWarning("PurchaseUtility.onEtceteraConsumeFailOkPressed() call");
        EtceteraAndroidManager.alertButtonClickedEvent -= onEtceteraConsumeFailOkPressed;

        if (msg.ToLowerInvariant() == Localization.res.OK.ToLowerInvariant())
        {
            if (_returnMessageDictionary[(int)PurchaseEventType.ConsumeItemFail] != null)
            {
                OutputMessageList.Add(_returnMessageDictionary[(int)PurchaseEventType.ConsumeItemFail]);
                Utils.LogWarning("PurchaseUtility.onEtceteraConsumeFailOkPressed() AddMessage To OutputList");
                _returnMessageDictionary[(int)PurchaseEventType.ConsumeItemFail] = null;

                GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
                GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
            }
        }
    }

    #endregion

    #region Query Inventory
    /// <summary>
    /// Event notify InventorySucceeded success from queryInventory
    /// </summary>
    /// <param name="purchases">Purchases.</param>
    /// <param name="skus">Skus.</param>
    static void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        // Rebuilds the incomplete list from scratch, then keeps the raw purchases and SKUs in the
        // shared fields.
        EtceteraAndroid.hideProgressDialog();
        _isWaitingForResponse = false;

        _incompletePurchase = new List<PurchaseItemData>();

        Utils.LogWarning("PurchaseUtility.queryInventorySucceededEvent()");
        Utils.LogWarning("PurchaseUtility.queryInventorySucceededEvent() GooglePlay.productListReceived total products: " + skus.Count);
        Utils.LogWarning("PurchaseUtility.queryInventorySucceededEvent() purchases total products: " + purchases.Count);

        _purchasedItemList = purchases;
        _products = skus;

        Utils.LogWarning("PurchaseUtility.queryInventorySucceededEvent() Google Skus Total : " + skus.Count);

        for (int i = 0; i < skus.Count; i++)
        {
            Utils.LogWarning("PurchaseUtility.queryInventorySucceededEvent() Google Skus Product[" + i + "].ProductId : " + skus[i].productId);
            Utils.LogWarning("PurchaseUtility.queryInventorySucceededEvent() Google Skus Product[" + i + "].Price : " + skus[i].price);
        }

        Utils.LogWarning("PurchaseUtility.queryInventorySucceededEvent() Google Purchase Total : " + purchases.Count);
        for (int i = 0; i < purchases.Count; i++)
        {
            Utils.LogWarning("PurchaseUtility.queryInventorySucceededEvent() Google purchases [" + i + "].ProductId : " + purchases[i].productId);
            Utils.LogWarning("PurchaseUtility.queryInventorySucceededEvent() Google purchases [" + i + "].State : " + purchases[i].purchaseState);
            // Only purchases in the Purchased state whose productId is in the catalog count; for
            // example, A (Purchased, in catalog), B (Purchased, not in catalog) and C (another
            // state) give [A].
            if (purchases[i].purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
            {
                Utils.LogWarning("PurchaseUtility.queryInventorySucceededEvent() Google purchases [" + i + "] Add To ConsumeList : " + purchases[i].productId);
                var addedItem = ItemList.FirstOrDefault(il => il.Id == purchases[i].productId);
                if (addedItem != null)
                {
                    _incompletePurchase.Add(addedItem);
                }
            }
        }

        Utils.LogWarning("PurchaseUtility.queryInventorySucceededEvent() Total Purchased Item in IncompleteList : " + _incompletePurchase.Count);
        Utils.LogWarning("PurchaseUtility.queryInventorySucceededEvent() Complete");
        // Reclaim runs before the pending purchase; when both flags are set, both run in this
        // order.
        IsReady = true;

        if (EnableReclaim == true)
        {
            ProcessInCompletePurchaseItem();
        }

        if (_isCallPurchaseOrder)
        {
            PurchaseItemWithRestrictionChecking(_tmpPurchaseItem);
        }
    }

    /// <summary>
    /// Query Inventory Failed Event.
    /// </summary>
    /// <param name="error">Error.</param>
    static void queryInventoryFailedEvent(string error)
    {
        // No alert is shown here; IsReady becomes false, so PurchaseItemWithRestrictionChecking
        // dispatches nothing until a later query succeeds.
        EtceteraAndroid.hideProgressDialog();
        _isWaitingForResponse = false;
        Utils.LogWarning("PurchaseUtility.queryInventoryFailedEvent() Error:" + error);

        var result = new MessageData();
        result.From = 11;
        result.To = 12;
        result.EventType = (int)PurchaseEventType.QueryInventoryFailed;

        var resultHolder = new List<object>();

        resultHolder.Add(error);
        result.Data = resultHolder;

        _returnMessageDictionary[(int)PurchaseEventType.QueryInventoryFailed] = result;

        Utils.LogWarning("PurchaseUtility.queryInventoryFailedEvent() IsReady:" + IsReady.ToString());
        IsReady = false;
    }
    #endregion

    #region GooglePlay

    /// <summary>
    /// Event Purchase sucess event
    /// </summary>
    /// <param name="purchase">Product identifier</param>
    static void onPurchaseSuccess(GooglePurchase purchase)
    {
        // First stage of a Google purchase: Data is [productId, catalog item or null,
        // purchaseToken] under WaitForResponse, and the consume result then produces
        // PurchaseSuccess or ConsumeItemFail.
        Utils.LogWarning("PurchaseUtility.onPurchaseSuccess()");
        Utils.LogWarning("PurchaseUtility.onPurchaseSuccess() ProductId: " + purchase.productId);

        EtceteraAndroid.showProgressDialog(Localization.res.PurchaseWaitForServerText, Localization.res.PurchaseWaitForServerDetail);

        var item = ItemList.FirstOrDefault(i => i.Id == purchase.productId);

        var result = new MessageData();
        result.From = 11;
        result.To = 12;
        result.EventType = (int)PurchaseEventType.WaitForResponse;
        var resultHolder = new List<object>();

        resultHolder.Add(purchase.productId);
        resultHolder.Add(item);

        // fulfillement token
        resultHolder.Add(purchase.purchaseToken);

        result.Data = resultHolder;

        OutputMessageList.Add(result);

        // Get data for consume
        _isWaitingForResponse = true;

        // While paused the product is left unconsumed, so a later inventory query that reports it
        // as Purchased puts it in the incomplete list for reclaim.
        if (_isPauseApp == false)
        {
            Utils.LogWarning("PurchaseUtility.onPurchaseSuccess() : Not during PauseApp");
            GoogleIAB.consumeProduct(purchase.productId);
        }
    }

    /// <summary>
    /// Event Purchase faill event
    /// </summary>
    /// <param name="msg">Reply message</param>
    static void onPurchaseFail(string msg, int number)
    {
        // The error code is ignored, and every failure, Amazon ones included, shows the cancel
        // alert; the failure message reaches OutputMessageList only after OK is pressed.
        Utils.LogWarning("PurchaseUtility.onPurchaseFail()");
        Utils.LogWarning("PurchaseUtility.onPurchaseFail() Error: " + msg);

        var result = new MessageData();
        result.From = 11;
        result.To = 12;
        result.EventType = (int)PurchaseEventType.PurchaseFail;

        var resultHolder = new List<object>();

        resultHolder.Add(msg);
        result.Data = resultHolder;

        _returnMessageDictionary[(int)PurchaseEventType.PurchaseFail] = result;

        SceneStateManager.IsLoading = false;

        EtceteraAndroidManager.alertButtonClickedEvent += onEtceteraPurchaseFailOkPressed;

        EtceteraAndroid.showAlert(Localization.res.PurchaseCancelText, Localization.res.PurchaseCancelDetail, Localization.res.OK);
    }

    /// <summary>
    /// Event  Consume Purchase Fail event
    /// </summary>
    /// <param name="error">Reply message</param>
    static void onConsumePurchaseFailed(string error)
    {
        // A consume failure is shown with the no-connection alert text, and OK forwards the
        // ConsumeItemFail message.
        Utils.LogWarning("PurchaseUtility.onConsumePurchaseFailed()");
        Utils.LogWarning("PurchaseUtility.onConsumePurchaseFailed() Error: " + error);

        // Callback from Event
        var result = new MessageData();

        result.From = 11;
        result.To = 12;
        result.EventType = (int)PurchaseEventType.ConsumeItemFail;
        var resultHolder = new List<object>();

        resultHolder.Add(error);
        result.Data = resultHolder;

        _returnMessageDictionary[(int)PurchaseEventType.ConsumeItemFail] = result;

        // Shw Error
        EtceteraAndroid.hideProgressDialog();
        _isWaitingForResponse = false;

        SceneStateManager.IsLoading = false;

        EtceteraAndroidManager.alertButtonClickedEvent += onEtceteraConsumeFailOkPressed;

        EtceteraAndroid.showAlert(Localization.res.NoConnectText, Localization.res.NoConnectDetailText, Localization.res.OK);
    }

    /// <summary>
    /// Event Consume Item Successfuly event
    /// </summary>
    /// <param name="purchase">Purchase</param>
    static void onConsumeSuccess(GooglePurchase purchase)
    {
        // Data has the same three-entry shape as the WaitForResponse message, [productId, item,
        // purchaseToken], so consumers tell the two apart by EventType.
        EtceteraAndroid.hideProgressDialog();
        _isWaitingForResponse = false;

        Utils.LogWarning("PurchaseUtility.onConsumeSuccess()");
        Utils.LogWarning("PurchaseUtility.onConsumeSuccess() ProductId: " + purchase.productId);

        var result = new MessageData();

        result.From = 11;
        result.To = 12;
        result.EventType = (int)PurchaseEventType.PurchaseSuccess;
        var item = ItemList.FirstOrDefault(it => it.Id == purchase.productId);

        var resultHolder = new List<object>();

        resultHolder.Add(purchase.productId);
        resultHolder.Add(item);

        resultHolder.Add(purchase.purchaseToken);

        result.Data = resultHolder;

        OutputMessageList.Add(result);

        SceneStateManager.IsLoading = false;
    }

    /// <summary>
    /// Event InAppSupportReady event from CallBack
    /// </summary>
    static void InAppSupportReady()
    {
        // The purchase handlers are activated before the inventory query, so they are in place
        // when the query result allows a purchase.
        Utils.LogWarning("PurchaseUtility.InAppSupportReady()");

        ActivateInAppPurchase();
        InitStoreKit();
    }

    /// <summary>
    /// Event InApp not Support event
    /// </summary>
    /// <param name="error">Reply message</param>
    static void InAppNotSupport(string error)
    {
        // Also reached from the Amazon item data failure, so both channels record NoGoogleAccount.
        Utils.LogWarning("PurchaseUtility.InAppNotSupport() Error: " + error);
        var result = new MessageData();
        result.From = 11;
        result.To = 12;
        result.EventType = (int)PurchaseEventType.PurchaseNotSupport;

        var resultHolder = new List<object>();

        resultHolder.Add(error);
        result.Data = resultHolder;

        _returnMessageDictionary[(int)PurchaseEventType.PurchaseNotSupport] = result;

        _currentError = ErrorType.NoGoogleAccount;

        // Outside reclaim the user gets an alert and the message is forwarded on OK; during
        // reclaim the store is unbound silently and the message stays in its slot.
        if (EnableReclaim == false)
        {
            Utils.LogWarning("PurchaseUtility.InAppNotSupport() EnableReclaim:False");
            EtceteraAndroidManager.alertButtonClickedEvent += onEtceteraInAppNotSupportOkPressed;
            EtceteraAndroid.showAlert(Localization.res.PurchaseNoGoogleAccountText, Localization.res.PurchaseNoGoogleAccountDetail, Localization.res.OK);
        }
        else
        {
            Utils.LogWarning("PurchaseUtility.InAppNotSupport() EnableReclaim:True");
            UnBindPurchase();
        }
    }
    #endregion

    #region Activate and Deactivate

    /// <summary>
    /// Raises the activate in app purchase event
    /// </summary>
    public static void ActivateInAppPurchase()
    {
        // Called once per binding by InAppSupportReady or amazonItemDataRequestFinishedEvent; each
        // call adds another subscription, and a handler added twice runs twice per event while
        // UnBindPurchase removes only one copy.
        Utils.LogWarning("PurchaseUtility.ActivateInAppPurchase()");
        Utils.LogWarning("PurchaseUtility.ActivateInAppPurchase() Distribution Chanel: " + AndroidDistributionChannel);

        if (AndroidDistributionChannel == DistributionChanel.GooglePlay)
        {
            GoogleIABManager.purchaseSucceededEvent += onPurchaseSuccess;
            GoogleIABManager.purchaseFailedEvent += onPurchaseFail;
            GoogleIABManager.consumePurchaseFailedEvent += onConsumePurchaseFailed;
            GoogleIABManager.consumePurchaseSucceededEvent += onConsumeSuccess;
        }
        else
        {
            AmazonIAPManager.purchaseFailedEvent += AmazonPurchaseFailedEvent;
            AmazonIAPManager.purchaseSuccessfulEvent += AmazonPurchaseSuccessfulEvent;
            AmazonIAPManager.onSdkAvailableEvent += amazonOnSdkAvailableEvent;
            AmazonIAPManager.purchaseUpdatesRequestFailedEvent += amazonPurchaseUpdatesRequestFailedEvent;
            AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += amazonPurchaseUpdatesRequestSuccessfulEvent;
        }
    }

    /// <summary>
    /// Raises the deactivate in app purchase event
    /// </summary>
    public static void DeActivateInAppPurchase()
    {
        // Removes only the Google purchase handlers, whatever the channel.
        Utils.LogWarning("PurchaseUtility.DeActivateInAppPurchase()");
        GoogleIABManager.purchaseSucceededEvent -= onPurchaseSuccess;
        GoogleIABManager.purchaseFailedEvent -= onPurchaseFail;
        GoogleIABManager.consumePurchaseFailedEvent -= onConsumePurchaseFailed;
        GoogleIABManager.consumePurchaseSucceededEvent -= onConsumeSuccess;
    }

    /// <summary>
    /// Initializes the store kit.
    /// </summary>
    public static void InitStoreKit()
    {
        // Clears the incomplete list even when uninitialized; the query runs only while _isInit is
        // true.
        Utils.LogWarning("PurchaseUtility.InitAndroidStoreKit()");
        _incompletePurchase = new List<PurchaseItemData>();
        if (_isInit)
        {
            if (EnableReclaim == true)
            {
                EtceteraAndroid.showProgressDialog(Localization.res.PurchaseWaitForServerText, Localization.res.PurchaseWaitForServerDetail);
                _isWaitingForResponse = true;
            }

            // Removing before adding keeps exactly one subscription of each inventory handler,
            // even after repeated calls or after an alert OK handler removed them.
            GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;

            Utils.LogWarning("PurchaseUtility.InitAndroidStoreKit() AndroidVersion");
            Utils.LogWarning("PurchaseUtility.InitAndroidStoreKit() ItemList Count:" + ItemList.Count);

            // Every catalog Id is queried; an empty catalog sends an empty array.
            string[] PurchaseItemIdList = new string[ItemList.Count];
            for (int i = 0; i < ItemList.Count; i++)
            {
                Utils.LogWarning("PurchaseUtility.InitAndroidStoreKit() Product Id " + ItemList[i].Id);
                PurchaseItemIdList[i] = ItemList[i].Id;
            }

            GoogleIAB.queryInventory(PurchaseItemIdList);

            GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        }
    }
    #endregion
    #region AmazonIAP

    /// <summary>
    /// Events that is called when item data request failed.
    /// </summary>
    private static void amazonItemDataRequestFailedEvent()
    {
        // Amazon item data failure takes the same path as a Google billing failure, including the
        // NoGoogleAccount error and its alert.
        Utils.LogWarning("PurchaseUtility:amazonItemDataRequestFailedEvent()");
        InAppNotSupport("amazonItemDataRequestFailedEvent");
    }

    /// <summary>
    /// Events that is called when item data request is successfully done 
    /// </summary>
    /// <param name="unavailableSkus"></param>
    /// <param name="availableItems"></param>
    private static void amazonItemDataRequestFinishedEvent(List<string> unavailableSkus, List<AmazonItem> availableItems)
    {
        // Amazon readiness runs no inventory query, so _incompletePurchase stays as Init left it,
        // empty; reclaim then finds nothing, turns EnableReclaim off and unbinds.
        Utils.LogWarning("PurchaseUtility:amazonItemDataRequestFinishedEvent() UnavailableSkus: " + unavailableSkus.Count + ", Avaiable items: " + availableItems.Count);
        ActivateInAppPurchase();
        IsReady = true;

        if (EnableReclaim == true)
        {
            ProcessInCompletePurchaseItem();
        }

        if (_isCallPurchaseOrder)
        {
            PurchaseItemWithRestrictionChecking(_tmpPurchaseItem);
        }


    }

    /// <summary>
    /// Events that is called when on sdk availabled.
    /// </summary>
    /// <param name="isTestMode"></param>
    private static void amazonOnSdkAvailableEvent(bool isTestMode)
    {
        // Only logs; it affects no state.
        Utils.LogWarning("PurchaseUtility:amazonOnSdkAvailableEvent() isTestMode: " + isTestMode);
    }

    /// <summary>
    /// Events that is called when Purchase Updates Request Failed.
    /// </summary>
    private static void amazonPurchaseUpdatesRequestFailedEvent()
    {
        // Only logs; a failed purchase-updates request changes no state.
        Utils.LogWarning("PurchaseUtility:amazonPurchaseUpdatesRequestFailedEvent()");
    }

    /// <summary>
    /// Events that is called when Purchase Updates Request Successful.
    /// </summary>
    private static void amazonPurchaseUpdatesRequestSuccessfulEvent(List<string> revokedSkus, List<AmazonReceipt> receipts)
    {
        // Receipts are only logged here; nothing is granted or added to OutputMessageList.
        Utils.LogWarning("PurchaseUtility:amazonPurchaseUpdatesRequestSuccessfulEvent. revoked skus: " + revokedSkus.Count);
        foreach (var receipt in receipts)
        {
            Debug.Log(receipt);
        }
    }

    /// <summary>
    /// A one-shot handler: it logs the id and unsubscribes itself, and it does not assign
    /// AmazonUserId.
    /// </summary>
    private static void amazonOnGetUserIdResponseEvent(string userId)
    {
        Utils.LogWarning("PurchaseUtility:amazonOnGetUserIdResponseEvent: " + userId);
        AmazonIAPManager.onGetUserIdResponseEvent -= amazonOnGetUserIdResponseEvent;
    }

    /// <summary>
    /// Events that is called when Purchase Failed
    /// </summary>
    /// <param name="reason"></param>
    private static void AmazonPurchaseFailedEvent(string reason)
    {
        // Passes 0 as the error code, so Amazon failures produce the same alert and message as
        // Google ones.
        Utils.LogWarning("PurchaseUtility:AmazonPurchaseFailedEvent: " + reason);
        onPurchaseFail(reason, 0);
    }

    /// <summary>
    /// Events that is called when purchase is successfuly done 
    /// </summary>
    /// <param name="receipt"></param>
    private static void AmazonPurchaseSuccessfulEvent(AmazonReceipt receipt)
    {
        // Amazon has no consume stage, so this emits PurchaseSuccess directly; Data[0] is the
        // receipt object, not a product id string as on the Google paths.
        Utils.LogWarning("PurchaseUtility:AmazonPurchaseSuccessfulEvent: " + receipt);
        EtceteraAndroid.hideProgressDialog();
        _isWaitingForResponse = false;

        Utils.LogWarning("PurchaseUtility.AmazonPurchaseSuccessfulEvent() ProductId: " + receipt.sku);

        var result = new MessageData();

        result.From = 11;
        result.To = 12;
        result.EventType = (int)PurchaseEventType.PurchaseSuccess;
        var item = ItemList.FirstOrDefault(it => it.Id == receipt.sku);

        var resultHolder = new List<object>();

        resultHolder.Add(receipt);
        resultHolder.Add(item);
        resultHolder.Add(receipt.token);

        result.Data = resultHolder;

        OutputMessageList.Add(result);

        SceneStateManager.IsLoading = false;
    }


    #endregion
    #endregion
}
