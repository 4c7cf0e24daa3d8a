/*
 * Sends a Google Play purchase receipt and its signature to PlayFab for validation and relays the
 * outcome as events. Success raises ReceiptValidationSucceeded with no data, and failure raises
 * ReceiptValidationFailed with the error message.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;

public class PlayFabReceiptValidator : NetworkReceiptValidator
{
    public PlayFabReceiptValidator() {}

    public override event Action ReceiptValidationSucceeded
    {
        add => _receiptValidationSucceeded += value;
        remove => _receiptValidationSucceeded -= value;
    }
    private event Action _receiptValidationSucceeded;
    
    public override event Action<string> ReceiptValidationFailed
    {
        add => _receiptValidationFailed += value;
        remove => _receiptValidationFailed -= value;
    }
    private event Action<string> _receiptValidationFailed;
    
    public override void ValidateReceipt(string JsonReceipt, string signature) {

        var request = new ValidateGooglePlayPurchaseRequest {
            ReceiptJson = JsonReceipt,
            Signature = signature,
        };

        PlayFabClientAPI.ValidateGooglePlayPurchase(request, HandleReceiptValidationResult, HandleReceiptValidationError);
    }

    private void HandleReceiptValidationResult(ValidateGooglePlayPurchaseResult result) {
        // The result's contents are not inspected, so any successful response counts as a valid
        // receipt.
        if(_receiptValidationSucceeded != null) {
                _receiptValidationSucceeded();
        }
    }

    private void HandleReceiptValidationError(PlayFabError error) {
        // The error is logged before subscribers are told, the reverse of the order the other
        // PlayFab proxies use.
        PlayFabLogger.LogPlayFabError(error);

        if(_receiptValidationFailed != null) {
                _receiptValidationFailed(error.ErrorMessage);
        }
    }
}
