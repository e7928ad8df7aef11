namespace Renvanex
{
    /// <summary>
    /// Payment route compared with WebManager.PaymentTypeCode, which is 1 for the store market.
    /// </summary>
    public enum PAYMENT_CODE
    {
        MARKET = 1,
        MYCARD = 2
    }
}
