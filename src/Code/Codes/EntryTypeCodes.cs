namespace SellerApp.Code.Codes
{
    /// <summary>
    /// Kinds of queue entry as the server sends them in entry_type. Standard is zero, which
    /// ShopProxy.EvaluateQr counts as a plain queue entry.
    /// </summary>
    public enum EntryTypeCodes
    {
        Standard = 0,
        WithAppointment = 1,
        ClickAndCollect = 2,
        Devolution = 3
    }
}
