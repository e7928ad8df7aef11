/*
 * Drives a MyCard payment on Android and applies its outcome. CallbackGetMycardAuthcodeToPayServer
 * stores the auth code from the pay server and then starts the payment through the MyCard Java
 * class, passing this GameObject's name so the native side can call back into PayCompleted or
 * PayCancel. PayCompleted parses the SDK result and forwards a successful one to the trade-query
 * step, whose callback applies the server's gem total. GetHash joins the trade fields with the
 * service id, trade type, sandbox flag and key into a SHA-256 hex string. GetFacTradeSeqValue
 * builds a trade sequence of at most 30 characters.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;
using Renvanex;
using System.Collections.Generic;

public class MyCardPayManager : MonoBehaviour
{
    const string facServiceId = "YOUR_FAC_SERVICE_ID";                                      // 마이카드 재무 시스템에서 등록된 gameId
    const string key = "YOUR_MYCARD_HASH_KEY";                                              // 마이카드용 암호
    /// <summary>
    /// Sent to SetIsTestServer as a string and also part of the text hashed in GetHash.
    /// </summary>
    const string sendBoxMode = "true";                                                      // 마이카드 샌드박스 모드(테스트)
    const string tradeType = "1";                                                           // Apple 결제 : 1 / 그 외 : 0

    /// <summary>
    /// Handle to the MyCard Java class. StartMyCardPayment calls its static methods.
    /// </summary>
    AndroidJavaClass MyCardSDK;

    /// <summary>
    /// Set from the pay server's reply in the auth-code callback and handed to StartPayment.
    /// </summary>
    string authCode = string.Empty;
    /// <summary>
    /// GetHash joins these trade fields in a fixed order. customerId also begins the value built by
    /// GetFacTradeSeqValue.
    /// </summary>
    string facTradeSeq = string.Empty;
    string serverId = string.Empty;
    string customerId = string.Empty;
    string paymentType = string.Empty;
    string itemCode = string.Empty;
    string productName = string.Empty;
    string amount = string.Empty;
    string currency = string.Empty;

    private static MyCardPayManager instance;

    #region Props

    /// <summary>
    /// Uses the same lookup-or-create singleton as the IAP manager. A component already in the
    /// scene is reused; otherwise a GameObject named after the class is created and kept across
    /// scene loads.
    /// </summary>
    public static MyCardPayManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (MyCardPayManager)FindObjectOfType(typeof(MyCardPayManager));

                if (instance == null)
                {
                    GameObject container = new GameObject();
                    container.name = "MyCardPayManager";
                    DontDestroyOnLoad(container);
                    instance = container.AddComponent<MyCardPayManager>();
                }
            }

            if (instance == null)
            {
                Debug.Log("MyCardPayManager가 붙은 Object가 없음");
            }

            return instance;
        }
    }

    #endregion

    public void InitMyCardSDK()
    {
        MyCardSDK = null;
    }

    public void BuyItemUsingMyCard(string gemId = "")
    {
        Debug.LogError("Wrong IAP! / PaymentCode = " + WebManager.Instance.PaymentTypeCode);
    }

    #region RequestGetMycardAuthcodeToPayServer

    void RequestGetMycardAuthcodeToPayServer()
    {
    }

    /// <summary>
    /// Parses the pay server reply with Json.NET. An empty reply shows the server error popup. A
    /// parse failure, a null result or any ReturnCode other than "1" shows the payment error popup.
    /// Only a "1" stores AuthCode and starts the payment.
    /// </summary>
    private void CallbackGetMycardAuthcodeToPayServer(string wwwStr)
    {
        if (string.IsNullOrEmpty ( wwwStr))
        {
            Debug.LogError("PayServer ResponseData Is Null!\nFunction = CallbackGetMycardAuthcodeToPayServer");

            PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(NGUILocalization.GetValue("serverResponseError")); ;
        }
        else
        {
            GetAuthCodeResult getResult = null;

            try
            {
                getResult = JsonConvert.DeserializeObject<GetAuthCodeResult>(wwwStr);
            }
            catch (System.Exception e)
            {
                // Returning here keeps a parse failure from also reaching the ReturnCode check
                // below.
                Debug.LogError("Data Passe Error!\nFunction = CallbackGetMycardAuthcodeToPayServer\nCause = " + e.Message );

                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(NGUILocalization.GetValue("payError")); ;

                return;
            }

            if (getResult != null && getResult.ReturnCode.Equals("1"))
            {
                authCode = getResult.AuthCode;

                StartMyCardPayment();
            }
            else
            {
                if (getResult == null)
                {
                    Debug.LogError("GetAuthCodeResult Is Null!\nFunction = CallbackGetMycardAuthcodeToPayServer");
                }
                else
                {
                    Debug.LogError("ResultCode = " + getResult.ReturnCode + " / " + getResult.ReturnMsg + "\nFunction = CallbackGetMycardAuthcodeToPayServer");
                }

                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(NGUILocalization.GetValue("payError")); ;
            }
        }
    }

    #endregion

    #region StartMyCardPayment

    void StartMyCardPayment()
    {
        // The sandbox flag is set before StartPayment, and the auth code must already be stored by
        // the auth-code callback.
        MyCardSDK.CallStatic("SetIsTestServer", sendBoxMode);
        MyCardSDK.CallStatic("StartPayment", gameObject.name, authCode);
    }

    // unity 부분에서 안드로이드 메소드를 호출 할 수 있도록 하는 함수들
    void PayCompleted(string result)
    {
        // Failures here show fixed English texts rather than localized ones: one for missing data,
        // one for unreadable data, and one for a result other than success.
        if (string.IsNullOrEmpty ( result))
        {
            Debug.LogError("MyCard PayCompleted ResultData Is Null!\nFunction = PayCompleted");

            PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup("PaymentData Null!"); ;
        }
        else
        {
            SDKResult sdkResult = null;

            try
            {
                sdkResult = JsonConvert.DeserializeObject<SDKResult>(result);
            }
            catch (System.Exception e)
            {
                Debug.LogError("Data Passe Error!\nFunction = PayCompleted\nCause = " + e.Message);

                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup("PaymentData Error!"); ;
                
                return;
            }

            if (sdkResult != null)
            {
                // Success needs both ReturnCode "1" and PayResult "3". For example, ReturnCode "1"
                // with PayResult "0" goes to the failure branch.
                if (sdkResult.ReturnCode.Equals("1") && sdkResult.PayResult.Equals("3"))
                {
                    RequestTradeQueryToPayServer(sdkResult);
                }
                else
                {
                    // Empty codes are replaced with "0" only so the log line shows a value. The
                    // result object is not used after this branch.
                    if (string.IsNullOrEmpty(sdkResult.ReturnCode))
                    {
                        sdkResult.ReturnCode = "0";
                    }

                    if (string.IsNullOrEmpty(sdkResult.PayResult))
                    {
                        sdkResult.PayResult = "0";
                    }

                    Debug.LogError("SDKResult Wrong Value! / ReturnCode = " + sdkResult.ReturnCode + " / PayResult = " + sdkResult.PayResult + "\nFunction = PayCompleted");

                    PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup("Payment Fail!"); ;
                }
            }
            else
            {
                Debug.LogError("SDKResult Is Null!\nFunction = PayCompleted");

                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup("PaymentData Null!"); ;
            }
        }
    }

    private void RequestTradeQueryToPayServer(SDKResult sdkResult = null)
    {
    }

    /// <summary>
    /// The outer reply is parsed with JsonUtility into typed entries, and the PayResultData entry's
    /// inner JSON with Json.NET. Only a null reply is caught here; an empty string goes on to
    /// parsing.
    /// </summary>
    private void CallbackTradeQueryToPayServer(string wwwStr)
    {
        if (wwwStr == null)
        {
            Debug.LogError("PayServer ResponseData Is Null!\nFunction = CallbackTradeQueryToPayServer");

            PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(NGUILocalization.GetValue("serverResponseError")); ;
        }
        else
        {
            Debug.LogWarning("Data = " + wwwStr + "\nFunction = CallbackTradeQueryToPayServer");

            WebResult webResult = JsonUtility.FromJson<WebResult>(wwwStr);

            GetAuthCodeResult getResult = null;
            RewardResourceData rewardGemData = null;
            UserSaveData userSaveData = null;

            WebResponseData webResponseData = null;
            int count = 0;
            int length = webResult.responseData.Count;
            // Entries are picked by type tag, and a later duplicate replaces an earlier one.
            for (count = 0; count < length; count++)
            {
                webResponseData = webResult.responseData[count];

                switch (webResponseData.type)
                {
                    case "PayResultData":
                        getResult = JsonConvert.DeserializeObject<GetAuthCodeResult>(webResponseData.data);
                        break;
                    case "GetResourceData":
                        rewardGemData = JsonUtility.FromJson<RewardResourceData>(webResponseData.data);
                        break;
                    case "UserSaveData":
                        userSaveData = JsonUtility.FromJson<UserSaveData>(webResponseData.data);
                        break;
                }
            }
            
            // Success depends on the ReturnCode inside PayResultData being "1". The gem total is
            // replaced only if a GetResourceData entry of gem type came back, but the top menu
            // refreshes either way.
            if (getResult != null && getResult.ReturnCode.Equals("1"))
            {
                if (rewardGemData != null)
                {
                    if (rewardGemData.resourceType.Equals(REWARD_TYPE.GEM.ToString()))
                    {
                        GameData.userDataInfo.userResourceData.gem = rewardGemData.currentAmount;
                    }
                }
                
                TopMenuManager.Instance.GetGem();

                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(NGUILocalization.GetValue("paySuccess")); ;
            }
            else
            {
                if (getResult == null)
                {
                    Debug.LogError("getResult Is Null!\nFunction = CallbackTradeQueryToPayServer");
                }
                else
                {
                    Debug.LogError("Wrong ReturnCode Value!\nFunction = CallbackTradeQueryToPayServer\nReturnCode = " + getResult.ReturnCode);
                }

                PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(NGUILocalization.GetValue("payError")); ;
            }
        }
    }

    /// <summary>
    /// The SDK's result text is ignored, and any cancel shows the localized cancel popup.
    /// </summary>
    private void PayCancel(string result)
    {
        Debug.LogError("MyCard Pay Cancel!\nFunction = PayCancel");

        PopupManager.Instance.OpenPopup("ConfirmPopup").GetComponent<ConfirmPopupManager>().ShowConfirmPopup(NGUILocalization.GetValue("payCancel")); ;
    }
    #endregion

    /// <summary>
    /// FacTradeSeq 값 생성
    /// </summary>
    string GetFacTradeSeqValue()
    {
        // The seconds between DateTime.MinValue and the current UTC time, narrowed to an int, form
        // the time part of the sequence.
        System.TimeSpan ts = System.DateTime.Now.ToUniversalTime() - System.DateTime.MinValue;
        int t1 = (int)ts.TotalSeconds % int.MaxValue;
        // Unity's integer Random.Range excludes its upper bound, so the value falls between 1 and
        // 999998.
        int r1 = Random.Range(1, 999999);
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        // Example: a 20-character customerId, a 10-digit time part and a 6-digit random part make
        // 36 characters. The cut below keeps the first 30, which drops the random digits. Shorter
        // values pass unchanged.
        sb.Append(customerId).Append(t1.ToString()).Append(r1.ToString ());

        // 30자 제한.
        if (sb.Length > 30)
            sb = sb.Remove(30, sb.Length - 30);

        return sb.ToString();
    }

    /// <summary>
    /// Hash 값 생성
    /// </summary>
    string GetHash()
    {
        // The fields are joined with no separators in this fixed order, so changing the order or
        // any one value changes the resulting hash.
        StringBuilder str = new StringBuilder();

        str.Append(facServiceId).Append(facTradeSeq).Append(tradeType).Append(serverId).Append(customerId).
        Append(paymentType).Append(itemCode).Append(productName).Append(amount).Append(currency).Append(sendBoxMode).
        Append(string.Empty).Append(key);

        UTF8Encoding utf8 = new UTF8Encoding();
        // SHA-256 of the joined text's UTF-8 bytes, which gives 32 bytes.
        byte[] hashValue = new SHA256Managed().ComputeHash(utf8.GetBytes(str.ToString()));

        str.Remove(0, str.Length); // StringBuilder 초기화...

        // Each byte becomes two lowercase hex digits (10 becomes "0a"), so the result is always 64
        // characters.
        for (int digit = 0; digit < hashValue.Length; digit++)
            str.Append(string.Format("{0,0:x2}", hashValue[digit])); // String 조합형 format 이용 { i index에 임시 값 : 표현식 }
        return str.ToString();
    }
}

/// <summary>
/// Reply shape read with Json.NET from the pay server, both for the auth-code request and for the
/// trade query's PayResultData entry. Both callers treat ReturnCode "1" as success.
/// </summary>
public class GetAuthCodeResult
{
    public string ReturnCode { get; set; }
    public string ReturnMsg { get; set; }
    public string AuthCode { get; set; }
    public string TradeSeq { get; set; }
}

/// <summary>
/// Result read with Json.NET from the string the MyCard SDK passes to PayCompleted. PayCompleted
/// checks only ReturnCode and PayResult and hands the whole object on to the trade-query step.
/// </summary>
public class SDKResult
{
    public string ReturnCode
    {
        get;
        set;
    }
    public string ReturnMsg
    {
        get;
        set;
    }
    public string PayResult
    {
        get;
        set;
    }
    public string FacTradeSeq
    {
        get;
        set;
    }
    public string PaymentType
    {
        get;
        set;
    }
    public string Amount
    {
        get;
        set;
    }
    public string Currency
    {
        get;
        set;
    }
    public string MyCardTradeNo
    {
        get;
        set;
    }
    public string MyCardType
    {
        get;
        set;
    }
    public string PromoCode
    {
        get;
        set;
    }
    public string SerialId
    {
        get;
        set;
    }
}
