/*
 * Buys a coin product through the in-app purchase singleton and, when asked, redeems a hint ticket
 * for an item once that purchase completes. A coroutine subscribes the purchase callbacks and
 * starts product fetching if none is running. It waits frame by frame until fetching ends, picks
 * the store code by build type, stores the redeem flag and item code in fields, then starts the
 * purchase. The completion callback reads those fields, and each purchase callback unsubscribes
 * all three. Ticket results arrive through handlers attached in Start and detached in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses;

public class HintExtension : MonoBehaviour
{
    public const string QuickPurchase = "Hack";
    private bool AutoHintPurchase;
    private string ActualItemCode;
    private string iOSCode = "1000coins_fingersoccer";
    private string GoogleCode = "1000coins_fingersoccer_android";
    private string AmazonCode = "1000coins_fingersoccer_amazon";
    private string MacCode = "1000coins_fingersoccer_mac";
    private string testCode = "1000coins_free_fingersoccer";

    void Start()
    {
        AttachRedeemTicketHandlers();
    }

    void OnDestroy()
    {
        // Detaching here stops the ticket API from calling into this component after it is
        // destroyed.
        DetachRedeemTicketHandlers();
    }

    public void SendUsedHint(string purchaseCode)
    {
        Valtelor.ValtelorAPI.TicketAPI.RedeemTickets(purchaseCode);
    }

    #region Valtelor Events

    private void DetachRedeemTicketHandlers()
    {
        Valtelor.ValtelorAPI.TicketAPI.onRedeemTicketSuccess -= OnRedeemSuccess;
        Valtelor.ValtelorAPI.TicketAPI.onRedeemTicketInvalid -= OnRedeemInvalid;
        Valtelor.ValtelorAPI.TicketAPI.onRedeemTicketFailure -= OnRedeemError;
        Valtelor.ValtelorAPI.TicketAPI.onRedeemTicketException -= OnRedeemException;
    }

    private void AttachRedeemTicketHandlers()
    {
        Valtelor.ValtelorAPI.TicketAPI.onRedeemTicketSuccess += OnRedeemSuccess;
        Valtelor.ValtelorAPI.TicketAPI.onRedeemTicketInvalid += OnRedeemInvalid;
        Valtelor.ValtelorAPI.TicketAPI.onRedeemTicketFailure += OnRedeemError;
        Valtelor.ValtelorAPI.TicketAPI.onRedeemTicketException += OnRedeemException;
    }

    private void OnRedeemSuccess(ProfileResponse response)
    {
        // The new profile keeps the current account id and takes profile and app info from the
        // response; casting null selects the constructor overload for that parameter type.
        MenuManager.Instance.profiles.UpdateProfile(new Valtelor.UserProfile(MenuManager.Instance.profiles.currentProfile.accountId, response.profileInfo, response.appInfo, (ConnectionInfoResponse)null), true);
        Valtelor.ValtelorAPI.SendAnalytic(Valtelor.AnalyticDefinedTags.Hint_Used);
    }

    private void OnRedeemInvalid(ValtelorResponse response)
    {
        Debug.LogWarning(response.getMessage());
    }

    private void OnRedeemError(string error)
    {
        Debug.LogError(error);
    }

    private void OnRedeemException(System.Exception e)
    {
        Debug.LogException(e);
    }

    #endregion

    public void HackQuickPurchase(bool autoHintPurchase)
    {
        StartCoroutine(HackQuickPurchaseCoroutine(autoHintPurchase, null));
    }

    public void HackQuickPurchase(bool autoHintPurchase, string actualItemCode)
    {
        StartCoroutine(HackQuickPurchaseCoroutine(autoHintPurchase, actualItemCode));
    }

    private IEnumerator HackQuickPurchaseCoroutine(bool autoHintPurchase, string actualItemCode)
    {
        // Removing before adding keeps one subscription per handler when the coroutine runs again
        // before a callback fires; otherwise one completion could redeem the ticket twice.
        RemoveQuickEvents();
        AddQuickEvents();

        // Init is called only when no fetch is running, and the loop below waits while
        // FetchingProducts stays true.
        if (!IAPSingleton.Instance.purchaseScript.FetchingProducts)
        {
            IAPSingleton.Instance.purchaseScript.Init(true, false);
        }

        while (IAPSingleton.Instance.purchaseScript.FetchingProducts)
        {
            yield return new WaitForEndOfFrame();
        }

        string code = null;
        if(APIHandler.Instance.AppSettings.AmazonBuild)
        {
            code = AmazonCode;
        }
        else
        {
            // Any build not flagged as Amazon uses the Google product code.
            code = GoogleCode;
        }

        // These fields are shared by all calls, so a second call before completion overwrites the
        // values the completion handler will read.
        AutoHintPurchase = autoHintPurchase;

        if (string.IsNullOrEmpty(actualItemCode))
        {
            // A null or empty item code falls back to this default token.
            ActualItemCode = "fs_accuracy_token";
        }
        else
        {
            ActualItemCode = actualItemCode;
        }

        IAPSingleton.Instance.purchaseScript.PurchaseProduct(new PurchaseItemData { PurchaseCode = code });
    }


    void OnQuickComplete(PurchaseItemData item)
    {
        if (AutoHintPurchase)
        {
            // The redeem result comes back through the ticket handlers above, not here.
            SendUsedHint(ActualItemCode);
        }

        RemoveQuickEvents();
    }

    void OnQuickFailed(string msg)
    {
        // Failure and cancel hide the loading dialog, but completion does not.
        DialogManager.Instance.HideLoading();
        RemoveQuickEvents();
    }

    void OnQuickCanceled(string msg)
    {
        DialogManager.Instance.HideLoading();
        RemoveQuickEvents();
    }

    void RemoveQuickEvents()
    {
        IAPSingleton.Instance.purchaseScript.onPurchaseComplete -= OnQuickComplete;
        IAPSingleton.Instance.purchaseScript.onPurchaseCanceled -= OnQuickCanceled;
        IAPSingleton.Instance.purchaseScript.onPurchaseFailed -= OnQuickFailed;
    }

    void AddQuickEvents()
    {
        IAPSingleton.Instance.purchaseScript.onPurchaseComplete += OnQuickComplete;
        IAPSingleton.Instance.purchaseScript.onPurchaseCanceled += OnQuickCanceled;
        IAPSingleton.Instance.purchaseScript.onPurchaseFailed += OnQuickFailed;
    }
}
