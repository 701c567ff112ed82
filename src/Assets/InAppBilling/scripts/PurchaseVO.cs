/*
 * Turns a purchase result JSON string into two strings. The Payload field is parsed as JSON, its
 * "json" and "signature" entries are read, and an optional TransactionID (default "unknown") is
 * carried along. Call parse before reading either property. Any exception is logged, and the
 * fields keep whatever was set before it.
 */
using UnityEngine;
using System;
using SimpleJSON;
using System.Text.RegularExpressions;

public class PurchaseVO
{
    private string receipt;
    private string signedData;

    public PurchaseVO()
    {
    }

    /**
     * Parse your purchase data here.
     */
    public void parse(string purchaseData)
    {
        try
        {
            JSONNode on;
             
            on = JSONNode.Parse(purchaseData);
            // Logs the data in 500-character slices. For 1200 characters, u runs 0 to 2 and gives
            // slices 0–500, 500–1000 and 1000–1200. An exact multiple such as 1000 ends with an
            // empty slice.
            for (int s = 500, u = 0; u <= purchaseData.Length / s; u++)
            {
                int w = u * s;
                int j = (u + 1) * s;
                j = j > purchaseData.Length ? purchaseData.Length : j;
                LogController.Log("PURCHASE DATA!!!!! " + purchaseData.Substring(w, j - w));
            }
            var transactionID = "unknown";

            var payload = (string)on["Payload"];
            receipt = payload;
            if (on["TransactionID"] != null)
            {
                transactionID = (string)on["TransactionID"];
            }
            var finalJSON = string.Empty;
            JSONNode ret = SimpleJSON.JSONNode.Parse(receipt);
            var json = ret["json"].ToString();
            // SignedData is the json entry with escaped quotes restored and the outer quote
            // characters stripped.
            finalJSON = json.Replace("\\\"", "\"").Replace("\\\\\"", "\\\"");
            finalJSON = finalJSON.Remove(0, 1);
            finalJSON = finalJSON.Remove(finalJSON.Length - 1, 1);
            signedData = finalJSON;
            // Cuts the last '}' and the character after it, plus the leading character, so the
            // object stays open for the signature and transactionId fields.
            json = json.Remove(json.LastIndexOf("}"), 2);
            json = json.Remove(0, 1);
            // A single backslash is dropped, and any run of two or more collapses to one.
            json = Regex.Replace(json, @"\\+", m => m.Value.Length == 1 ? string.Empty : @"\");
            receipt = json + ",\"signature\":" + ret["signature"].ToString() + ",\"transactionId\":\"" + transactionID + "\"}";
            LogController.Log("Receipt " + receipt);
        }
        catch (Exception)
        {
            LogController.Log("Exception in buy parsing", LogController.LogType.Error);
        }
    }

    public string Receipt
    {
        get
        {
            return receipt;
        }
    }

    public string SignedData
    {
        get
        {
            return signedData;
        }
    }
}
